/*
 * A volume control where the user drags a pointer image along a track. The pointer's left offset
 * maps linearly to a volume from 0 to 1000, which is sent to the player wrapper and shown as a
 * percentage. Clicking the speaker image toggles mute, which sends 0 but leaves the pointer where
 * it is. syncExToData goes the other way, placing the pointer from the player's current volume.
 * Images and the background brush are fetched by name from DrawingPool, and painting skips any
 * that are missing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using personal.drawing;
using lanvatec.player.mp3;

namespace lanvatec.windows.forms.playercontrol
{
	/// <summary>
	/// Summary description for VolumeEx.
	/// </summary>
	public class VolumeEx : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// These three states pick which pointer image hsrVolume_Paint draws.
		/// </summary>
		private const int MOUSE_NORMAL		= 0;
		private const int MOUSE_OVER		= 1;
		private const int MOUSE_PRESSED		= 2;
		
		private int hsrVolume_State	= MOUSE_NORMAL;
		public System.Windows.Forms.PictureBox picVolume;
		public System.Windows.Forms.PictureBox hsrVolume;
		public System.Windows.Forms.PictureBox Volume;
		private System.Windows.Forms.Label lblPercentage;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// While true, determineVolume returns 0 whatever the pointer position.
		/// </summary>
		private bool isMute	= false;

		public VolumeEx()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			this.picVolume = new System.Windows.Forms.PictureBox();
			this.hsrVolume = new System.Windows.Forms.PictureBox();
			this.Volume = new System.Windows.Forms.PictureBox();
			this.lblPercentage = new System.Windows.Forms.Label();
			this.picVolume.SuspendLayout();
			this.SuspendLayout();
			// 
			// picVolume
			// 
			this.picVolume.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))));
			this.picVolume.BackColor = System.Drawing.Color.Transparent;
			this.picVolume.Controls.Add(this.hsrVolume);
			this.picVolume.Cursor = System.Windows.Forms.Cursors.Default;
			this.picVolume.Font = new System.Drawing.Font("Arial", 8F);
			this.picVolume.ForeColor = System.Drawing.Color.Black;
			this.picVolume.Location = new System.Drawing.Point(24, 8);
			this.picVolume.Name = "picVolume";
			this.picVolume.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.picVolume.Size = new System.Drawing.Size(88, 24);
			this.picVolume.TabIndex = 66;
			this.picVolume.TabStop = false;
			this.picVolume.Paint += new System.Windows.Forms.PaintEventHandler(this.picVolume_Paint);
			// 
			// hsrVolume
			// 
			this.hsrVolume.BackColor = System.Drawing.Color.Transparent;
			this.hsrVolume.Cursor = System.Windows.Forms.Cursors.Default;
			this.hsrVolume.Font = new System.Drawing.Font("Arial", 8F);
			this.hsrVolume.ForeColor = System.Drawing.SystemColors.ControlText;
			this.hsrVolume.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.hsrVolume.Location = new System.Drawing.Point(32, 0);
			this.hsrVolume.Name = "hsrVolume";
			this.hsrVolume.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.hsrVolume.Size = new System.Drawing.Size(38, 24);
			this.hsrVolume.TabIndex = 28;
			this.hsrVolume.TabStop = false;
			this.hsrVolume.DragEnter += new System.Windows.Forms.DragEventHandler(this.hsrVolume_DragEnter);
			this.hsrVolume.DragLeave += new System.EventHandler(this.hsrVolume_DragLeave);
			this.hsrVolume.Paint += new System.Windows.Forms.PaintEventHandler(this.hsrVolume_Paint);
			this.hsrVolume.MouseEnter += new System.EventHandler(this.hsrVolume_MouseEnter);
			this.hsrVolume.MouseUp += new System.Windows.Forms.MouseEventHandler(this.hsrVolume_MouseUp);
			this.hsrVolume.MouseMove += new System.Windows.Forms.MouseEventHandler(this.hsrVolume_MouseMove);
			this.hsrVolume.MouseLeave += new System.EventHandler(this.hsrVolume_MouseLeave);
			this.hsrVolume.MouseDown += new System.Windows.Forms.MouseEventHandler(this.hsrVolume_MouseDown);
			// 
			// Volume
			// 
			this.Volume.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right))));
			this.Volume.BackColor = System.Drawing.Color.Transparent;
			this.Volume.Cursor = System.Windows.Forms.Cursors.Default;
			this.Volume.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.Volume.Location = new System.Drawing.Point(0, 15);
			this.Volume.Name = "Volume";
			this.Volume.Size = new System.Drawing.Size(20, 9);
			this.Volume.TabIndex = 67;
			this.Volume.TabStop = false;
			this.Volume.Click += new System.EventHandler(this.Volume_Click);
			this.Volume.Paint += new System.Windows.Forms.PaintEventHandler(this.Volume_Paint);
			// 
			// lblPercentage
			// 
			this.lblPercentage.BackColor = System.Drawing.Color.Transparent;
			this.lblPercentage.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F);
			this.lblPercentage.Location = new System.Drawing.Point(72, 0);
			this.lblPercentage.Name = "lblPercentage";
			this.lblPercentage.Size = new System.Drawing.Size(40, 8);
			this.lblPercentage.TabIndex = 68;
			this.lblPercentage.Text = "50%";
			this.lblPercentage.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// VolumeEx
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.lblPercentage);
			this.Controls.Add(this.picVolume);
			this.Controls.Add(this.Volume);
			this.Name = "VolumeEx";
			this.Size = new System.Drawing.Size(112, 32);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.VolumeEx_Paint);
			this.picVolume.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region 'Volume Bar'
		private void hsrVolume_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
			{
				return;
			}

			// e.X is relative to the pointer, so this centres it under the cursor. With width 38,
			// Left 10 and X 30, the new Left is 10 + (30 - 19) = 21.
			int newL = hsrVolume.Left + (e.X - hsrVolume.Width / 2);
			// This keeps the pointer inside the track. With the designer sizes 88 and 38, Left
			// stays between 0 and 50.
			if (newL < 0)
			{
				newL = 0;
			} 
			else if ((newL + hsrVolume.Width) > picVolume.Width)
			{
				newL = picVolume.Width - hsrVolume.Width;
			}

			hsrVolume.Left = (newL);

			// Dragging always unmutes.
			isMute = false;

			int volume = determineVolume();
			// Integer division by 10 turns 745 into "74 %".
			lblPercentage.Text = Convert.ToString(volume / 10) + " %";
			MP3PlayerWrapper.getInstance().Volume = volume;
			Volume.Refresh();
		}
		private void Volume_Click(object sender, System.EventArgs e)
		{
			// Unmuting sends the volume from the pointer's current position again.
			isMute = !isMute;
			MP3PlayerWrapper.getInstance().Volume = this.determineVolume();
			Volume.Refresh();
		}

		private void Volume_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Image volumeImage = (Image)DrawingPool.getInstance().getObject("Volume");
			if (volumeImage != null) 
			{
				// Centres the image vertically, with Ceiling rounding an odd half-pixel down the
				// control.
				float lastY = (float)Math.Ceiling((Volume.Height - volumeImage.Height) / 2f);
				e.Graphics.DrawImage(volumeImage, 0, lastY);
			}
			if (isMute)
			{
				using (Pen pen = new Pen(Color.Red, 3))
				{
					e.Graphics.DrawLine(pen, 0, 0, Volume.Width, Volume.Height);
					e.Graphics.DrawLine(pen, Volume.Width, 0, 0, Volume.Height);
				}
			}
		}
		#endregion 'Volume Bar'

		#region 'Pointer Bar'
		private void picVolume_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Image bgJunction		= (Image)DrawingPool.getInstance().getObject("Bar_Background_512");
			Image bgLeft			= (Image)DrawingPool.getInstance().getObject("Bar_Background_Left");
			Image bgRight			= (Image)DrawingPool.getInstance().getObject("Bar_Background_Right");

			// Without the middle tile nothing is drawn, not even the borders.
			if (bgJunction == null)	{return;}

			int leftBorder = 0;
			int rightBorder = this.picVolume.Width;

			if (bgLeft != null)
			{
				leftBorder += bgLeft.Width;
			}
			if (bgRight != null)
			{
				rightBorder -= bgRight.Width;
			}

			float lastY = 0f;

			#region Draw The Left Border
			if (bgLeft != null)
			{
				lastY = (float)Math.Ceiling((picVolume.Height - bgLeft.Height) / 2f);
				e.Graphics.DrawImage(bgLeft, 0, lastY);
			}
			#endregion Draw The Left Border

			#region Draw The Junction Bridge
			int imstart					= leftBorder;
			int increment				= rightBorder - leftBorder;

			lastY = (float)Math.Ceiling((picVolume.Height - bgJunction.Height) / 2f);
			// Tiles the middle image across the span between the borders, drawing the last piece
			// squeezed to the remaining width. For example, a span of 100 with a 40-wide tile
			// gives full tiles at +0 and +40, then one squeezed to 20.
			while (increment > 0)
			{
				if (increment >= bgJunction.Width)
				{
					e.Graphics.DrawImage(bgJunction, imstart, lastY);
					imstart += bgJunction.Width;
					increment -= bgJunction.Width;
				} else 
				{
					e.Graphics.DrawImage(bgJunction, imstart, lastY, increment, bgJunction.Height);
					imstart = rightBorder;
					increment = 0;
				}
			}
			#endregion Draw The Junction Bridge

			#region Draw The Right Border
			if (bgRight != null)
			{
				lastY = (float)Math.Ceiling((picVolume.Height - bgRight.Height) / 2f);
				e.Graphics.DrawImage(bgRight, rightBorder, lastY);
			}
			#endregion Draw The Right Border
		}

		private int determineVolume()
		{
			int volume				= 0;

			if (!isMute) 
			{
				// Only the pointer's free travel counts, so the right-most position maps to 1000.
				int totalOffset			= (picVolume.Width - hsrVolume.Width);
				int currentOffset		= (hsrVolume.Left);

				// With the designer sizes, totalOffset is 50, so Left 25 gives (25*1000)/50 = 500,
				// shown as "50 %".
				volume					= ((currentOffset*1000)/totalOffset);
			}
			return volume;
		}

		public void syncExToData()
		{
			int totalOffset			= (picVolume.Width - hsrVolume.Width);

			int volume				= MP3PlayerWrapper.getInstance().Volume;
			// This is the inverse of determineVolume. Volume 500 over an offset of 50 gives Left
			// 25. Mute state is not changed here.
			hsrVolume.Left			= (((volume*totalOffset)/1000));
			
			lblPercentage.Text = Convert.ToString(volume / 10) + " %";
		}

		private void VolumeEx_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			System.Drawing.Drawing2D.LinearGradientBrush linearGradientBrush = (System.Drawing.Drawing2D.LinearGradientBrush)DrawingPool.getInstance().getObject("Main_Background");
			if (linearGradientBrush != null)
			{
				// Shifting by the control's location puts the gradient in the parent's
				// coordinates. ResetTransform then restores the pooled brush for its next user.
				linearGradientBrush.TranslateTransform(-this.Location.X, -this.Location.Y);
				e.Graphics.FillRectangle(linearGradientBrush, new Rectangle(new Point(0,0), this.Size));
				linearGradientBrush.ResetTransform();
			}
		}
		private void hsrVolume_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Image background		= null;
			// If the state has no image in the pool, nothing is drawn.
			if (hsrVolume_State		== VolumeEx.MOUSE_NORMAL)
			{
				background = (Image)DrawingPool.getInstance().getObject("Pointer");
			} 
			else if (hsrVolume_State	== VolumeEx.MOUSE_OVER)
			{
				background = (Image)DrawingPool.getInstance().getObject("Pointer_Over");
			}
			else if (hsrVolume_State	== VolumeEx.MOUSE_PRESSED)
			{
				background = (Image)DrawingPool.getInstance().getObject("Pointer_Pressed");
			}
			if (background != null) 
			{
				float lastY = (float)Math.Ceiling((hsrVolume.Height - background.Height) / 2f);

				e.Graphics.DrawImage(background, 0, lastY);
			}
		}
		private void hsrVolume_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// A drag over the pointer shows the same hover image as a mouse over it.
			hsrVolume_State		= VolumeEx.MOUSE_OVER;
			hsrVolume.Refresh();
		}
		private void hsrVolume_DragLeave(object sender, System.EventArgs e)
		{
			hsrVolume_State		= VolumeEx.MOUSE_NORMAL;
			hsrVolume.Refresh();
		}
		private void hsrVolume_MouseLeave(object sender, System.EventArgs e)
		{
			hsrVolume_State		= VolumeEx.MOUSE_NORMAL;
			hsrVolume.Refresh();
		}
		private void hsrVolume_MouseEnter(object sender, System.EventArgs e)
		{
			hsrVolume_State		= VolumeEx.MOUSE_OVER;
			hsrVolume.Refresh();
		}
		private void hsrVolume_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			hsrVolume_State		= VolumeEx.MOUSE_PRESSED;
			hsrVolume.Refresh();
		}
		private void hsrVolume_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			hsrVolume_State		= VolumeEx.MOUSE_NORMAL;
			hsrVolume.Refresh();
		}
		#endregion 'Pointer Bar'
	}
}
