/*
 * A PictureBox button face that draws one of three pooled images chosen by a state value and
 * switches state from mouse and drag events. Entering shows the hover image, pressing the selected
 * one, and leaving or releasing the default one, each followed by an immediate repaint. The
 * constructor only stores the three DrawingPool keys, so the images are looked up at every paint.
 */
using System;

using System.Drawing;
using System.Windows.Forms;
using personal.drawing;

namespace lanvatec.windows.forms.playercontrol
{
	public class MP3PlayerOperator : PictureBox
	{	
		public static int STATE_DEFAULT = 0;
		public static int STATE_SELECTED = 1;
		public static int STATE_HOVER = 2;

		private string defaultImage;
		private string selectedImage;
		private string hoverImage;

		private int _state;

		public MP3PlayerOperator(string defaultImage, string selectedImage, string hoverImage)
		{
			this.defaultImage = defaultImage;
			this.selectedImage = selectedImage;
			this.hoverImage = hoverImage;

			this.Paint += new PaintEventHandler(MP3PlayerOperator_Paint);
			this.DragEnter += new DragEventHandler(MP3PlayerOperator_DragEnter);
			this.DragLeave += new EventHandler(MP3PlayerOperator_DragLeave);
			this.MouseEnter += new EventHandler(MP3PlayerOperator_MouseEnter);
			this.MouseUp += new MouseEventHandler(MP3PlayerOperator_MouseUp);
			this.MouseLeave += new EventHandler(MP3PlayerOperator_MouseLeave);
			this.MouseDown += new MouseEventHandler(MP3PlayerOperator_MouseDown);
		}

		public void MP3PlayerOperator_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Image i = null;

			// If the pool has no image for the key, nothing is drawn over the background.
			if(_state == STATE_DEFAULT)
			{
				i = (Image)DrawingPool.getInstance().getObject(defaultImage);
			}
			else if(_state == STATE_SELECTED)
			{
				i = (Image)DrawingPool.getInstance().getObject(selectedImage);
			}
			else if(_state == STATE_HOVER)
			{
				i = (Image)DrawingPool.getInstance().getObject(hoverImage);
			}

			if(i != null)
			{
				e.Graphics.DrawImage(i, new Rectangle(new Point(0, 0), new Size(this.Width, this.Height)));
			}
		}

				private void MP3PlayerOperator_MouseEnter(object sender, System.EventArgs e)
				{
					_state = STATE_HOVER;
					this.Refresh();
				}

				private void MP3PlayerOperator_MouseLeave(object sender, System.EventArgs e)
				{
					_state = STATE_DEFAULT;
					this.Refresh();
				}

				private void MP3PlayerOperator_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
				{
					_state = STATE_HOVER;
					this.Refresh();
				}

				private void MP3PlayerOperator_DragLeave(object sender, System.EventArgs e)
				{
					_state = STATE_DEFAULT;
					this.Refresh();
				}

				private void MP3PlayerOperator_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
				{
					_state = STATE_SELECTED;
					this.Refresh();
				}

				private void MP3PlayerOperator_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
				{
					// Releasing goes to the default look even while the pointer is still over the
					// control; hover returns only on the next MouseEnter.
					_state = STATE_DEFAULT;
					this.Refresh();
				}

				public int State
				{
					get
					{
						return _state;
					}

					// Values other than the three states are ignored, and setting a state does not
					// repaint by itself.
					set
					{
						if(value == STATE_DEFAULT || value == STATE_SELECTED || value == STATE_HOVER)
						{
							_state = value;
						}
					}
				}
	}
}
