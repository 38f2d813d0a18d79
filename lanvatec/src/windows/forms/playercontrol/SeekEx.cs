/*
 * Shows the current song's name and times above a seek bar whose pointer can be dragged to move
 * playback. Player callbacks update the text and pointer position, and a mouse-up hands the
 * dragged position to the shared player as a new seek time. The `mp3` field is set in onLoaded or
 * onError, and onTimeChanged and onEnded then read it. The `isSeeking` flag is shared between the
 * drag handlers and onTimeChanged, so the pointer is not moved by playback while the user is
 * holding it.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using personal;
using personal.drawing;
using personal.media;

using lanvatec.collections;
using lanvatec.collections.tree;
using lanvatec.player;
using lanvatec.player.mp3;
using lanvatec.util;
using lanvatec.util.picker;

#endregion

namespace lanvatec.windows.forms.playercontrol 
{
	public class SeekEx : UserControl, IMP3PlayerListener
 	{
		#region Define Constants
		/*
		 * Mouse State.
		 */
		private const int MOUSE_NORMAL = 0;
		private const int MOUSE_OVER = 1;
		private const int MOUSE_PRESSED = 2;
		
		/// <summary>
		/// picSeek is placed at a top equal to the label height, so the bar sits directly under the
		/// song text.
		/// </summary>
		private const int DEFAULT_POINTER_HEIGHT = 19;
		private const int DEFAULT_SEEK_HEIGHT = 19;
		private const int DEFAULT_SEEKEX_HEIGHT = 44;
		#endregion
		
		public System.Windows.Forms.PictureBox picSeek;
		public System.Windows.Forms.PictureBox hsrSeek;
		private System.Windows.Forms.Label lblSongDetails;
		/// <summary>
		/// Holds one of the MOUSE_ constants and picks which pointer image hsrSeek_Paint draws.
		/// </summary>
		private int hsrSeek_State = MOUSE_NORMAL;
		
		private System.ComponentModel.Container components = null;
		#region Private Members
		private requestMP3ItemFocus focusRequested = null;
		
		/// <summary>
		/// Set by a left-button drag and cleared on mouse up; while true, onTimeChanged leaves the
		/// pointer where the user put it and shows the target time instead.
		/// </summary>
		private bool isSeeking = false;
		private MP3Item mp3 = null;
		private string songDetails = null;
		#endregion
		#region Constructor and Destructor.
		public SeekEx()
		{
			InitializeComponent();
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.picSeek = new System.Windows.Forms.PictureBox();
			this.hsrSeek = new System.Windows.Forms.PictureBox();
			this.lblSongDetails = new System.Windows.Forms.Label();
			this.picSeek.SuspendLayout();
			this.SuspendLayout();

			// 
			// picSeek
			// 
			this.picSeek.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.picSeek.BackColor = System.Drawing.Color.Transparent;
			this.picSeek.Controls.Add(this.hsrSeek);
			this.picSeek.Cursor = System.Windows.Forms.Cursors.Default;
			this.picSeek.Font = new System.Drawing.Font("Arial", 8F);
			this.picSeek.ForeColor = System.Drawing.SystemColors.ControlText;
			this.picSeek.Location = new System.Drawing.Point(0, DEFAULT_SEEK_HEIGHT);
			this.picSeek.Name = "picSeek";
			this.picSeek.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.picSeek.Size = new System.Drawing.Size(336, 24);
			this.picSeek.TabIndex = 69;
			this.picSeek.TabStop = false;
			this.picSeek.Paint+= new System.Windows.Forms.PaintEventHandler(this.picSeek_Paint);

			// 
			// hsrSeek
			// 
			this.hsrSeek.BackColor = System.Drawing.Color.Transparent;
			this.hsrSeek.Cursor = System.Windows.Forms.Cursors.Default;
			this.hsrSeek.Font = new System.Drawing.Font("Arial", 8F);
			this.hsrSeek.ForeColor = System.Drawing.SystemColors.ControlText;
			this.hsrSeek.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.hsrSeek.Location = new System.Drawing.Point(0, 0);
			this.hsrSeek.Name = "hsrSeek";
			this.hsrSeek.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.hsrSeek.Size = new System.Drawing.Size(38, 24);
			this.hsrSeek.TabIndex = 26;
			this.hsrSeek.TabStop = false;
			this.hsrSeek.MouseDown += new System.Windows.Forms.MouseEventHandler(this.hsrSeek_MouseDown);
			this.hsrSeek.Paint+= new System.Windows.Forms.PaintEventHandler(this.hsrSeek_Paint);
			this.hsrSeek.MouseUp += new System.Windows.Forms.MouseEventHandler(this.hsrSeek_MouseUp);
			this.hsrSeek.MouseMove += new System.Windows.Forms.MouseEventHandler(this.hsrSeek_MouseMove);
			this.hsrSeek.MouseEnter += new System.EventHandler(this.hsrSeek_MouseEnter);
			this.hsrSeek.MouseLeave += new System.EventHandler(this.hsrSeek_MouseLeave);
			this.hsrSeek.DragEnter += new System.Windows.Forms.DragEventHandler(this.hsrSeek_DragEnter);
			this.hsrSeek.DragLeave += new System.EventHandler(this.hsrSeek_DragLeave);

			// 
			// lblSongDetails
			// 
			this.lblSongDetails.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.lblSongDetails.BackColor = System.Drawing.Color.White;
			this.lblSongDetails.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblSongDetails.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(62)), ((System.Byte)(62)), ((System.Byte)(62)));
			this.lblSongDetails.Location = new System.Drawing.Point(0, 0);
			this.lblSongDetails.Name = "lblSongDetails";
			this.lblSongDetails.Size = new System.Drawing.Size(336, DEFAULT_POINTER_HEIGHT);
			this.lblSongDetails.TabIndex = 68;
			this.lblSongDetails.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblSongDetails.Click += new System.EventHandler(this.lblSongDetails_Click);
			this.lblSongDetails.Paint+= new System.Windows.Forms.PaintEventHandler(this.lblSongDetails_Paint);

			// 
			// SeekEx
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.picSeek);
			this.Controls.Add(this.lblSongDetails);
			this.Name = "SeekEx";
			this.Size = new System.Drawing.Size(336, DEFAULT_SEEKEX_HEIGHT);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.SeekEx_Paint);
			this.picSeek.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		#region Properties.
		
		#endregion
		#region Public Interface.
		/// <summary>
		/// The Synchronized accessors lock the instance, so handlers can be added or removed from
		/// other threads without losing an update to focusRequested.
		/// </summary>
		public event requestMP3ItemFocus mp3ItemFocusRequested 
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				focusRequested += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				focusRequested -= value;
			}
		}
		#endregion
		#region Private Helper methods.
		#region Event Fired
		private void hsrSeek_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) 
		{
			if (e.Button != MouseButtons.Left) return;
			isSeeking = true;
			// e.X is relative to the pointer, so this centres the pointer on the cursor; with Left
			// 100, Width 38 and e.X 30 the new Left is 100 + 30 - 19 = 111.
			int x = hsrSeek.Left + (e.X - hsrSeek.Width / 2);
			// Keeps the pointer within [0, picSeek.Width - hsrSeek.Width], the same range
			// determineSeek maps onto the song length.
			if (x < 0)
				x = 0;
			else if (x + hsrSeek.Width > picSeek.Width)
				x = picSeek.Width - hsrSeek.Width;
			hsrSeek.Left = x;

		}
		private void hsrSeek_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e) {
			// The seek is sent to the player before isSeeking is cleared, so the next
			// onTimeChanged places the pointer from the new player position.
			MP3PlayerWrapper.getInstance().Seek = determineSeek();
			isSeeking = false;
			hsrSeek_State = MOUSE_NORMAL;
			hsrSeek.Refresh();
		}
		private void picSeek_Paint(object sender, System.Windows.Forms.PaintEventArgs e) 
		{
			Image bgJunction =  (Image)DrawingPool.getInstance().getObject("Bar_Background_512");
			Image bgLeft =  (Image)DrawingPool.getInstance().getObject("Bar_Background_Left");
			Image bgRight =  (Image)DrawingPool.getInstance().getObject("Bar_Background_Right");
			
			
			// Without the middle tile nothing is drawn, even if the end caps exist.
			if (bgJunction == null) return;
			
			int start = 0;
			int end = picSeek.Width;
			if (bgLeft != null)
				start = start + bgLeft.Width;
			if(bgRight != null)
				end = end - bgRight.Width;

			float y = 0;
		    
			if (bgLeft != null)
			{
				// Ceiling centres the cap vertically; a bar of 24 and an image of 19 give y =
				// ceil(2.5) = 3.
				y = (float)System.Math.Ceiling((picSeek.Height - bgLeft.Height) / 2f);
				e.Graphics.DrawImage(bgLeft, 0f, y);
			}
			
			int x = start;
			int w = end - start;
			
			y = (float)System.Math.Ceiling((picSeek.Height - bgJunction.Height) / 2f);
			
			// Tiles the middle image across the span between the caps; for a 316-pixel span and a
			// 100-pixel tile, three tiles go at offsets 0, 100 and 200 from start, and the last 16
			// pixels get the tile scaled to that width.
			while (w > 0)
			{
				if (w >= bgJunction.Width) 
				{
					e.Graphics.DrawImage(bgJunction, x, y);
					x = x + bgJunction.Width;
					w = w - bgJunction.Width;
				} 
				else
				{
					e.Graphics.DrawImage(bgJunction, x, y, w, bgJunction.Height);
					x = end;
					w = 0;
				}
			}
			
			
			if (bgRight != null)
			{
				y = (float)System.Math.Ceiling((picSeek.Height - bgRight.Height) / 2f);
				e.Graphics.DrawImage(bgRight, end, y);
			}
		}
		#endregion
		/// <summary>
		/// Maps the pointer's Left linearly onto the song length; with widths 336 and 38 the range
		/// is 298, so Left 149 on a 200-second song gives 149 * 200 / 298 = 100 seconds.
		/// </summary>
		private double determineSeek() 
		{
			int maxPointer = picSeek.Width - hsrSeek.Width;
			int currentPointer = hsrSeek.Left;
			return ((currentPointer * MP3PlayerWrapper.getInstance().Duration) / (maxPointer));
		}
		public void syncExToData()
		{
		}
		#region IMP3PlayerListener
		public void onTimeChanged (string fileName, double position, double duration) 
		{
			// Player callbacks may come from another thread, so the call is re-posted to the UI
			// thread with the same arguments and handled there.
			if (this.InvokeRequired) 
			{
				object[] param = new object[3];
				param[0] = fileName;
				param[1] = position;
				param[2] = duration;
				BeginInvoke(new onTimeChanged(this.onTimeChanged), param);
				return;
			}

			if (!isSeeking) 
			{
				this.songDetails = mp3.name + " (" + Utilities.formatSongTime(position) + " / " + Utilities.formatSongTime(duration) + ")";
				// The pointer is placed from the player's Seek and Duration, not the position
				// argument; Seek 50 of Duration 200 over a range of 298 gives floor(74.5) = 74.
				hsrSeek.Left = (int)System.Math.Floor ((picSeek.Width - hsrSeek.Width) * MP3PlayerWrapper.getInstance().Seek / MP3PlayerWrapper.getInstance().Duration);
			}
			else 
				this.songDetails = mp3.name + " (" + Utilities.formatSongTime(this.determineSeek()) + ") (" + Utilities.formatSongTime(position) + " / " + Utilities.formatSongTime(duration) + ")";
			lblSongDetails.Refresh();
		}
		public void onEnded (string fileName) 
		{
			if (this.InvokeRequired) {
				object[] param = new object[1];
				param[0] = fileName;
				BeginInvoke(new onEnded(this.onEnded), param);
				return;
			}
			
			// Counts the finished song as played, notifies listeners of the count change, clears
			// the messenger status and asks the picker for the next song.
			mp3.lastPlayedDate = System.DateTime.Now;
			mp3.playCount = mp3.playCount + 1;
			mp3.sendContentWasChanged(MP3Item.CHANGED_COUNT_EVENT);
			MSNMessenger7Win32Wrapper.sendClearMessage();
			PickerManager.getInstance().next();
		}
		public void onLoaded (string fileName) 
		{
			// Caches the player's current item; the name and play-count updates in the other
			// callbacks read this field.
			this.mp3 = MP3PlayerWrapper.getInstance().Current;
			MSNMessenger7Win32Wrapper.sendMessage(this.mp3);
		}
		
		public void onError (string fileName, string error) 
		{
			if (this.InvokeRequired) {
				object[] param = new object[2];
				param[0] = fileName;
				param[1] = error;
				BeginInvoke(new onError(this.onError), param);
				return;
			}
			

			// Marks the song that failed to load by error kind and then skips to the next song,
			// so playback continues.
			mp3 = MP3PlayerWrapper.getInstance().Current;
			// Only "Corrupted" and "Missing" change the item's state; any other error still
			// notifies listeners and moves on to the next song.
			if (error.Equals("Corrupted"))
				mp3.state = MP3Item.STATE_CORRUPTED;
			else if (error.Equals("Missing"))
				mp3.state = MP3Item.STATE_MISSING;
			
			MSNMessenger7Win32Wrapper.sendClearMessage();
			mp3.sendContentWasChanged();
			PickerManager.getInstance().next();
		}
		#endregion
		#region Event Fired.
		private void lblSongDetails_Click(object sender, System.EventArgs e) 
		{
			// Asks subscribers to focus the item the player is currently on.
			focusRequested(MP3PlayerWrapper.getInstance().Current);
		}
		private void lblSongDetails_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			LinearGradientBrush lgb = (LinearGradientBrush) DrawingPool.getInstance().getObject("Main_Background");
			if (lgb != null) 
			{
				// Shifts the shared gradient by the control's location so it lines up with the
				// parent's background, then resets it so other users of the pooled brush are not
				// left shifted.
				lgb.TranslateTransform(- this.Location.X, - this.Location.Y);
				e.Graphics.FillRectangle(lgb, new Rectangle(new Point(0,0), this.Size));	
				lgb.ResetTransform();
			}
			
			if (this.songDetails != null) 
			{
				e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
				e.Graphics.DrawString(this.songDetails, this.lblSongDetails.Font, Brushes.Black, 0, 0, StringFormat.GenericDefault);
			}
		}
		private void SeekEx_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			LinearGradientBrush lgb = (LinearGradientBrush) DrawingPool.getInstance().getObject("Main_Background");
			if (lgb != null) 
			{
				lgb.TranslateTransform(- this.Location.X, - this.Location.Y);
				e.Graphics.FillRectangle(lgb, new Rectangle(new Point(0,0), this.Size));	
				lgb.ResetTransform();
			}
		}
		private void hsrSeek_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Image image = null;
			// Determine which drawing to use depending on the state of the mouse.
			if (hsrSeek_State == MOUSE_NORMAL)
				image =  (Image)DrawingPool.getInstance().getObject("Pointer");
			else if (hsrSeek_State == MOUSE_OVER)
				image =  (Image)DrawingPool.getInstance().getObject("Pointer_Over");
			else if (hsrSeek_State == MOUSE_PRESSED)
				image =  (Image)DrawingPool.getInstance().getObject("Pointer_Pressed");

			// If the pool has no image for the current state, the pointer is left blank.
			if (image != null) 
			{
				float y = (float)System.Math.Ceiling((hsrSeek.Height - image.Height) / 2f);
				e.Graphics.DrawImage(image, 0f, y);
			}
			
		}
		private void hsrSeek_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			hsrSeek_State = MOUSE_OVER;
			hsrSeek.Refresh();
		}
		private void hsrSeek_DragLeave(object sender, System.EventArgs e)
		{
			hsrSeek_State = MOUSE_NORMAL;
			hsrSeek.Refresh();
		}
		private void hsrSeek_MouseLeave(object sender, System.EventArgs e)
		{
			hsrSeek_State = MOUSE_NORMAL;
			hsrSeek.Refresh();
		}

		private void hsrSeek_MouseEnter(object sender, System.EventArgs e)
		{
			hsrSeek_State = MOUSE_OVER;
			hsrSeek.Refresh();
		}

		private void hsrSeek_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only the pressed look is set here; the actual dragging happens in hsrSeek_MouseMove.
			hsrSeek_State = MOUSE_PRESSED;
			hsrSeek.Refresh();
		}
		#endregion
		#endregion
   }
}
