/*
 * Shows an About dialog with an optional logo image above a block of text. On its first Load, the
 * form builds the text from Common's version values and fixed lines. If media\logo.png exists
 * beside the executable, it also loads the image, grows the form by the image height and moves the
 * OK button down by the same amount. Each Paint draws the logo at the top left and wraps the text
 * in a rectangle inset 5 pixels, placed below the logo when there is one.
 */
namespace lanvatec
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for frmAbout.
	/// </summary>
	public class frmAbout : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button butOK;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private Image _logoImage;

		private bool					_firstLoad				= true;
		private string					_aboutText				= "";

		public frmAbout()
		{
			//
			// Required for Windows Form Designer support
			//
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
				// The logo loaded in frmAbout_Load is owned by this form and is released here
				// along with it.
				if(_logoImage != null)
				{
					_logoImage.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmAbout));
			this.butOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// butOK
			// 
			this.butOK.Location = new System.Drawing.Point(128, 352);
			this.butOK.Name = "butOK";
			this.butOK.Size = new System.Drawing.Size(72, 23);
			this.butOK.TabIndex = 1;
			this.butOK.Text = "OK";
			this.butOK.Click += new System.EventHandler(this.button1_Click);
			// 
			// frmAbout
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(320, 376);
			this.Controls.Add(this.butOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(328, 412);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(328, 412);
			this.Name = "frmAbout";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Load += new System.EventHandler(this.frmAbout_Load);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmAbout_Paint);
			this.ResumeLayout(false);

		}
		#endregion

		private void button1_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void frmAbout_Load(object sender, System.EventArgs e)
		{
			// Guards against building the text twice, which would append every line again.
			if(_firstLoad)
			{
				_firstLoad = false;
				
				this.Text = "About " + Common.VERSION_NAME;

				if(System.IO.File.Exists(Application.StartupPath + "\\media\\logo.png"))
				{
					_logoImage = System.Drawing.Image.FromFile(Application.StartupPath + "\\media\\logo.png");
					if(_logoImage != null)
					{
						// With the designed 328 by 412 size and a 100 pixel logo, the minimum
						// becomes 328 by 512 and the button's top moves from 352 to 452.
						this.MinimumSize = new System.Drawing.Size(this.Width, this.Height+_logoImage.Height);
						butOK.Top += _logoImage.Height;
					}
				}

				_aboutText += Common.VERSION_NAME + "\n";
				_aboutText += "Version : " + Common.VERSION_NUMBER + "\n\n";
				_aboutText += Common.VERSION_DATE + "\n\n";
				_aboutText += "Visit us at " + Common.WEB_SITE_ADDRESS + "\n\n";
				
				_aboutText += "Programmers" + "\n";
				_aboutText += "Alex Martin (alex@mail.example)" + "\n";
				_aboutText += "Sam Taylor" + "\n\n";

				_aboutText += "Special thanks to" + "\n";
				_aboutText += "Jordan K." + "\n";
				_aboutText += "Robin" + "\n";
				_aboutText += "Casey" + "\n";
				_aboutText += "Morgan" + "\n\n";

				_aboutText += "Copyright (c) 2006" + "\n\n";

				_aboutText += "Warning: This computer program is protected by copyright law and international treaties. Unauthorized reproduction or distribution of this program, or any portion of it, may result in severe civil and criminal penalties, and will be prosecuted to the full extent possible under the law." + "\n\n";

				_aboutText += "Includes Microsoft DirectX 9.0 technology under license." + "\n";
				_aboutText += "(c) Microsoft Corporation. All rights reserved." + "\n\n";
			}
		}

		private void frmAbout_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if(_logoImage != null)
				e.Graphics.DrawImage(_logoImage, 0, 0, _logoImage.Width, _logoImage.Height);

			if(_aboutText.Length > 0)
			{
				if(_logoImage == null)
				{
					e.Graphics.DrawString(_aboutText, this.Font, Brushes.Black, new RectangleF(new PointF(5, 5), new SizeF(this.Width-10, this.Height-10)));
				}
				else
				{
					// The rectangle starts 5 pixels below the logo and shrinks by the logo's
					// height. With a 100 pixel logo on a 512 pixel form, it starts at 105 and is
					// 402 tall.
					e.Graphics.DrawString(_aboutText, this.Font, Brushes.Black, new RectangleF(new PointF(5, _logoImage.Height+5), new SizeF(this.Width-10, this.Height-_logoImage.Height-10)));
				}
			}

		}
	}
}
