/*
 * A transport bar of five image buttons laid out left to right as previous, stop, play, pause and
 * next. Their clicks go to the shared player wrapper or the picker manager, and play, pause and
 * stop also send or clear an outgoing status message. The public methods call the same handlers
 * with null arguments so other code can drive playback as a click would.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using lanvatec.collections.tree;
using lanvatec.player.mp3;
using lanvatec.threading;
using personal.drawing;
using lanvatec.util;
using lanvatec.util.picker;

namespace lanvatec.windows.forms.playercontrol
{
	public class OperationEx : UserControl
	{
		private const int MOUSE_NORMAL = 0;
		private const int MOUSE_OVER = 1;
		private const int MOUSE_PRESSED = 2;

		private int btnPrevious_State;
		private int btnStop_State;
		private int btnPlay_State;
		private int btnPause_State;
		private int btnNext_State;

		public MP3PlayerOperator btnNext;
		public MP3PlayerOperator btnPlay;
		public MP3PlayerOperator btnPause;
		public MP3PlayerOperator btnStop;
		public MP3PlayerOperator btnPrevious;

		private System.ComponentModel.Container components = null;

		public OperationEx()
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
			this.btnNext = new MP3PlayerOperator("Operation_Next", "Operation_Next_Pressed", "Operation_Next_Over");
			this.btnPlay = new MP3PlayerOperator("Operation_Play", "Operation_Play_Pressed", "Operation_Play_Over");
			this.btnPause = new MP3PlayerOperator("Operation_Pause", "Operation_Pause_Pressed", "Operation_Pause_Over");
			this.btnStop = new MP3PlayerOperator("Operation_Stop", "Operation_Stop_Pressed", "Operation_Stop_Over");
			this.btnPrevious = new MP3PlayerOperator("Operation_Previous", "Operation_Previous_Pressed", "Operation_Previous_Over");
			this.SuspendLayout();
			// 
			// btnNext
			// 
			this.btnNext.BackColor = System.Drawing.Color.Transparent;
			this.btnNext.Cursor = System.Windows.Forms.Cursors.Default;
			this.btnNext.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnNext.Location = new System.Drawing.Point(125, 0);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(23, 41);
			this.btnNext.TabIndex = 79;
			this.btnNext.TabStop = false;
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// btnPlay
			// 
			this.btnPlay.BackColor = System.Drawing.Color.Transparent;
			this.btnPlay.Cursor = System.Windows.Forms.Cursors.Default;
			this.btnPlay.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnPlay.Location = new System.Drawing.Point(59, 0);
			this.btnPlay.Name = "btnPlay";
			this.btnPlay.Size = new System.Drawing.Size(30, 41);
			this.btnPlay.TabIndex = 80;
			this.btnPlay.TabStop = false;
			this.btnPlay.Click += new System.EventHandler(this.btnPlay_Click);
			// 
			// btnPause
			// 
			this.btnPause.BackColor = System.Drawing.Color.Transparent;
			this.btnPause.Cursor = System.Windows.Forms.Cursors.Default;
			this.btnPause.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnPause.Location = new System.Drawing.Point(93, 0);
			this.btnPause.Name = "btnPause";
			this.btnPause.Size = new System.Drawing.Size(28, 41);
			this.btnPause.TabIndex = 81;
			this.btnPause.TabStop = false;
			this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
			// 
			// btnStop
			// 
			this.btnStop.BackColor = System.Drawing.Color.Transparent;
			this.btnStop.Cursor = System.Windows.Forms.Cursors.Default;
			this.btnStop.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnStop.Location = new System.Drawing.Point(27, 0);
			this.btnStop.Name = "btnStop";
			this.btnStop.Size = new System.Drawing.Size(28, 41);
			this.btnStop.TabIndex = 82;
			this.btnStop.TabStop = false;
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
			// 
			// btnPrevious
			// 
			this.btnPrevious.BackColor = System.Drawing.Color.Transparent;
			this.btnPrevious.Cursor = System.Windows.Forms.Cursors.Default;
			this.btnPrevious.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnPrevious.Location = new System.Drawing.Point(0, 0);
			this.btnPrevious.Name = "btnPrevious";
			this.btnPrevious.Size = new System.Drawing.Size(23, 41);
			this.btnPrevious.TabIndex = 83;
			this.btnPrevious.TabStop = false;
			this.btnPrevious.Click += new System.EventHandler(this.btnPrevious_Click);
			// 
			// OperationEx
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnPlay);
			this.Controls.Add(this.btnPause);
			this.Controls.Add(this.btnStop);
			this.Controls.Add(this.btnPrevious);
			this.Name = "OperationEx";
			this.Size = new System.Drawing.Size(148, 41);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.OperationEx_Paint);
			this.ResumeLayout(false);

		}
		#endregion
        

				/// <summary>
				/// With no current item, Play falls through to the Next handler instead of calling
				/// the player, and no status message is sent.
				/// </summary>
				private void btnPlay_Click(object sender, System.EventArgs e)
				{
					MP3Item current = MP3PlayerWrapper.getInstance().Current;
					if(current != null)
					{
						MP3PlayerWrapper.getInstance().Play();
						MSNMessenger7Win32Wrapper.sendMessage(current);
					}
					else
					{
						btnNext_Click(sender, e);
					}
			
				}

				private void btnPause_Click(object sender, System.EventArgs e)
				{
					MP3PlayerWrapper.getInstance().Pause();
		   
					MSNMessenger7Win32Wrapper.sendClearMessage();
				}

				private void btnStop_Click(object sender, System.EventArgs e)
				{
					MP3PlayerWrapper.getInstance().Stop();

					MSNMessenger7Win32Wrapper.sendClearMessage();
				}

				private void btnPrevious_Click(object sender, System.EventArgs e)
				{
					PickerManager.getInstance().previous();
				}

				private void btnNext_Click(object sender, System.EventArgs e)
				{
					PickerManager.getInstance().next(true);
				}

				/// <summary>
				/// None of the click handlers read sender or e, so null arguments change nothing.
				/// </summary>
				public void play()
				{
					btnPlay_Click(null, null);
				}

				public void pause()
				{
					btnPause_Click(null, null);
				}

				public void stop()
				{
					btnStop_Click(null, null);
				}

				public void previous()
				{
					btnPrevious_Click(null, null);
				}

				public void next()
				{
					btnNext_Click(null, null);
				}

				public void syncExToData()
				{
			
				}

				private void OperationEx_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
				{
					System.Drawing.Drawing2D.LinearGradientBrush bg = (System.Drawing.Drawing2D.LinearGradientBrush)DrawingPool.getInstance().getObject("Main_Background");
					if(bg != null)
					{
						// Offsets the shared gradient by this control's location so it lines up
						// with the parent's coordinates, then resets it for the next painter.
						bg.TranslateTransform(-Location.X, -Location.Y);
						e.Graphics.FillRectangle(bg, new Rectangle(new Point(0, 0), Size));
						bg.ResetTransform();
					}
				}
	}
}
