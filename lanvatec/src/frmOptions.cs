/*
 * A fixed-size dialog for four on/off settings held in the shared Common.OPTIONS_CURRENT, with
 * Save, Cancel, Apply and Select All buttons. On load it copies each setting into its checkbox.
 * Apply copies the checkbox values back, updates Messenger when the Messenger option flips, and
 * closes the form. Save runs Apply and then calls the serializer. The label of the Select All
 * button follows three of the checkboxes, and that label also decides what the button does next.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using lanvatec.collections.tree;
using lanvatec.player.mp3;

namespace lanvatec
{
	/// <summary>
	/// Summary description for Options.
	/// </summary>
	public class frmOptions : System.Windows.Forms.Form
	{
		/// <summary>
		/// Each checkbox mirrors one field of Common.OPTIONS_CURRENT with the same meaning.
		/// </summary>
		private System.Windows.Forms.CheckBox cbLinkToMessenger;
		private System.Windows.Forms.Button butApply;
		private System.Windows.Forms.Button butCancel;
		private System.Windows.Forms.Button butSave;
		private System.Windows.Forms.CheckBox cbPlaySongAtStartup;
		private System.Windows.Forms.Button butSelectAll;
		private System.Windows.Forms.CheckBox cbShowNumberOfSongsInPlaylist;
		private System.Windows.Forms.CheckBox cbObtainAlbumImageFromWeb;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmOptions()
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmOptions));
			this.cbLinkToMessenger = new System.Windows.Forms.CheckBox();
			this.butApply = new System.Windows.Forms.Button();
			this.butCancel = new System.Windows.Forms.Button();
			this.butSave = new System.Windows.Forms.Button();
			this.cbPlaySongAtStartup = new System.Windows.Forms.CheckBox();
			this.butSelectAll = new System.Windows.Forms.Button();
			this.cbShowNumberOfSongsInPlaylist = new System.Windows.Forms.CheckBox();
			this.cbObtainAlbumImageFromWeb = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// cbLinkToMessenger
			// 
			this.cbLinkToMessenger.Location = new System.Drawing.Point(8, 8);
			this.cbLinkToMessenger.Name = "cbLinkToMessenger";
			this.cbLinkToMessenger.Size = new System.Drawing.Size(320, 24);
			this.cbLinkToMessenger.TabIndex = 0;
			this.cbLinkToMessenger.Text = "Show LanvaTec current song in Messenger";
			this.cbLinkToMessenger.CheckedChanged += new System.EventHandler(this.CheckedChanged);
			// 
			// butApply
			// 
			this.butApply.Location = new System.Drawing.Point(255, 136);
			this.butApply.Name = "butApply";
			this.butApply.Size = new System.Drawing.Size(72, 23);
			this.butApply.TabIndex = 1;
			this.butApply.Text = "Apply";
			this.butApply.Click += new System.EventHandler(this.butApply_Click);
			// 
			// butCancel
			// 
			this.butCancel.Location = new System.Drawing.Point(178, 136);
			this.butCancel.Name = "butCancel";
			this.butCancel.Size = new System.Drawing.Size(72, 23);
			this.butCancel.TabIndex = 2;
			this.butCancel.Text = "Cancel";
			this.butCancel.Click += new System.EventHandler(this.butCancel_Click);
			// 
			// butSave
			// 
			this.butSave.Location = new System.Drawing.Point(3, 136);
			this.butSave.Name = "butSave";
			this.butSave.Size = new System.Drawing.Size(72, 23);
			this.butSave.TabIndex = 3;
			this.butSave.Text = "Save";
			this.butSave.Click += new System.EventHandler(this.butSave_Click);
			// 
			// cbPlaySongAtStartup
			// 
			this.cbPlaySongAtStartup.Location = new System.Drawing.Point(8, 32);
			this.cbPlaySongAtStartup.Name = "cbPlaySongAtStartup";
			this.cbPlaySongAtStartup.Size = new System.Drawing.Size(320, 24);
			this.cbPlaySongAtStartup.TabIndex = 4;
			this.cbPlaySongAtStartup.Text = "Play song at startup";
			this.cbPlaySongAtStartup.CheckedChanged += new System.EventHandler(this.CheckedChanged);
			// 
			// butSelectAll
			// 
			this.butSelectAll.Location = new System.Drawing.Point(91, 136);
			this.butSelectAll.Name = "butSelectAll";
			this.butSelectAll.TabIndex = 5;
			this.butSelectAll.Text = "Select All";
			this.butSelectAll.Click += new System.EventHandler(this.butSelectAll_Click);
			// 
			// cbShowNumberOfSongsInPlaylist
			// 
			this.cbShowNumberOfSongsInPlaylist.Location = new System.Drawing.Point(8, 56);
			this.cbShowNumberOfSongsInPlaylist.Name = "cbShowNumberOfSongsInPlaylist";
			this.cbShowNumberOfSongsInPlaylist.Size = new System.Drawing.Size(320, 24);
			this.cbShowNumberOfSongsInPlaylist.TabIndex = 6;
			this.cbShowNumberOfSongsInPlaylist.Text = "Show number of songs in playlist name";
			this.cbShowNumberOfSongsInPlaylist.CheckedChanged += new System.EventHandler(this.CheckedChanged);
			// 
			// cbObtainAlbumImageFromWeb
			// 
			this.cbObtainAlbumImageFromWeb.Location = new System.Drawing.Point(8, 80);
			this.cbObtainAlbumImageFromWeb.Name = "cbObtainAlbumImageFromWeb";
			this.cbObtainAlbumImageFromWeb.Size = new System.Drawing.Size(320, 24);
			this.cbObtainAlbumImageFromWeb.TabIndex = 7;
			this.cbObtainAlbumImageFromWeb.Text = "Obtain Album image from Web";
			// 
			// frmOptions
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(334, 160);
			this.Controls.Add(this.cbObtainAlbumImageFromWeb);
			this.Controls.Add(this.cbShowNumberOfSongsInPlaylist);
			this.Controls.Add(this.butSelectAll);
			this.Controls.Add(this.cbPlaySongAtStartup);
			this.Controls.Add(this.butSave);
			this.Controls.Add(this.butCancel);
			this.Controls.Add(this.butApply);
			this.Controls.Add(this.cbLinkToMessenger);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(340, 200);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(340, 200);
			this.Name = "frmOptions";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Load += new System.EventHandler(this.frmOptions_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Closes without copying any checkbox value into OPTIONS_CURRENT.
		/// </summary>
		private void butCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Copies all four checkbox values into OPTIONS_CURRENT, even ones that did not change.
		/// </summary>
		private void butApply_Click(object sender, System.EventArgs e)
		{
			bool hasChanged = false;
			
			#region Handle SHOW_LANVATEC_SONG_IN_MESSENGER option
			// This must be computed before the assignment below, which overwrites the value being
			// compared.
			hasChanged = !(Common.OPTIONS_CURRENT.SHOW_LANVATEC_SONG_IN_MESSENGER == cbLinkToMessenger.Checked);
			
			Common.OPTIONS_CURRENT.SHOW_LANVATEC_SONG_IN_MESSENGER = cbLinkToMessenger.Checked;			

			// Messenger is only updated when the option flips. Turning it on sends the current
			// song, if one is loaded. Turning it off clears the message.
			if (hasChanged)
			{
				if(Common.OPTIONS_CURRENT.SHOW_LANVATEC_SONG_IN_MESSENGER)
				{
					// The player may have nothing loaded, so Current can be null and nothing is
					// sent.
					MP3Item mp3Item = MP3PlayerWrapper.getInstance().Current;
					if (mp3Item != null)
					{
						lanvatec.util.MSNMessenger7Win32Wrapper.sendMessage(mp3Item);
					}
				}
				else
				{
					lanvatec.util.MSNMessenger7Win32Wrapper.sendClearMessage();
				}
			}
			#endregion Handle SHOW_LANVATEC_SONG_IN_MESSENGER option

			#region Handle PLAY_SONG_AT_STARTUP
			Common.OPTIONS_CURRENT.PLAY_SONG_AT_STARTUP = cbPlaySongAtStartup.Checked;
			#endregion Handle PLAY_SONG_AT_STARTUP

			#region Handle SHOW_NUMBER_OF_SONGS_IN_PLAYLIST
			hasChanged = !(Common.OPTIONS_CURRENT.SHOW_NUMBER_OF_SONGS_IN_PLAYLIST == cbShowNumberOfSongsInPlaylist.Checked);			
			
			Common.OPTIONS_CURRENT.SHOW_NUMBER_OF_SONGS_IN_PLAYLIST = cbShowNumberOfSongsInPlaylist.Checked;
			#endregion Handle SHOW_NUMBER_OF_SONGS_IN_PLAYLIST

			#region Handle OBTAIN_ALBUM_IMAGE_FROM_WEB
			Common.OPTIONS_CURRENT.OBTAIN_ALBUM_IMAGE_FROM_WEB = cbObtainAlbumImageFromWeb.Checked;
			#endregion Handle OBTAIN_ALBUM_IMAGE_FROM_WEB
			// Closing here also ends Save, because Save calls this method first.
			this.Close();
		}

		/// <summary>
		/// Setting Checked here fires CheckedChanged, but the block below sets the button label
		/// last, so its result is what shows.
		/// </summary>
		private void frmOptions_Load(object sender, System.EventArgs e)
		{
			// The title is rebuilt on each load from the version name.
			this.Text = "Options " + Common.VERSION_NAME;
			cbLinkToMessenger.Checked = Common.OPTIONS_CURRENT.SHOW_LANVATEC_SONG_IN_MESSENGER;
			cbPlaySongAtStartup.Checked = Common.OPTIONS_CURRENT.PLAY_SONG_AT_STARTUP;
			cbShowNumberOfSongsInPlaylist.Checked = Common.OPTIONS_CURRENT.SHOW_NUMBER_OF_SONGS_IN_PLAYLIST;
			cbObtainAlbumImageFromWeb.Checked = Common.OPTIONS_CURRENT.OBTAIN_ALBUM_IMAGE_FROM_WEB;
			// Uses the same three options as CheckedChanged; the album-image option is left out,
			// so "Deselect All" can show while it is off.
			if (Common.OPTIONS_CURRENT.SHOW_NUMBER_OF_SONGS_IN_PLAYLIST 
				&& Common.OPTIONS_CURRENT.PLAY_SONG_AT_STARTUP
				&& Common.OPTIONS_CURRENT.SHOW_LANVATEC_SONG_IN_MESSENGER)
			{
				butSelectAll.Text = "Deselect All";
			}
			else
			{
				butSelectAll.Text = "Select All";
			}
		}

		private void butSave_Click(object sender, System.EventArgs e)
		{
			// The apply step copies the checkbox values and closes the form; the options are
			// serialized after it, so the file holds the new values.
			butApply_Click(sender, e);
			Serializer.serializeOptions(Common.DEFAULT_OPTIONS);
		}

		/// <summary>
		/// Shared by three checkboxes. The album-image checkbox is not wired to it, so its state
		/// never changes the label.
		/// </summary>
		private void CheckedChanged(object sender, System.EventArgs e)
		{
			// Example: if the three boxes are checked, the label becomes "Deselect All" whatever
			// the album-image box holds.
			if (cbShowNumberOfSongsInPlaylist.Checked 
				&& cbLinkToMessenger.Checked
				&& cbPlaySongAtStartup.Checked)
			{
				butSelectAll.Text = "Deselect All";
			}
			else
			{
				butSelectAll.Text = "Select All";
			}
		}

		/// <summary>
		/// The button label decides the direction. Each Checked change fires CheckedChanged, which
		/// updates the label again.
		/// </summary>
		private void butSelectAll_Click(object sender, System.EventArgs e)
		{
			// The direction is read once, before any box changes. The assignments below rewrite
			// the label through CheckedChanged, but that does not alter checkIt.
			bool checkIt = true;
			if (butSelectAll.Text.Equals("Deselect All"))
			{
				checkIt = false;
			}
			// Example: with the label "Select All", all four boxes become checked. Once the three
			// wired boxes are checked, the label reads "Deselect All", so the next click clears
			// them.
			cbLinkToMessenger.Checked = checkIt;
			cbPlaySongAtStartup.Checked = checkIt;
			cbShowNumberOfSongsInPlaylist.Checked = checkIt;
			// The album-image box follows checkIt too, but setting it does not trigger a label
			// update.
			cbObtainAlbumImageFromWeb.Checked = checkIt;
		}

	}
}
