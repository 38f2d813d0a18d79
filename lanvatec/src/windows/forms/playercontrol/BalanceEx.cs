/*
 * Skinned stereo balance slider that lets the user drag a pointer picture box along a bar picture
 * box and sends the result to the shared player. MouseMove clamps the pointer inside the bar and
 * turns its position into a 0..1000 value with determineBalance. It writes that value to the
 * player's Balance and updates the percentage label. syncExToData goes the other way: it reads the
 * player's balance and moves the pointer and label to match. The paint handlers look up skin
 * images and a shared gradient brush in DrawingPool by name, and skip drawing anything that is
 * absent. The mouse and drag handlers set hsrBalance_State and call Refresh, so the pointer
 * repaints with the image for that state.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using personal;
using personal.drawing;

using lanvatec.player;
using lanvatec.player.mp3;

#endregion

namespace lanvatec.windows.forms.playercontrol 
{
	/// <summary>
	/// Skinned stereo balance slider. Balance runs from 0 (full left) through 500 (centre) to 1000
	/// (full right).
	/// </summary>
	public class BalanceEx : UserControl
	{
		#region Define Constants.
		/// <summary>
		/// hsrBalance_Paint uses these values to choose which pointer image to draw.
		/// </summary>
		private const int MOUSE_NORMAL = 0;
		private const int MOUSE_OVER = 1;
		private const int MOUSE_PRESSED = 2;
		#endregion
		/// <summary>
		/// picBalance is the bar and contains hsrBalance, so hsrBalance.Left is measured from the
		/// bar's left edge. The pointer travels 88 - 38 = 50 px with the default sizes.
		/// </summary>
		public System.Windows.Forms.PictureBox picBalance;
		public System.Windows.Forms.PictureBox hsrBalance;
		private int hsrBalance_State = MOUSE_NORMAL;
		/// <summary>
		/// Balance icon drawn from the skin, left of the bar.
		/// </summary>
		public System.Windows.Forms.PictureBox Balance;
		private System.Windows.Forms.Label lblPercentage;
		
		
		private System.ComponentModel.Container components = null;
		#region Constructor and Destructor.
		public BalanceEx()
		{
			// The pointer starts at the designer's Left 32, which maps to balance 640, while the
			// label reads "Center". The two only agree after syncExToData runs.
			InitializeComponent();
			
		}
		protected override void Dispose( bool disposing ) 
		{
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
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
			this.picBalance = new System.Windows.Forms.PictureBox();
			this.hsrBalance = new System.Windows.Forms.PictureBox();
			this.Balance = new System.Windows.Forms.PictureBox();
			this.lblPercentage = new System.Windows.Forms.Label();
			this.picBalance.SuspendLayout();
			this.SuspendLayout();

			// 
			// picBalance
			// 
			this.picBalance.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.picBalance.BackColor = System.Drawing.Color.Transparent;
			this.picBalance.Controls.Add(this.hsrBalance);
			this.picBalance.Cursor = System.Windows.Forms.Cursors.Default;
			this.picBalance.Font = new System.Drawing.Font("Arial", 8F);
			this.picBalance.ForeColor = System.Drawing.SystemColors.ControlText;
			this.picBalance.Location = new System.Drawing.Point(25, 8);
			this.picBalance.Name = "picBalance";
			this.picBalance.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.picBalance.Size = new System.Drawing.Size(88, 24);
			this.picBalance.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.picBalance.TabIndex = 67;
			this.picBalance.TabStop = false;
			this.picBalance.Paint+= new System.Windows.Forms.PaintEventHandler(this.picBalance_Paint);

			// 
			// hsrBalance
			// 
			this.hsrBalance.BackColor = System.Drawing.Color.Transparent;
			this.hsrBalance.Cursor = System.Windows.Forms.Cursors.Default;
			this.hsrBalance.Font = new System.Drawing.Font("Arial", 8F);
			this.hsrBalance.ForeColor = System.Drawing.SystemColors.ControlText;
			this.hsrBalance.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.hsrBalance.Location = new System.Drawing.Point(32, 0);
			this.hsrBalance.Name = "hsrBalance";
			this.hsrBalance.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.hsrBalance.Size = new System.Drawing.Size(38, 24);
			this.hsrBalance.TabIndex = 30;
			this.hsrBalance.TabStop = false;
			this.hsrBalance.MouseUp += new System.Windows.Forms.MouseEventHandler(this.hsrBalance_MouseUp);
			this.hsrBalance.Paint+= new System.Windows.Forms.PaintEventHandler(this.hsrBalance_Paint);
			this.hsrBalance.MouseMove += new System.Windows.Forms.MouseEventHandler(this.hsrBalance_MouseMove);
			this.hsrBalance.MouseEnter += new System.EventHandler(this.hsrBalance_MouseEnter);
			this.hsrBalance.MouseLeave += new System.EventHandler(this.hsrBalance_MouseLeave);
			this.hsrBalance.MouseDown += new System.Windows.Forms.MouseEventHandler(this.hsrBalance_MouseDown);
			this.hsrBalance.DragEnter += new System.Windows.Forms.DragEventHandler(this.hsrBalance_DragEnter);
			this.hsrBalance.DragLeave += new System.EventHandler(this.hsrBalance_DragLeave);

			// 
			// Balance
			// 
			this.Balance.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.Balance.BackColor = System.Drawing.Color.Transparent;
			this.Balance.Cursor = System.Windows.Forms.Cursors.Default;
			this.Balance.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.Balance.Location = new System.Drawing.Point(1, 15);
			this.Balance.Name = "Balance";
			this.Balance.Size = new System.Drawing.Size(20, 9);
			this.Balance.TabIndex = 68;
			this.Balance.TabStop = false;
			this.Balance.Paint+= new System.Windows.Forms.PaintEventHandler(this.Balance_Paint);

			// 
			// lblPercentage
			// 
			this.lblPercentage.BackColor = System.Drawing.Color.Transparent;
			this.lblPercentage.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75f);
			this.lblPercentage.Location = new System.Drawing.Point(8, 0);
			this.lblPercentage.Name = "lblPercentage";
			this.lblPercentage.Size = new System.Drawing.Size(104, 8);
			this.lblPercentage.TabIndex = 69;
			this.lblPercentage.Text = "Center";
			this.lblPercentage.TextAlign = System.Drawing.ContentAlignment.MiddleRight;

			// 
			// BalanceEx
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.lblPercentage);
			this.Controls.Add(this.picBalance);
			this.Controls.Add(this.Balance);
			this.Name = "BalanceEx";
			this.Size = new System.Drawing.Size(112, 32);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.BalanceEx_Paint);
			this.picBalance.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		#region Properties.
		
		#endregion
		#region Public Interface.
		#endregion
		#region Private Helper Methods.
		#region Event Fired.
		private void hsrBalance_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) 
		{
			// Mouse-Left Button is Pressed.
			if (e.Button != MouseButtons.Left) return;
			
			// Determined the pointer's new position.
			int x = hsrBalance.Left + (e.X - hsrBalance.Width / 2);
			// Clamp so the pointer stays inside the bar.
			if (x < 0)
				x = 0;
			else if (x + hsrBalance.Width > picBalance.Width)
				x = picBalance.Width - hsrBalance.Width;
			hsrBalance.Left = x;
			
			// Setting the new balance.
			int balance = determineBalance();
			// Balance is applied continuously while dragging, not only on release.
			MP3PlayerWrapper.getInstance().Balance = balance;
			// With a 50 px range each pixel is worth 20 units, so "Center" appears only at Left
			// 25.
			if (balance == 500) 
			{
				lblPercentage.Text = "Center";
			} 
			else if (balance < 500) 
			{
				// Integer arithmetic truncates. Balance 300 gives 50 + 20 = "70 % Left", and
				// balance 0 gives "100 % Left".
				lblPercentage.Text = Convert.ToString(50 + (500 - balance) / 10) + " % Left";
			}
			else if (balance > 500) 
			{
				// This mirrors the left case, so balance 1000 gives 50 + 50 = "100 % Right".
				lblPercentage.Text = Convert.ToString(50 + (balance - 500) / 10) + " % Right";	
			}
		}
		/// <summary>
		/// Same cap, tile and cap drawing as the seek bar.
		/// </summary>
		private void picBalance_Paint(object sender, System.Windows.Forms.PaintEventArgs e) 
		{
			Image bgJunction =  (Image)DrawingPool.getInstance().getObject("Bar_Background_512");
			Image bgLeft =  (Image)DrawingPool.getInstance().getObject("Bar_Background_Left");
			Image bgRight =  (Image)DrawingPool.getInstance().getObject("Bar_Background_Right");
			
			
			// Without the middle tile nothing is drawn, not even the caps.
			if (bgJunction == null) return;
			
			int start = 0;
			int end = picBalance.Width;
			// The caps narrow the tiled span: it starts after the left cap and ends where the
			// right cap begins.
			if (bgLeft != null)
				start = start + bgLeft.Width;
			if(bgRight != null)
				end = end - bgRight.Width;

			float y = 0;
		   
			if (bgLeft != null)
			{
				// A gap that does not split evenly rounds up: height 24 and image 19 give 2.5, so
				// y = 3.
				y = (float)System.Math.Ceiling((picBalance.Height - bgLeft.Height) / 2f);
				e.Graphics.DrawImage(bgLeft, 0f, y);
			}
			
			int x = start;
			int w = end - start;
			
			y = (float)System.Math.Ceiling((picBalance.Height - bgJunction.Height) / 2f);
			
			while (w > 0)
			{
				// Whole tiles are drawn first. The final piece shorter than a tile is drawn as the
				// full tile scaled into the remaining width.
				if (w >= bgJunction.Width) 
				{
					e.Graphics.DrawImage(bgJunction, x, y);
					x = x + bgJunction.Width;
					w = w - bgJunction.Width;
				} 
				else
				{
					e.Graphics.DrawImage(bgJunction, x, y, w, bgJunction.Height);
					// Jumping x to end and w to 0 leaves the loop after the squeezed piece.
					x = end;
					w = 0;
				}
			}
			
			
			if (bgRight != null)
			{
				y = (float)System.Math.Ceiling((picBalance.Height - bgRight.Height) / 2f);
				e.Graphics.DrawImage(bgRight, end, y);
			}
		}
		/// <summary>
		/// Maps the pointer linearly onto 0..1000. With bar 88 and pointer 38, maxPointer is 50, so
		/// Left 25 gives 500, which is centre.
		/// </summary>
		private int determineBalance() 
		{
			int maxPointer = picBalance.Width - hsrBalance.Width;
			int currentPointer = hsrBalance.Left;
			// Because MouseMove keeps Left within 0..maxPointer, the result stays within 0..1000.
			return ((currentPointer * 1000 / (maxPointer)));
		}
		/// <summary>
		/// Moves the pointer and label to match the player's current balance. This is the inverse
		/// of determineBalance, so 500 gives Left 25 with the default sizes.
		/// </summary>
		public void syncExToData()
		{
			// The pointer moves in whole pixels, so balance 310 maps to Left 15, and
			// determineBalance reads that back as 300.
			int maxPointer = picBalance.Width - hsrBalance.Width;
			int balance = MP3PlayerWrapper.getInstance().Balance;
			// Multiply before dividing so integer division does not collapse small values to 0.
			hsrBalance.Left = ((balance * maxPointer) / 1000);
			
			// The label uses the same formulas as MouseMove, so dragging and syncing show the same
			// text for the same balance.
			if (balance == 500) 
			{
				lblPercentage.Text = "Center";
			} 
			else if (balance < 500) 
			{
				lblPercentage.Text = Convert.ToString(50 + (500 - balance) / 10) + " % Left";
			}
			else if (balance > 500) 
			{
				lblPercentage.Text = Convert.ToString(50 + (balance - 500) / 10) + " % Right";	
			}
			
		}

		#endregion
		#region Event Fired.
		private void BalanceEx_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			LinearGradientBrush lgb = (LinearGradientBrush) DrawingPool.getInstance().getObject("Main_Background");
			// If the brush is not in the pool, this control paints no gradient background.
			if (lgb != null) 
			{
				// Offsets the shared brush by this control's position and resets it afterwards,
				// since the pooled brush is reused.
				lgb.TranslateTransform(- this.Location.X, - this.Location.Y);
				e.Graphics.FillRectangle(lgb, new Rectangle(new Point(0,0), this.Size));	
				lgb.ResetTransform();
			}
		}
		private void hsrBalance_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Image image = null;
			// Determine which drawing to use depending on the state of the mouse.
			if (hsrBalance_State == MOUSE_NORMAL)
				image =  (Image)DrawingPool.getInstance().getObject("Pointer");
			else if (hsrBalance_State == MOUSE_OVER)
				image =  (Image)DrawingPool.getInstance().getObject("Pointer_Over");
			else if (hsrBalance_State == MOUSE_PRESSED)
				image =  (Image)DrawingPool.getInstance().getObject("Pointer_Pressed");

			// A skin that lacks the image for the current state leaves the pointer area blank.
			if (image != null) 
			{
				float y = (float)System.Math.Ceiling((hsrBalance.Height - image.Height) / 2f);
				e.Graphics.DrawImage(image, 0f, y);
			}
		}
		private void Balance_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Image image = (Image)DrawingPool.getInstance().getObject("Balance");
			if (image != null) 
			{
				float y = (float)System.Math.Ceiling((Balance.Height - image.Height) / 2f);
				e.Graphics.DrawImage(image, 0f, y);
			}
		
		}
		private void hsrBalance_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// A drag passing over the pointer shows the hover image, the same as MouseEnter.
			hsrBalance_State = MOUSE_OVER;
			hsrBalance.Refresh();
		}
		private void hsrBalance_DragLeave(object sender, System.EventArgs e)
		{
			hsrBalance_State = MOUSE_NORMAL;
			hsrBalance.Refresh();
		}
		private void hsrBalance_MouseLeave(object sender, System.EventArgs e)
		{
			hsrBalance_State = MOUSE_NORMAL;
			hsrBalance.Refresh();
		}

		private void hsrBalance_MouseEnter(object sender, System.EventArgs e)
		{
			hsrBalance_State = MOUSE_OVER;
			hsrBalance.Refresh();
		}

		private void hsrBalance_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Refresh repaints at once, so the pressed image shows before the first MouseMove.
			hsrBalance_State = MOUSE_PRESSED;
			hsrBalance.Refresh();
		}

		/// <summary>
		/// Only the visual state is reset here, because the balance was already applied during
		/// MouseMove.
		/// </summary>
		private void hsrBalance_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			hsrBalance_State = MOUSE_NORMAL;
			hsrBalance.Refresh();
		}
		#endregion
		#endregion
		
   
	}
}
