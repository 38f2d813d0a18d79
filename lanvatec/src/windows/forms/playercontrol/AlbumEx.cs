/*
 * Shows an album image for the playing track, driven by player events. Loading, ending or
 * resyncing a track stores a placeholder under the shared Album_Image pool key and clears
 * imageLoaded. When position reaches 1.5, one background lookup starts from the artist and album
 * tags; its result returns through threadImageFound, which moves to the UI thread and keeps the
 * image only if it answers the latest query. Painting stretches whatever Album_Image holds over
 * the control.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using lanvatec.collections.tree;
using lanvatec.player.mp3;
using lanvatec.threading;
using personal.drawing;
using lanvatec.util;
using personal.media;

namespace lanvatec.windows.forms.playercontrol
{
	public class AlbumEx : UserControl, IMP3PlayerListener
	{
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Set once per track when a lookup starts or is skipped, so later position updates don't
		/// repeat it.
		/// </summary>
		private bool imageLoaded = false;
		private string lastQuery = "";
		private System.Windows.Forms.PictureBox picAlbum;

		public AlbumEx()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.picAlbum = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// picAlbum
			// 
			this.picAlbum.BackColor = System.Drawing.Color.Transparent;
			this.picAlbum.Dock = System.Windows.Forms.DockStyle.Fill;
			this.picAlbum.Location = new System.Drawing.Point(0, 0);
			this.picAlbum.Name = "picAlbum";
			this.picAlbum.Size = new System.Drawing.Size(44, 44);
			this.picAlbum.TabIndex = 0;
			this.picAlbum.TabStop = false;
			this.picAlbum.Paint += new System.Windows.Forms.PaintEventHandler(this.picAlbum_Paint);
			// 
			// AlbumEx
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.picAlbum);
			this.Name = "AlbumEx";
			this.Size = new System.Drawing.Size(44, 44);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.AlbumEx_Paint);
			this.ResumeLayout(false);

		}
		#endregion

				public void syncExToData()
				{
					this.imageLoaded = false;
					Image bmp = (Image)DrawingPool.getInstance().getObject("No_Album_Cover");
					this.threadImageFound(null, bmp, null);
				}

				public void onTimeChanged(string fileName, double position, double duration)
				{
					// Player callbacks may arrive off the UI thread; the call is re-posted to it
					// and this invocation returns.
					if(this.InvokeRequired)
					{
						onTimeChanged dlg = new onTimeChanged(onTimeChanged);
						object[] parameters = new object[3]{fileName, position, duration};
						this.BeginInvoke(dlg, parameters);
						return;
					}

					if(position >= 1.5 && !imageLoaded)
					{
						if(Common.OPTIONS_CURRENT.OBTAIN_ALBUM_IMAGE_FROM_WEB == true)
						{
							this.imageLoaded = true;

							MP3Item mp3 = MP3PlayerWrapper.getInstance().Current;

							string query = "";
			
							if(mp3.id3.Artist != null && mp3.id3.Artist.Length != 0) query += mp3.id3.Artist;
							if(mp3.id3.Album != null && mp3.id3.Album.Length != 0) query += " " + mp3.id3.Album;

							// With neither tag set no lookup runs, yet imageLoaded stays true, so
							// the placeholder remains for this track.
							if(query.Length != 0)
							{
								lastQuery = query;
								GetImageFromQuery thread = new GetImageFromQuery(query, "Image query " + query + " on Google");
								thread.setThreadPriority(ThreadPriority.BelowNormal);
								thread.imageFound += new onImageFound(threadImageFound);
								thread.start();
								Thread.Sleep(0);
							}
						}
						else
						{
							imageLoaded = true;
							lastQuery = "None";
							threadImageFound(null, null, "None");
						}
					}
				}

				public void onEnded(string fileName)
				{
					this.imageLoaded = false;
					Image bmp = (Image)DrawingPool.getInstance().getObject("No_Album_Cover");
					this.threadImageFound(null, bmp, null);
				}

				public void onLoaded(string fileName)
				{
					this.imageLoaded = false;
					Image bmp = (Image)DrawingPool.getInstance().getObject("No_Album_Cover");
					this.threadImageFound(null, bmp, null);
				}

				public void onError(string fileName, string error)
				{

				}

				/// <summary>
				/// A null query, as the placeholder calls pass, is always accepted; otherwise it
				/// must equal lastQuery, so an answer for an earlier track is dropped. Re-posting
				/// first unsubscribes from the worker, so this control hears from that thread only
				/// once.
				/// </summary>
				public void threadImageFound(GetImageFromQuery t, Image i, string query)
				{
					if(this.InvokeRequired)
					{
						if(t != null) t.imageFound -= new onImageFound(threadImageFound);

						onImageFound dlg = new onImageFound(threadImageFound);
						object[] parameters = new object[3]{t, i, query};
						this.BeginInvoke(dlg, parameters);
						return;
					}

					if(i != null)
					{
						if(query == null || query.Equals(lastQuery))
						{
							DrawingPool.getInstance().setObject("Album_Image", i);
							this.Refresh();
						}
					}
				}

				private void AlbumEx_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
				{
					System.Drawing.Drawing2D.LinearGradientBrush bg = (System.Drawing.Drawing2D.LinearGradientBrush)DrawingPool.getInstance().getObject("Main_Background");
					if(bg != null)
					{
						// The brush is shared: shifting it by this control's location aligns its
						// gradient with the parent's coordinates, and ResetTransform undoes the
						// shift for the next painter.
						bg.TranslateTransform(-Location.X, -Location.Y);
						e.Graphics.FillRectangle(bg, new Rectangle(new Point(0, 0), Size));
						bg.ResetTransform();
					}
				}

				private void picAlbum_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
				{
					Image _img = null;

					if(Common.OPTIONS_CURRENT.OBTAIN_ALBUM_IMAGE_FROM_WEB == true)
					{
						_img = (Image)DrawingPool.getInstance().getObject("Album_Image");
					}

					if(_img != null)
					{
						e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;

						// Scales the whole image to the control's size, ignoring aspect ratio.
						e.Graphics.DrawImage(_img, new Rectangle(new Point(0, 0), new Size(this.Width, this.Height)), new Rectangle(new Point(0, 0), new Size(_img.Width, _img.Height)), GraphicsUnit.Pixel);
					}
				}
	}
}
