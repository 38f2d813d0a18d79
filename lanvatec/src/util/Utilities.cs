using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
namespace lanvatec.util
{
	/// <summary>
	/// Summary description for Utilities.
	/// </summary>
	public class Utilities {		
		/// <summary>
		/// Rounds to whole seconds, clamps negatives to zero and pads minutes and seconds to two
		/// digits. Minutes never wrap into hours, e.g. 125.6 gives "02:06" and 3725 gives "62:05".
		/// </summary>
		public static string formatSongTime(double time) {
			string timeString = "";
			int timeInt = (int)Math.Round(time,0);
			if(timeInt < 0)
				timeInt = 0;
			int min = timeInt/60;
			timeString = min.ToString("00") + ":";
			timeInt = timeInt%60;			
			timeString = timeString + timeInt.ToString("00");
			return timeString;
		}
		/// <summary>
		/// Draws the specified rectangle with rounded corners.
		/// </summary>
		/// <param name="g">The g.</param>
		/// <param name="p">The p.</param>
		/// <param name="X">The X.</param>
		/// <param name="Y">The Y.</param>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		/// <param name="radius">The radius.</param>
		/// <seealso cref="System.Drawing.Pen">Pen class</seealso>
		public static void DrawRoundRect( Graphics g, Pen p, float X, float Y, float width, float height, float radius)
		{
			GraphicsPath gp = new GraphicsPath();
 
			// Each corner arc has a bounding square of side 2*radius, and GraphicsPath joins each
			// segment to the previous one with a straight line.
			gp.AddLine(X + radius, Y, X + width - (radius * 2), Y);
			gp.AddArc(X + width - (radius * 2), Y, radius * 2, radius * 2, 270, 90);
			gp.AddArc(X + width - (radius * 2), Y + height - (radius * 2), radius * 2, radius * 2, 0, 90);
			gp.AddLine(X + width - (radius * 2), Y + height, X + radius, Y + height);
			gp.AddArc(X, Y + height - (radius * 2), radius * 2, radius * 2, 90, 90);
			gp.AddArc(X, Y, radius * 2, radius * 2, 180, 90);
			gp.CloseFigure();
 
			g.DrawPath(p, gp);
 
			gp.Dispose();
		}
	}
}
