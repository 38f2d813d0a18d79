/*
 * Dialog that finds library leaves whose file no longer exists on disk and hands them to a
 * background removal task. The scan itself runs on the UI thread inside the Start handler,
 * updating a progress bar and a found counter; only the removal runs on another thread.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using lanvatec.collections.tree;
using lanvatec.threading;
using personal.collections.tree;
using System.Threading;

namespace lanvatec
{
	public class frmCleanLibrary : System.Windows.Forms.Form
	{
		private String message = "Are you sure you want to clean your library ? " +
								 		"(All items linked to no mp3 will be removed)";

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button butStart;
		private System.Windows.Forms.Button butCancel;
		private System.Windows.Forms.ProgressBar pgChecked;
		private System.Windows.Forms.Label lblFound;
		private System.Windows.Forms.Button butDone;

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

		private void InitializeComponent()
		{
			this.butStart = new System.Windows.Forms.Button();
			this.butCancel = new System.Windows.Forms.Button();
			this.pgChecked = new System.Windows.Forms.ProgressBar();
			this.lblFound = new System.Windows.Forms.Label();
			this.butDone = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// butStart
			// 
			this.butStart.Location = new System.Drawing.Point(183, 88);
			this.butStart.Name = "butStart";
			this.butStart.Size = new System.Drawing.Size(75, 23);
			this.butStart.TabIndex = 0;
			this.butStart.Text = "Start";
			this.butStart.UseVisualStyleBackColor = true;
			this.butStart.Click += new System.EventHandler(this.butStart_Click);
			// 
			// butCancel
			// 
			this.butCancel.Location = new System.Drawing.Point(102, 88);
			this.butCancel.Name = "butCancel";
			this.butCancel.Size = new System.Drawing.Size(75, 23);
			this.butCancel.TabIndex = 1;
			this.butCancel.Text = "Cancel";
			this.butCancel.UseVisualStyleBackColor = true;
			this.butCancel.Click += new System.EventHandler(this.butCancel_Click);
			// 
			// pgChecked
			// 
			this.pgChecked.Location = new System.Drawing.Point(12, 58);
			this.pgChecked.Name = "pgChecked";
			this.pgChecked.Size = new System.Drawing.Size(327, 23);
			this.pgChecked.TabIndex = 2;
			// 
			// lblFound
			// 
			this.lblFound.AutoSize = true;
			this.lblFound.Location = new System.Drawing.Point(12, 88);
			this.lblFound.Name = "lblFound";
			this.lblFound.Size = new System.Drawing.Size(0, 13);
			this.lblFound.TabIndex = 3;
			// 
			// butDone
			// 
			this.butDone.Enabled = false;
			this.butDone.Location = new System.Drawing.Point(264, 88);
			this.butDone.Name = "butDone";
			this.butDone.Size = new System.Drawing.Size(75, 23);
			this.butDone.TabIndex = 4;
			this.butDone.Text = "Done";
			this.butDone.UseVisualStyleBackColor = true;
			this.butDone.Click += new System.EventHandler(this.butDone_Click);
			// 
			// frmCleanLibrary
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(351, 122);
			this.ControlBox = false;
			this.Controls.Add(this.butDone);
			this.Controls.Add(this.lblFound);
			this.Controls.Add(this.pgChecked);
			this.Controls.Add(this.butCancel);
			this.Controls.Add(this.butStart);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmCleanLibrary";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Library cleaner";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmCleanLibrary_Paint);
			this.Load += new System.EventHandler(this.frmCleanLibrary_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		public frmCleanLibrary()
		{
			InitializeComponent();
		}

		private void frmCleanLibrary_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			e.Graphics.DrawString(message, this.Font, Brushes.Black, new RectangleF(new PointF(5, 5), new SizeF(this.Width - 10, this.Height - 10)));
		}

		private void butCancel_Click(object sender, System.EventArgs e)
		{
			this.Hide();
		}

				/// <summary>
				/// The bar's maximum is the leaf count, so with 40 leaves and 3 missing files it
				/// ends at 40 and the label reads "3 found". Done is enabled once removal starts,
				/// not when it ends.
				/// </summary>
				private void butStart_Click(object sender, System.EventArgs e)
				{
					List<Leaf> rem = new List<Leaf>();			

					this.pgChecked.Maximum = MediaLibrary.Tree.getLeavesCount();

					IEnumerator iter = MediaLibrary.Tree.getLeaves();

					int checkedCount = 0;

					while(iter.MoveNext())
					{
						Leaf leaf = (Leaf)iter.Current;
						MP3Item mp3 = (MP3Item)leaf.Content;

						if(!System.IO.File.Exists(mp3.filePath))
						{
							rem.Add(leaf);
							lblFound.Text = rem.Count + " found";
							// The loop blocks the message pump, so the label is redrawn
							// explicitly.
							lblFound.Refresh();
						}

						checkedCount++;
						pgChecked.Value = checkedCount;
					}

					AThread thread = new RemoveLeavesFromPlaylist(rem, "Removing broken links from Library");

					thread.start();

					// Yields the rest of the time slice so the removal thread can start.
					Thread.Sleep(0);

					butDone.Enabled = true;
				}

		private void butDone_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

				/// <summary>
				/// Resets progress, counter and Done so each showing begins from an empty view.
				/// </summary>
				private void frmCleanLibrary_Load(object sender, System.EventArgs e)
				{
					this.pgChecked.Value = 0;
					this.lblFound.Text = "";
					this.butDone.Enabled = false;
				}
	}
}
