/*
 * Shows and edits the folders watched for one playlist. FileSystemWatcherManager holds the
 * registrations, and the list view is only a copy of them. Refresh rebuilds that copy on load and
 * after each add or remove. Add registers a folder chosen in a folder browser, and remove
 * unregisters each selected row's path. Each row shows the folder and the target playlist's name.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

using System.Security.Permissions;
using personal.windows.forms;
using personal.io.filesystemwatcher;
using lanvatec.collections.tree;

namespace lanvatec.windows.forms
{
	public class frmPlaylistProperties : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components;
		private Playlist _parent;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnAdd;
		private personal.windows.forms.ListViewWin32 lstWatchedFolders;
		private System.Windows.Forms.ColumnHeader Folder;
		private System.Windows.Forms.ColumnHeader Playlist;
		/// <summary>
		/// The playlist whose folders are shown. It is set once in the constructor and passed on
		/// every call to the manager.
		/// </summary>
		private Playlist _target;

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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmPlaylistProperties));
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnAdd = new System.Windows.Forms.Button();
			this.lstWatchedFolders = new personal.windows.forms.ListViewWin32();
			this.Folder = new System.Windows.Forms.ColumnHeader();
			this.Playlist = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			//
			// btnRemove
			//
			this.btnRemove.BackColor = System.Drawing.SystemColors.Control;
			this.btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnRemove.Font = new System.Drawing.Font("Arial Black", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(161)));
			this.btnRemove.Location = new System.Drawing.Point(24, 8);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(16, 16);
			this.btnRemove.TabIndex = 17;
			this.btnRemove.Text = "-";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			//
			// btnAdd
			//
			this.btnAdd.BackColor = System.Drawing.SystemColors.Control;
			this.btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnAdd.Font = new System.Drawing.Font("Arial Black", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(161)));
			this.btnAdd.Location = new System.Drawing.Point(8, 8);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(16, 16);
			this.btnAdd.TabIndex = 18;
			this.btnAdd.Text = "+";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			//
			// lstWatchedFolders
			//
			this.lstWatchedFolders.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							  this.Folder,
																							  this.Playlist});
			this.lstWatchedFolders.FullRowSelect = true;
			this.lstWatchedFolders.Location = new System.Drawing.Point(8, 24);
			this.lstWatchedFolders.Name = "lstWatchedFolders";
			this.lstWatchedFolders.Size = new System.Drawing.Size(328, 176);
			this.lstWatchedFolders.TabIndex = 19;
			this.lstWatchedFolders.View = System.Windows.Forms.View.Details;
			//
			// Folder
			//
			this.Folder.Text = "Folder";
			//
			// Playlist
			//
			this.Playlist.Text = "Playlist";
			//
			// frmPlaylistProperties
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.WhiteSmoke;
			this.ClientSize = new System.Drawing.Size(346, 207);
			this.Controls.Add(this.lstWatchedFolders);
			this.Controls.Add(this.btnRemove);
			this.Controls.Add(this.btnAdd);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmPlaylistProperties";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Watched Folder(s)";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.frmPlaylistProperties_Load);
			this.ResumeLayout(false);
		}

		public frmPlaylistProperties(Playlist target)
		{
			InitializeComponent();
			// Load fires only when the form is shown, after this assignment, so the first Refresh
			// already sees the playlist.
			_target = target;
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog myDialog = new FolderBrowserDialog();
			if (myDialog.ShowDialog(this) == DialogResult.OK)
			{
				string folderPath = myDialog.SelectedPath;
				// Watches the folder for the target playlist on file name, directory name and
				// last-write changes.
				FileSystemWatcherManager.Instance.Register(_target, folderPath, 
					true, 32,  
					 NotifyFilters.FileName |NotifyFilters.DirectoryName |NotifyFilters.LastWrite);
			}
			myDialog.Dispose();
			// Rebuilt whether or not a folder was chosen.
			this.Refresh();
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			IEnumerator iterator = lstWatchedFolders.SelectedItems.GetEnumerator();
			while (iterator.MoveNext())
			{
				// The first column holds the folder path as written by Refresh, and UnRegister
				// needs that exact path.
				string oldPath = ((ListViewItem)iterator.Current).Text;

				FileSystemWatcherManager.Instance.UnRegister(_target, oldPath);
			}
			// Refresh clears the items, so it runs only after the selected items have all been
			// read.
			Refresh();
		}

		private void frmPlaylistProperties_Load(object sender, System.EventArgs e)
		{
			this.Refresh();
		}

		/// <summary>
		/// Hides Control.Refresh. Calls in this class reach this version; a call through a Control
		/// reference reaches the base.
		/// </summary>
		new private void Refresh()
		{
			// Clearing first makes each rebuild replace the rows instead of appending duplicates
			// of folders already listed.
			lstWatchedFolders.Items.Clear();
			string[] folders = FileSystemWatcherManager.Instance.getFileSystemWatchedFolder(_target);
			
			// Null means nothing is watched, and the list stays empty.
			if (folders == null)
			{
				return;
			}
			ListViewItem item;
			foreach (string folder in folders)
			{
				item = new ListViewItem(folder);
				// Every row belongs to the same playlist, so the second column repeats its name.
				item.SubItems.Add(_target.Name);
				lstWatchedFolders.Items.Add(item);
			}
			// Details is the view set in InitializeComponent, so columns are resized unless the
			// view has been changed.
			if (lstWatchedFolders.View == View.Details)
			{
				lstWatchedFolders.resizeColumns();
			}
		}
	}
}
