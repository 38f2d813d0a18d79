/*
 * Checks that the seek, volume and balance bars paint their middle from the pool's 512-pixel
 * background tile even when the pool holds no left or right cap images. It draws each bar's
 * picture control into a bitmap and reads the centre pixel.
 */
using System.Drawing;
using System.Windows.Forms;
using lanvatec.windows.forms.playercontrol;
using personal.drawing;
using Xunit;

namespace lanvatec.Tests
{
	[Collection("program")]
	public class PlayerControlTests
	{
		/// <summary>
		/// LoadSkin stores each bar image only when its file is there.
		/// </summary>
		[Fact]
		public void SeekVolumeAndBalanceBarsPaintWithoutTheSkinsCaps()
		{
			// The tile is filled red so that a pixel copied from it can be told apart from a blank
			// or default background.
			Bitmap tile = new Bitmap(512, 8);
			using (Graphics graphics = Graphics.FromImage(tile))
				graphics.Clear(Color.Red);
			DrawingPool.getInstance().setObject("Bar_Background_512", tile);
			// Both caps are set to null, so painting cannot take its colour from them.
			DrawingPool.getInstance().setObject("Bar_Background_Left", null);
			DrawingPool.getInstance().setObject("Bar_Background_Right", null);
			// Controls.Find with true searches nested children, and [0] throws if no control has
			// that name.
			Control[] bars = {
				new SeekEx().Controls.Find("picSeek", true)[0],
				new VolumeEx().Controls.Find("picVolume", true)[0],
				new BalanceEx().Controls.Find("picBalance", true)[0] };
			try
			{
				foreach (Control bar in bars)
				{
					using (Bitmap bitmap = new Bitmap(bar.Width, bar.Height))
					{
						bar.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bar.Size));
						// The centre pixel is checked, away from the bar's ends. ARGB values are
						// compared because Color equality also weighs whether a colour is named.
						Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(bar.Width / 2, bar.Height / 2).ToArgb());
					}
				}
			}
			finally
			{
				// The pool is a shared singleton, so the tile is taken out again for later tests.
				DrawingPool.getInstance().setObject("Bar_Background_512", null);
			}
		}
	}
}
