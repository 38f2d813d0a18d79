/*
 * Main window of a music player. At startup it restores saved options, player state and the media
 * library, builds the playlist tree and song list, connects the seek and album controls to the
 * player singleton, and writes everything back when the window closes. frmMain_Load runs in a
 * fixed order: deserialize, add file-watch filters, restore the window layout, load skin images
 * into DrawingPool, build the library view, then reselect the last used node. Shared state lives
 * in fields reached through Common and in the MediaLibrary.Tree singleton. Handlers that save the
 * library lock that tree with Monitor while writing. Minimizing hides the window, and the
 * notification icon's menu then forwards playback commands to the operation control.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using lanvatec.collections.tree;
using lanvatec.player.mp3;
using lanvatec.util.picker;
using personal;
using personal.drawing;
using personal.io.filesystemwatcher;
using lanvatec.windows.forms.treelistview;
using lanvatec.util;
using TreeNode = System.Windows.Forms.TreeNode;

namespace lanvatec
{
	#region Class frmMain

	/// <summary>
	/// Form that owns the player controls panel, the TreeListView of playlists and the tray icon.
	/// Startup work is done in the Load handler, not the constructor, and shutdown work is done in
	/// the Closing handler.
	/// </summary>
	public class frmMain : Form
	{
		/// <summary>
		/// Only builds the controls; no options or library data exist yet at this point, so nothing
		/// here may read Common or MediaLibrary.
		/// </summary>
		public frmMain()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Components are released only when disposing is true, meaning Dispose was called
			// explicitly; on the finalizer path only the base class runs.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vars
		/// <summary>
		/// Created on the first Open and reused afterwards; its properties are set again before
		/// each ShowDialog.
		/// </summary>
		private OpenFileDialog fd;
		/// <summary>
		/// Created on the first Save As and reused in the same way as fd.
		/// </summary>
		private SaveFileDialog sfd;
		private bool _initialized;
		#endregion
		#region Controls
		private lanvatec.windows.forms.treelistview.TreeListView treeListView1;
		private MainMenu mainMenu1;
		private MenuItem menuItem11;
		private frmAbout _frmAbout;
		/// <summary>
		/// Created lazily by the Preferences handler, so the same dialog instance is shown on every
		/// later opening.
		/// </summary>
		private frmOptions _frmOptions;
		/// <summary>
		/// Created lazily by the Clean Library handler and reused in the same way.
		/// </summary>
		private frmCleanLibrary _frmCleanLibrary;
		private lanvatec.windows.forms.playercontrol.SeekEx seek;
		private lanvatec.windows.forms.playercontrol.OperationEx operation;
		private lanvatec.windows.forms.playercontrol.BalanceEx balance;
		private lanvatec.windows.forms.playercontrol.VolumeEx volume;
		private lanvatec.windows.forms.playercontrol.AlbumEx album;
		private MenuItem mainMenu_Help_About;
		private MenuItem mainMenu_File_New;
		private MenuItem mainMenu_File_Open;
		private MenuItem mainMenu_File_SaveAs;
		private MenuItem mainMenu_File_Save;
		/// <summary>
		/// Tray icon that becomes the only way back to the window once a minimize has hidden the
		/// form; double-clicking it calls Show and restores the window.
		/// </summary>
		private NotifyIcon frmMainNotifyIcon;
		private Panel panelControls;
		private MenuItem mainMenu_File;
		private MenuItem mainMenu_Options;
		private MenuItem mainMenu_Help;
		private MenuItem mainMenu_File_Exit;
		private MenuItem mainMenu_Options_Preferences;
		private ContextMenu notifyIconContextMenu;
		private MenuItem notifyIconContextMenu_Previous;
		private MenuItem notifyIconContextMenu_Stop;
		private MenuItem notifyIconContextMenu_Play;
		private MenuItem notifyIconContextMenu_Pause;
		private MenuItem notifyIconContextMenu_Next;
		private MenuItem menuItem6;
		private MenuItem notifyIconContextMenu_Exit;
		private MenuItem mainMenu_Actions;
		private MenuItem mainMenu_Actions_CleanLibrary;
		#endregion
		#region Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.mainMenu_File = new System.Windows.Forms.MenuItem();
			this.mainMenu_File_New = new System.Windows.Forms.MenuItem();
			this.mainMenu_File_Open = new System.Windows.Forms.MenuItem();
			this.mainMenu_File_Save = new System.Windows.Forms.MenuItem();
			this.mainMenu_File_SaveAs = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.mainMenu_File_Exit = new System.Windows.Forms.MenuItem();
			this.mainMenu_Options = new System.Windows.Forms.MenuItem();
			this.mainMenu_Options_Preferences = new System.Windows.Forms.MenuItem();
			this.mainMenu_Actions = new System.Windows.Forms.MenuItem();
			this.mainMenu_Actions_CleanLibrary = new System.Windows.Forms.MenuItem();
			this.mainMenu_Help = new System.Windows.Forms.MenuItem();
			this.mainMenu_Help_About = new System.Windows.Forms.MenuItem();
			this.panelControls = new System.Windows.Forms.Panel();
			this.frmMainNotifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.notifyIconContextMenu = new System.Windows.Forms.ContextMenu();
			this.notifyIconContextMenu_Previous = new System.Windows.Forms.MenuItem();
			this.notifyIconContextMenu_Play = new System.Windows.Forms.MenuItem();
			this.notifyIconContextMenu_Pause = new System.Windows.Forms.MenuItem();
			this.notifyIconContextMenu_Stop = new System.Windows.Forms.MenuItem();
			this.notifyIconContextMenu_Next = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.notifyIconContextMenu_Exit = new System.Windows.Forms.MenuItem();
			this.album = new lanvatec.windows.forms.playercontrol.AlbumEx();
			this.seek = new lanvatec.windows.forms.playercontrol.SeekEx();
			this.operation = new lanvatec.windows.forms.playercontrol.OperationEx();
			this.volume = new lanvatec.windows.forms.playercontrol.VolumeEx();
			this.balance = new lanvatec.windows.forms.playercontrol.BalanceEx();
			this.treeListView1 = new lanvatec.windows.forms.treelistview.TreeListView();
			this.panelControls.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.mainMenu_File,
																					  this.mainMenu_Options,
																					  this.mainMenu_Actions,
																					  this.mainMenu_Help});
			// 
			// mainMenu_File
			// 
			this.mainMenu_File.Index = 0;
			this.mainMenu_File.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.mainMenu_File_New,
																						  this.mainMenu_File_Open,
																						  this.mainMenu_File_Save,
																						  this.mainMenu_File_SaveAs,
																						  this.menuItem11,
																						  this.mainMenu_File_Exit});
			this.mainMenu_File.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
			this.mainMenu_File.ShowShortcut = false;
			this.mainMenu_File.Text = "&File";
			// 
			// mainMenu_File_New
			// 
			this.mainMenu_File_New.Index = 0;
			this.mainMenu_File_New.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
			this.mainMenu_File_New.Text = "&New...";
			this.mainMenu_File_New.Click += new System.EventHandler(this.mainMenu_File_New_Click);
			// 
			// mainMenu_File_Open
			// 
			this.mainMenu_File_Open.Index = 1;
			this.mainMenu_File_Open.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.mainMenu_File_Open.Text = "&Open...";
			this.mainMenu_File_Open.Click += new System.EventHandler(this.mainMenu_File_Open_Click);
			// 
			// mainMenu_File_Save
			// 
			this.mainMenu_File_Save.Index = 2;
			this.mainMenu_File_Save.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.mainMenu_File_Save.Text = "&Save";
			this.mainMenu_File_Save.Click += new System.EventHandler(this.mainMenu_File_Save_Click);
			// 
			// mainMenu_File_SaveAs
			// 
			this.mainMenu_File_SaveAs.Index = 3;
			this.mainMenu_File_SaveAs.Shortcut = System.Windows.Forms.Shortcut.CtrlA;
			this.mainMenu_File_SaveAs.Text = "Save &As...";
			this.mainMenu_File_SaveAs.Click += new System.EventHandler(this.mainMenu_File_SaveAs_Click);
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 4;
			this.menuItem11.Text = "-";
			// 
			// mainMenu_File_Exit
			// 
			this.mainMenu_File_Exit.Index = 5;
			this.mainMenu_File_Exit.Shortcut = System.Windows.Forms.Shortcut.CtrlE;
			this.mainMenu_File_Exit.Text = "&Exit";
			this.mainMenu_File_Exit.Click += new System.EventHandler(this.mainMenu_File_Exit_Click);
			// 
			// mainMenu_Options
			// 
			this.mainMenu_Options.Index = 1;
			this.mainMenu_Options.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.mainMenu_Options_Preferences});
			this.mainMenu_Options.ShowShortcut = false;
			this.mainMenu_Options.Text = "&Options";
			// 
			// mainMenu_Options_Preferences
			// 
			this.mainMenu_Options_Preferences.Index = 0;
			this.mainMenu_Options_Preferences.Shortcut = System.Windows.Forms.Shortcut.CtrlP;
			this.mainMenu_Options_Preferences.Text = "&Preferences...";
			this.mainMenu_Options_Preferences.Click += new System.EventHandler(this.mainMenu_Options_Preferences_Click);
			// 
			// mainMenu_Actions
			// 
			this.mainMenu_Actions.Index = 2;
			this.mainMenu_Actions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.mainMenu_Actions_CleanLibrary});
			this.mainMenu_Actions.Text = "&Actions";
			// 
			// mainMenu_Actions_CleanLibrary
			// 
			this.mainMenu_Actions_CleanLibrary.Index = 0;
			this.mainMenu_Actions_CleanLibrary.Text = "&Clean Library...";
			this.mainMenu_Actions_CleanLibrary.Click += new System.EventHandler(this.mainMenu_Actions_CleanLibrary_Click);
			// 
			// mainMenu_Help
			// 
			this.mainMenu_Help.Index = 3;
			this.mainMenu_Help.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.mainMenu_Help_About});
			this.mainMenu_Help.ShowShortcut = false;
			this.mainMenu_Help.Text = "&Help";
			// 
			// mainMenu_Help_About
			// 
			this.mainMenu_Help_About.Index = 0;
			this.mainMenu_Help_About.Shortcut = System.Windows.Forms.Shortcut.F1;
			this.mainMenu_Help_About.Text = "About &Us...";
			this.mainMenu_Help_About.Click += new System.EventHandler(this.mainMenu_Help_About_Click);
			// 
			// panelControls
			// 
			this.panelControls.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panelControls.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.album,
																						this.seek,
																						this.operation,
																						this.volume,
																						this.balance});
			this.panelControls.Location = new System.Drawing.Point(0, 0);
			this.panelControls.Name = "panelControls";
			this.panelControls.Size = new System.Drawing.Size(792, 96);
			this.panelControls.TabIndex = 8;
			this.panelControls.Paint += new System.Windows.Forms.PaintEventHandler(this.panelControls_Paint);
			// 
			// frmMainNotifyIcon
			// 
			this.frmMainNotifyIcon.ContextMenu = this.notifyIconContextMenu;
			this.frmMainNotifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("frmMainNotifyIcon.Icon")));
			this.frmMainNotifyIcon.Visible = true;
			this.frmMainNotifyIcon.DoubleClick += new System.EventHandler(this.frmMainNotifyIcon_DoubleClick);
			// 
			// notifyIconContextMenu
			// 
			this.notifyIconContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								  this.notifyIconContextMenu_Previous,
																								  this.notifyIconContextMenu_Play,
																								  this.notifyIconContextMenu_Pause,
																								  this.notifyIconContextMenu_Stop,
																								  this.notifyIconContextMenu_Next,
																								  this.menuItem6,
																								  this.notifyIconContextMenu_Exit});
			// 
			// notifyIconContextMenu_Previous
			// 
			this.notifyIconContextMenu_Previous.Index = 0;
			this.notifyIconContextMenu_Previous.Text = "Previous";
			this.notifyIconContextMenu_Previous.Click += new System.EventHandler(this.notifyIconContextMenu_Previous_Click);
			// 
			// notifyIconContextMenu_Play
			// 
			this.notifyIconContextMenu_Play.Index = 1;
			this.notifyIconContextMenu_Play.Text = "Play";
			this.notifyIconContextMenu_Play.Click += new System.EventHandler(this.notifyIconContextMenu_Play_Click);
			// 
			// notifyIconContextMenu_Pause
			// 
			this.notifyIconContextMenu_Pause.Index = 2;
			this.notifyIconContextMenu_Pause.Text = "Pause";
			this.notifyIconContextMenu_Pause.Click += new System.EventHandler(this.notifyIconContextMenu_Pause_Click);
			// 
			// notifyIconContextMenu_Stop
			// 
			this.notifyIconContextMenu_Stop.Index = 3;
			this.notifyIconContextMenu_Stop.Text = "Stop";
			this.notifyIconContextMenu_Stop.Click += new System.EventHandler(this.notifyIconContextMenu_Stop_Click);
			// 
			// notifyIconContextMenu_Next
			// 
			this.notifyIconContextMenu_Next.Index = 4;
			this.notifyIconContextMenu_Next.Text = "Next";
			this.notifyIconContextMenu_Next.Click += new System.EventHandler(this.notifyIconContextMenu_Next_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 5;
			this.menuItem6.Text = "-";
			// 
			// notifyIconContextMenu_Exit
			// 
			this.notifyIconContextMenu_Exit.Index = 6;
			this.notifyIconContextMenu_Exit.Text = "Exit";
			this.notifyIconContextMenu_Exit.Click += new System.EventHandler(this.notifyIconContextMenu_Exit_Click);
			// 
			// album
			// 
			this.album.BackColor = System.Drawing.Color.White;
			this.album.Location = new System.Drawing.Point(8, 8);
			this.album.Name = "album";
			this.album.Size = new System.Drawing.Size(80, 80);
			this.album.TabIndex = 8;
			// 
			// seek
			// 
			this.seek.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.seek.BackColor = System.Drawing.Color.LightGray;
			this.seek.Location = new System.Drawing.Point(96, 49);
			this.seek.Name = "seek";
			this.seek.Size = new System.Drawing.Size(560, 44);
			this.seek.TabIndex = 1;
			// 
			// operation
			// 
			this.operation.BackColor = System.Drawing.Color.LightGray;
			this.operation.Location = new System.Drawing.Point(96, 8);
			this.operation.Name = "operation";
			this.operation.Size = new System.Drawing.Size(148, 41);
			this.operation.TabIndex = 2;
			// 
			// volume
			// 
			this.volume.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.volume.BackColor = System.Drawing.Color.White;
			this.volume.Location = new System.Drawing.Point(672, 8);
			this.volume.Name = "volume";
			this.volume.Size = new System.Drawing.Size(112, 27);
			this.volume.TabIndex = 4;
			// 
			// balance
			// 
			this.balance.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.balance.BackColor = System.Drawing.Color.White;
			this.balance.Location = new System.Drawing.Point(672, 60);
			this.balance.Name = "balance";
			this.balance.Size = new System.Drawing.Size(112, 27);
			this.balance.TabIndex = 3;
			// 
			// treeListView1
			// 
			this.treeListView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.treeListView1.Location = new System.Drawing.Point(0, 96);
			this.treeListView1.Name = "treeListView1";
			this.treeListView1.Size = new System.Drawing.Size(792, 20);
			this.treeListView1.TabIndex = 0;
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(792, 116);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panelControls,
																		  this.treeListView1});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu1;
			this.MinimumSize = new System.Drawing.Size(544, 150);
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Resize += new System.EventHandler(this.frmMain_Resize);
			this.Move += new System.EventHandler(this.frmMain_Move);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.panelControls.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// -- [17/07/2005]
			// Forbid the user to run more than one instance of LanvaTec,
			// using a named mutex.
			// -------------------------
			bool firstInstance;
			// The mutex is requested with initial ownership; firstInstance comes back false when a
			// mutex with this name already exists, which happens when another copy is running.
			System.Threading.Mutex mutex = new System.Threading.Mutex(true, "LanvaTec", out firstInstance);
			// A second copy shows the message and returns before any form is created, so it never
			// touches the saved files.
			if (!firstInstance)
			{
				MessageBox.Show("LanvaTec is already opened", Common.VERSION_NAME);
				return;
			}

			Application.DoEvents();
			// Run blocks until the main form closes, so frmMain_Load and frmMain_Closing bracket
			// the whole session.
			Application.Run(new frmMain());
			// Kept alive until the form closes, so the mutex and its name are not collected.
			GC.KeepAlive(mutex);
		}

	#region Events Code
		void frmMain_Load(object sender, EventArgs e)
		{
			// The form stays hidden while the steps below resize it, load images and build the
			// tree, and it is made visible again as the last step of this handler.
			this.Visible = false;

			// Must come first: LoadInterface reads OPTIONS_LOADED and LISTVIEW_COLUMNS_WIDTH, and
			// LoadMediaLibrary builds from MediaLibrary.Tree, and all of these are filled here.
			Deserialize();
			// Filters are added before LoadMediaLibrary registers the watched folders of each
			// playlist.
			LoadFileWatcherFilters();
			// Runs before LoadSkin, because LoadSkin sizes the Main_Background brush from
			// this.Width and treeListView1.Top, which depend on the window size restored here.
			LoadInterface();
			LoadSkin();

			// Hooked only at this point, so an exception thrown by the loading steps above is not
			// reported through Application_ThreadException.
			Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(this.Application_ThreadException);
			// When the seek control asks for focus on a song, the song's row is found and scrolled
			// into view in the list.
			seek.mp3ItemFocusRequested += new lanvatec.windows.forms.playercontrol.requestMP3ItemFocus(this.seek_mp3ItemFocusRequested);
			// The seek and album controls receive player notifications from the MP3PlayerWrapper
			// singleton.
			MP3PlayerWrapper.getInstance().registerPlayerListener(	seek );
			MP3PlayerWrapper.getInstance().registerPlayerListener( album );

			// -- Instantisate d.JLan's Picker
			PickerManager.getInstance();

			// Builds the tree view from the deserialized library and registers its watched
			// folders.
			LoadMediaLibrary();

			// The volume, balance and album controls sync here, after the saved state has been
			// read.
			SynchronizeViewToModel();
			// Needs the nodes created by LoadMediaLibrary; a saved path that no longer matches
			// them falls back to the root node.
			GetLastNodeUsed();

			// Attached only after the first build, so the later clear calls from New and Open
			// notify treeListView1 while the startup load does not.
			MediaLibrary.Tree.cleared += new personal.collections.tree.OnCleared(treeListView1.MediaLibrary_cleared);

			// -- [20050319]
			// I want d.JLan to start to play the first song if the option is set.
			if (Common.OPTIONS_CURRENT.PLAY_SONG_AT_STARTUP==true)
			{
				// The picker singleton was created above; next(true) is called only when the
				// play-at-startup option is on.
				PickerManager.getInstance().next(true);
			}


			// Forces one full collection after loading, before the form is shown.
			GC.Collect();
			this.Visible = true;
		}

		private void frmMain_Closing(object sender, CancelEventArgs e)
		{
			// The tray icon is hidden first, before the longer shutdown steps run.
			frmMainNotifyIcon.Visible = false;

			// -- [17/07/2005]
			// We want to save the last treeNode the user had selected.
			// -----------------
			SetLastNodeUsed();

			// -- [17/07/2005]
			// We need to call UnloadPlayer because it will run and handle
			// correctly the console process kills.
			// ----------------------------
			MP3PlayerWrapper.getInstance().UnloadPlayer();

			// -- [18/07/2005]
			// On exit we clear the message shown in the Messenger.
			// -------------------
			MSNMessenger7Win32Wrapper.sendClearMessage();

			// Save all lists & user's preferences (length of the column wherever it is)
			// -----------------------------
			treeListView1.listView.checkRestrictionsOnColumnsWidth();
			// Column widths are checked and then copied into Common before Serialize runs below;
			// LoadInterface reads the same field back at the next start.
			Common.LISTVIEW_COLUMNS_WIDTH = treeListView1.listView.getRestrictedColumnsWidth();

			// -- [22/02/2005]
			// We don't want to have the TreeNodes changing while we're serializing the structure.
			System.Threading.Monitor.Enter(MediaLibrary.Tree);
			// Holding the lock on MediaLibrary.Tree makes any other code that locks the same
			// object wait until all three files are written. The write order is library, player
			// state, options, which is the reverse of Deserialize.
			Serialize();
			System.Threading.Monitor.Exit(MediaLibrary.Tree);
		}

		void frmMain_Resize(object sender, EventArgs e)
		{
			// A minimized window is hidden and the handler returns before the size is recorded, so
			// the minimized size is never stored in SOFTWARE_WIDTH or SOFTWARE_HEIGHT.
			if (this.WindowState == FormWindowState.Minimized)
			{
				// System tray!
				this.Hide();
				return;
			}
			else
			{
				// The gradient brush is rebuilt for the new width and replaces the pooled one. The
				// panel is then invalidated with its children (true) so the whole strip repaints
				// with it.
				DrawingPool.getInstance().setObject("Main_Background", new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(new Point(0,0), new Size(this.Width, treeListView1.Top)), Color.FromArgb(220,230,230), Color.FromArgb(136,144,144), System.Drawing.Drawing2D.LinearGradientMode.Horizontal ));
				this.panelControls.Invalidate(new Rectangle(new Point(0,0), this.Size), true);

				// The size is stored for both the normal and the maximized states; the window
				// state below records which of the two it was.
				Common.OPTIONS_CURRENT.SOFTWARE_WIDTH = this.Width;
				Common.OPTIONS_CURRENT.SOFTWARE_HEIGHT = this.Height;

				if (this.WindowState == FormWindowState.Maximized)
				{
					Common.OPTIONS_CURRENT.SOFTWARE_WINDOW_STATE = Common.Options.SOFTWARE_WINDOW_STATE_MAXIMIZED;
				}
				else
				{
					Common.OPTIONS_CURRENT.SOFTWARE_WINDOW_STATE = Common.Options.SOFTWARE_WINDOW_STATE_NORMAL;
				}
			}
		}

		private void frmMain_Move(object sender, EventArgs e)
		{
			// Every move updates the position in OPTIONS_CURRENT, so the last position is what
			// gets serialized on close.
			Common.OPTIONS_CURRENT.SOFTWARE_LEFT = this.Left;
			Common.OPTIONS_CURRENT.SOFTWARE_TOP = this.Top;
		}

		#region Deserialization
		/// <summary>
		/// Populates our data structures with their contents
		/// </summary>
		private static void Deserialize()
		{
			// Reads options, then player state, then the library, each from its default path in
			// Common.
			Deserializer.deserializeOptions(Common.DEFAULT_OPTIONS);
			Deserializer.deserializePlayerState(Common.DEFAULT_PLAYER_SETTINGS);
			Deserializer.deserializeMediaLibrary(Common.DEFAULT_LIBRARY_PATH);
		}
		#endregion

		#region Serialization
		/// <summary>
		/// Writes the same three files as Deserialize, in reverse order. The Closing handler calls
		/// it while holding the lock on MediaLibrary.Tree.
		/// </summary>
		private static void Serialize()
		{
			Serializer.serializeMediaLibrary(Common.DEFAULT_LIBRARY_PATH);
			Serializer.serializePlayerState(Common.DEFAULT_PLAYER_SETTINGS);
			Serializer.serializeOptions(Common.DEFAULT_OPTIONS);
		}
		#endregion

		private void LoadFileWatcherFilters()
		{
			// Each supported extension becomes a filter on the shared watcher manager; this is
			// done once per run.
			foreach (string fileExtension in Common.SUPPORTED_FILE_TYPES_EXTENSIONS)
			{
				FileSystemWatcherManager.Instance.AddFilter(fileExtension);
			}
		}
		#region NotifyIcon
		/// <summary>
		/// Executed once when LanvaTec starts up
		/// </summary>
		private void LoadInterface()
		{
			// OPTIONS_CURRENT starts as a copy of the loaded options. The rest of this method
			// reads OPTIONS_LOADED, while the Resize and Move handlers write OPTIONS_CURRENT.
			Common.OPTIONS_CURRENT.assign(Common.OPTIONS_LOADED);

			this.Text = Common.VERSION_NAME;
			this.frmMainNotifyIcon.Text = Common.VERSION_NAME;

			// Layout is suspended while the columns and the window size change, then resumed with
			// a layout pass at the end.
			this.SuspendLayout();

			// On a first run no widths were saved, so the field is null and this step is skipped.
			if (Common.LISTVIEW_COLUMNS_WIDTH != null)
				treeListView1.listView.setRestrictedColumnsWidth(Common.LISTVIEW_COLUMNS_WIDTH);


			// -- [23/11/2004] Ordinary size if all columns have a length of 1!
			treeListView1.listView.resizeColumns();

			treeListView1.treeView.Width = Common.OPTIONS_LOADED.TREEVIEW_WIDTH;

			// A maximized window is restored as maximized; the saved size and position are not
			// applied in that case.
			if (Common.OPTIONS_LOADED.SOFTWARE_WINDOW_STATE == Common.Options.SOFTWARE_WINDOW_STATE_MAXIMIZED)
			{
				this.WindowState = FormWindowState.Maximized;
			}
			else
			{
				// -- [24/11/2004] Keep the Form on Screen if the window is bigger than the screen dimension
				// or lies outside of it.

				WindowState = FormWindowState.Normal;

				Width = Common.OPTIONS_LOADED.SOFTWARE_WIDTH;
				Height = Common.OPTIONS_LOADED.SOFTWARE_HEIGHT;
				Left = Common.OPTIONS_LOADED.SOFTWARE_LEFT;
				Top = Common.OPTIONS_LOADED.SOFTWARE_TOP;

				// The size of the primary screen's working area is used. For example, on a
				// 1280x1000 area a saved width of 1400 becomes 1280, and a Left of 100 then fails
				// 100+1280<=1280, so Left becomes 0.
				Size size = Screen.PrimaryScreen.WorkingArea.Size;

				if (Width > size.Width)
					Width = size.Width;
				if (Height > size.Height)
					Height = size.Height;

				// Right and bottom edges are pulled back first, then negative values are raised to
				// 0; a window that fits is moved only as much as it needs to be.
				if (Left + Width > size.Width)
					Left = size.Width - Width;
				if (Left < 0)
					Left = 0;

				// For example, with Height 900 and a saved Top of 200 on a 1000-high area,
				// 200+900>1000, so Top becomes 100.
				if (Top + Height > size.Height)
					Top = size.Height - Height;
				if (Top < 0)
					Top = 0;
			}

			this.ResumeLayout(true);
		}
		#endregion

		private void LoadMediaLibrary()
		{
			// The first call adds the root node. Later calls (from New and Open) first tear down
			// the existing root node.
			if (treeListView1.treeView.Nodes.Count == 0)
			{
				// -- Create a TreeNode from the data structure
				treeListView1.treeView.Nodes.Add(new PlaylistTreeNode(treeListView1, TreeListView_Common.TREEVIEW_PLAYLIST_DEFAULT, MediaLibrary.Tree.getRoot()));
			}
			else
			{
                // Before we do this we need to take out all listeners
				// we registered in the PlaylistTreeNode constructor
				((PlaylistTreeNode)this.treeListView1.treeView.Nodes[TreeListView_Common.TREEVIEW_ROOT_NODE]).unhook();
				// Both views are emptied so that no rows or nodes from the old library remain
				// before the new root node is added.
				this.treeListView1.treeView.Nodes.Clear();
				this.treeListView1.listView.Items.Clear();
				treeListView1.treeView.Nodes.Add(new PlaylistTreeNode(treeListView1, TreeListView_Common.TREEVIEW_PLAYLIST_DEFAULT, MediaLibrary.Tree.getRoot()));
			}

			// The root node is selected by default; GetLastNodeUsed may change this selection
			// afterwards during startup.
			treeListView1.treeView.SelectedNode = treeListView1.treeView.Nodes[TreeListView_Common.TREEVIEW_ROOT_NODE];

			MediaLibrary.Tree.fakeCreation(true, false);

			// Folders are registered for the root and then for each branch. Every branch is cast
			// to Playlist, so a branch of any other type would throw InvalidCastException here.
			IEnumerator enumerator = MediaLibrary.Tree.getBranches();
			Playlist playlist = (Playlist) MediaLibrary.Tree.getRoot();
			playlist.registerFileSystemWatchedFolders();

			while ( enumerator.MoveNext() )
			{
				playlist = (Playlist) enumerator.Current;
				playlist.registerFileSystemWatchedFolders();
			}

			// Runs after folder registration, as the last step of every build.
			treeListView1.CreateGeneratedPlaylists();
		}

		/// <summary>
		/// Loads skinning for the app
		/// </summary>
		private void LoadSkin()
		{
            // The first three images go into listViewImageList and the last five into
            // treeViewImageList, in the order they are tested. A missing file is skipped, so the
            // images after it move down one index; for example, if folder.png is missing,
            // queue.png becomes tree image 0.
            string s1 = System.IO.Path.Combine(Application.StartupPath, "media/template_5.png");
            string s2 = System.IO.Path.Combine(Application.StartupPath, "media/template_3.png");
            string s3 = System.IO.Path.Combine(Application.StartupPath, "media/template_7.png");
            string s4 = System.IO.Path.Combine(Application.StartupPath, "media/folder.png");
            string s5 = System.IO.Path.Combine(Application.StartupPath, "media/queue.png");
            string s6 = System.IO.Path.Combine(Application.StartupPath, "media/recently_added.png");
            string s7 = System.IO.Path.Combine(Application.StartupPath, "media/recently_played.png");
            string s8 = System.IO.Path.Combine(Application.StartupPath, "media/favorites.png");

            Image img;
            if (System.IO.File.Exists(s1))
            {
                img = Image.FromFile(s1);
                // Each image is drawn onto a new bitmap cleared to the list view's BackColor, so
                // transparent pixels take that color. The bitmap holds its own pixels, which is
                // why img can be disposed right after.
                Bitmap bmp = new Bitmap(img.Width, img.Height);
                Graphics g = Graphics.FromImage(bmp);
                g.Clear(treeListView1.listView.BackColor);
                g.DrawImage(img, new Rectangle(new Point(0,0), img.Size), new Rectangle(new Point(0,0), img.Size), GraphicsUnit.Pixel);
                treeListView1.listViewImageList.Images.Add(bmp);
                g.Dispose();
                img.Dispose();
            }
            if (System.IO.File.Exists(s2))
            {
                img = Image.FromFile(s2);
                Bitmap bmp = new Bitmap(img.Width, img.Height);
                Graphics g = Graphics.FromImage(bmp);
                g.Clear(treeListView1.listView.BackColor);
                g.DrawImage(img, new Rectangle(new Point(0,0), img.Size), new Rectangle(new Point(0,0), img.Size), GraphicsUnit.Pixel);
                treeListView1.listViewImageList.Images.Add(bmp);
                g.Dispose();
                img.Dispose();
            }
            if (System.IO.File.Exists(s3))
            {
                img = Image.FromFile(s3);
                Bitmap bmp = new Bitmap(img.Width, img.Height);
                Graphics g = Graphics.FromImage(bmp);
                g.Clear(treeListView1.listView.BackColor);
                g.DrawImage(img, new Rectangle(new Point(0,0), img.Size), new Rectangle(new Point(0,0), img.Size), GraphicsUnit.Pixel);
                treeListView1.listViewImageList.Images.Add(bmp);
                g.Dispose();
                img.Dispose();
            }

            // The tree view images are also cleared with the list view's BackColor, not the tree
            // view's own color.
            if (System.IO.File.Exists(s4))
            {
                img = Image.FromFile(s4);
                Bitmap bmp = new Bitmap(img.Width, img.Height);
                Graphics g = Graphics.FromImage(bmp);
                g.Clear(treeListView1.listView.BackColor);
                g.DrawImage(img, new Rectangle(new Point(0,0), img.Size), new Rectangle(new Point(0,0), img.Size), GraphicsUnit.Pixel);
                treeListView1.treeViewImageList.Images.Add(bmp);
                g.Dispose();
                img.Dispose();
            }
            if (System.IO.File.Exists(s5))
            {
                img = Image.FromFile(s5);
                Bitmap bmp = new Bitmap(img.Width, img.Height);
                Graphics g = Graphics.FromImage(bmp);
                g.Clear(treeListView1.listView.BackColor);
                g.DrawImage(img, new Rectangle(new Point(0,0), img.Size), new Rectangle(new Point(0,0), img.Size), GraphicsUnit.Pixel);
                treeListView1.treeViewImageList.Images.Add(bmp);
                g.Dispose();
                img.Dispose();
            }
            if (System.IO.File.Exists(s6))
            {
                img = Image.FromFile(s6);
                Bitmap bmp = new Bitmap(img.Width, img.Height);
                Graphics g = Graphics.FromImage(bmp);
                g.Clear(treeListView1.listView.BackColor);
                g.DrawImage(img, new Rectangle(new Point(0,0), img.Size), new Rectangle(new Point(0,0), img.Size), GraphicsUnit.Pixel);
                treeListView1.treeViewImageList.Images.Add(bmp);
                g.Dispose();
                img.Dispose();
            }
            if (System.IO.File.Exists(s7))
            {
                img = Image.FromFile(s7);
                Bitmap bmp = new Bitmap(img.Width, img.Height);
                Graphics g = Graphics.FromImage(bmp);
                g.Clear(treeListView1.listView.BackColor);
                g.DrawImage(img, new Rectangle(new Point(0,0), img.Size), new Rectangle(new Point(0,0), img.Size), GraphicsUnit.Pixel);
                treeListView1.treeViewImageList.Images.Add(bmp);
                g.Dispose();
                img.Dispose();
            }
            if (System.IO.File.Exists(s8))
            {
                img = Image.FromFile(s8);
                Bitmap bmp = new Bitmap(img.Width, img.Height);
                Graphics g = Graphics.FromImage(bmp);
                g.Clear(treeListView1.listView.BackColor);
                g.DrawImage(img, new Rectangle(new Point(0,0), img.Size), new Rectangle(new Point(0,0), img.Size), GraphicsUnit.Pixel);
                treeListView1.treeViewImageList.Images.Add(bmp);
                g.Dispose();
                img.Dispose();
            }

            //Bar_Background
            if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "media/template_14.png")))
            {
                // Each pooled image is stored under the name shown; a missing file leaves that
                // name unset in DrawingPool.
                DrawingPool.getInstance().setObject("Bar_Background", Image.FromFile(System.IO.Path.Combine(Application.StartupPath,"media/template_14.png")));
            }
            if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "media/template_12.png")))
            {
                DrawingPool.getInstance().setObject("Bar_Background_Left", Image.FromFile(System.IO.Path.Combine(Application.StartupPath,"media/template_12.png")));
            }
            if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "media/template_17.png")))
            {
                DrawingPool.getInstance().setObject("Bar_Background_Right", Image.FromFile(System.IO.Path.Combine(Application.StartupPath,"media/template_17.png")));
            }
            if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "media/template_23.png")))
            {
                DrawingPool.getInstance().setObject("Pointer", Image.FromFile(System.IO.Path.Combine(Application.StartupPath,"media/template_23.png")));
            }
            if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "media/template_26.png")))
            {
                DrawingPool.getInstance().setObject("Pointer_Pressed", Image.FromFile(System.IO.Path.Combine(Application.StartupPath,"media/template_26.png")));
            }
            if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "media/template_28.png")))
            {
                DrawingPool.getInstance().setObject("Pointer_Over", Image.FromFile(System.IO.Path.Combine(Application.StartupPath,"media/template_28.png")));
            }
            if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "media/template_31.png")))
            {
                DrawingPool.getInstance().setObject("Operation_Previous", Image.FromFile(System.IO.Path.Combine(Application.StartupPath,"media/template_31.png")));
            }
            if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "media/template_32.png")))
            {
                DrawingPool.getInstance().setObject("Operation_Stop", Image.FromFile(System.IO.Path.Combine(Application.StartupPath,"media/template_32.png")));
            }
            if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "media/template_33.png")))
            {
                DrawingPool.getInstance().setObject("Operation_Play", Image.FromFile(System.IO.Path.Combine(Application.StartupPath,"media/template_33.png")));
            }
            if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "media/template_34.png")))
            {
                DrawingPool.getInstance().setObject("Operation_Pause", Image.FromFile(System.IO.Path.Combine(Application.StartupPath,"media/template_34.png")));
            }
            if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "media/template_35.png")))
            {
                DrawingPool.getInstance().setObject("Operation_Next", Image.FromFile(System.IO.Path.Combine(Application.StartupPath,"media/template_35.png")));
            }
            if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "media/template_37.png")))
            {
                DrawingPool.getInstance().setObject("Operation_Previous_Pressed", Image.FromFile(System.IO.Path.Combine(Application.StartupPath,"media/template_37.png")));
            }
            if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "media/template_38.png")))
            {
                DrawingPool.getInstance().setObject("Operation_Stop_Pressed", Image.FromFile(System.IO.Path.Combine(Application.StartupPath,"media/template_38.png")));
            }
            if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "media/template_39.png")))
            {
                DrawingPool.getInstance().setObject("Operation_Play_Pressed", Image.FromFile(System.IO.Path.Combine(Application.StartupPath,"media/template_39.png")));
            }
            if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "media/template_40.png")))
            {
                DrawingPool.getInstance().setObject("Operation_Pause_Pressed", Image.FromFile(System.IO.Path.Combine(Application.StartupPath,"media/template_40.png")));
            }
            if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "media/template_41.png")))
            {
                DrawingPool.getInstance().setObject("Operation_Next_Pressed", Image.FromFile(System.IO.Path.Combine(Application.StartupPath,"media/template_41.png")));
            }
            if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "media/template_42.png")))
            {
                DrawingPool.getInstance().setObject("Operation_Previous_Over", Image.FromFile(System.IO.Path.Combine(Application.StartupPath,"media/template_42.png")));
            }
            if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "media/template_43.png")))
            {
                DrawingPool.getInstance().setObject("Operation_Stop_Over", Image.FromFile(System.IO.Path.Combine(Application.StartupPath,"media/template_43.png")));
            }
            if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "media/template_44.png")))
            {
                DrawingPool.getInstance().setObject("Operation_Play_Over", Image.FromFile(System.IO.Path.Combine(Application.StartupPath,"media/template_44.png")));
            }
            if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "media/template_45.png")))
            {
                DrawingPool.getInstance().setObject("Operation_Pause_Over", Image.FromFile(System.IO.Path.Combine(Application.StartupPath,"media/template_45.png")));
            }
            if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "media/template_46.png")))
            {
                DrawingPool.getInstance().setObject("Operation_Next_Over", Image.FromFile(System.IO.Path.Combine(Application.StartupPath,"media/template_46.png")));
            }
            if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "media/template_48.png")))
            {
                DrawingPool.getInstance().setObject("Volume", Image.FromFile(System.IO.Path.Combine(Application.StartupPath,"media/template_48.png")));
            }
            if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "media/template_50.png")))
            {
                DrawingPool.getInstance().setObject("Balance", Image.FromFile(System.IO.Path.Combine(Application.StartupPath,"media/template_50.png")));
            }

            if (System.IO.File.Exists(System.IO.Path.Combine(Application.StartupPath, "media/template_52.png")))
            {
                DrawingPool.getInstance().setObject("No_Album_Cover", Image.FromFile(System.IO.Path.Combine(Application.StartupPath,"media/template_52.png")));
            }





            // -- [25/02/2005]
            //	512 Bar_Background
            img = (Image) DrawingPool.getInstance().getObject("Bar_Background");
            // Tiles Bar_Background across a 512-pixel-wide bitmap. For example, a 100-pixel tile
            // is drawn at x = 0, 100, ... 500 (six copies), and the last copy is clipped at 512.
            // With no Bar_Background image, nothing is stored under Bar_Background_512.
            if (img!=null)
            {
                Bitmap bar_512 = new Bitmap(512, img.Height);
                Graphics outside_g = Graphics.FromImage(bar_512);
                int i=0;
                while (i<bar_512.Width)
                {
                    outside_g.DrawImage(img, new Rectangle(new Point(i,0), img.Size), new Rectangle(new Point(0,0), img.Size), GraphicsUnit.Pixel);
                    i += img.Width;
                }
                outside_g.Dispose();
                DrawingPool.getInstance().setObject("Bar_Background_512", bar_512);
            }

            // -- [28/10/2004] [16/07/2005]
            //Moved here for more rapidity.
            DrawingPool.getInstance().setObject("Main_Background", new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(new Point(0,0), new Size(this.Width, treeListView1.Top)), Color.FromArgb(220,230,230), Color.FromArgb(136,144,144), System.Drawing.Drawing2D.LinearGradientMode.Horizontal ));
		}

		/// <summary>
		/// Populates listView based on the TreeNode selected
		/// </summary>
		private void GetLastNodeUsed()
		{
			// Any exception during the walk, such as an index that no longer exists after the
			// library changed, selects the root node instead.
			try
			{
				// -- Map the TreeNode back to what was saved in our structures
				if (Common.LAST_USED_NODE != null)
				{
					int[] lastUsedNode = Common.LAST_USED_NODE;

					TreeNode currentNode = null;
					// The saved path holds one index per level, starting from the top-level nodes.
					// For example, [0, 2, 1] selects Nodes[0], then its child 2, then that node's
					// child 1.
					for (int i=0; i<lastUsedNode.Length; ++i)
					{
						if (currentNode == null)
							currentNode = treeListView1.treeView.Nodes[lastUsedNode[i]];
						else
							currentNode = currentNode.Nodes[lastUsedNode[i]];
					}

					// -- Sets the TreeNode that will be shown in the listView
					treeListView1.treeView.SelectedNode = currentNode;
				}
			}
			catch (Exception)
			{
				this.treeListView1.treeView.SelectedNode = this.treeListView1.treeView.Nodes[TreeListView_Common.TREEVIEW_ROOT_NODE];
			}
		}

		/// <summary>
		/// Established what the last node we were at was
		/// </summary>
		private void SetLastNodeUsed()
		{
			// Builds the index path that GetLastNodeUsed walks, from the root down to the selected
			// node.
			TreeNode currentNode = treeListView1.treeView.SelectedNode;

			if (currentNode != null)
			{
				ArrayList nodeList = new ArrayList();

				// nodeList is filled from the selected node up to the root, so it runs leaf first
				// and root last.
				while (currentNode != null)
				{
					nodeList.Add(currentNode);
					currentNode = currentNode.Parent;
				}

				// The path has one entry per level, including the root.
				int[] lastUsedNode = new int[nodeList.Count];

				// -- The first node (the "Library" node) is always numbered 0
				lastUsedNode[0] = TreeListView_Common.TREEVIEW_ROOT_NODE;

				// -- Map the node path
				for (int i=1; i<nodeList.Count; i++)
				{
					// Reads nodeList from the end, asking each parent for the index of its child.
					// For example, for root to child 2 to grandchild 1, nodeList is [grandchild,
					// child, root]; i=1 gives root.IndexOf(child)=2 and i=2 gives
					// child.IndexOf(grandchild)=1, so the path is [root index, 2, 1].
					lastUsedNode[i] = ((TreeNode) nodeList[nodeList.Count - i]).Nodes.IndexOf((TreeNode) nodeList[nodeList.Count - i - 1]);
				}

				// -- Saves the path to what will be serialized later
				Common.LAST_USED_NODE = lastUsedNode;
			}
			else
			{
				// With no selection, null is stored, and GetLastNodeUsed then skips the walk.
				Common.LAST_USED_NODE = null;
			}
		}

		private void SynchronizeViewToModel()
		{
			// Called from Load after deserialization, so the controls' syncExToData runs against
			// the loaded data.
			this.volume.syncExToData();
			this.balance.syncExToData();
			this.album.syncExToData();
		}
	#endregion


		#region Events Definition

		public void Application_ThreadException(object o, System.Threading.ThreadExceptionEventArgs e)
		{
			// Shows the full exception text for unhandled exceptions on the UI thread. The
			// application keeps running afterwards.
			MessageBox.Show("Exception " + e.Exception.ToString());
		}

		//PlayerListener:
		private void seek_mp3ItemFocusRequested(lanvatec.collections.tree.MP3Item mp3)
		{
			// A null item, or a null or empty ID, ends the request without changing the list.
			if ( mp3 == null ) return;
			string id = mp3.getID();
			if ( id == null ) return;
			if ( id.Equals("") ) return;

			// The song is looked up by its ID in the library tree; an ID that is not in the tree
			// ends the request.
			personal.collections.tree.Leaf leaf = lanvatec.collections.tree.MediaLibrary.Tree.getLeaf(id);

			if ( leaf == null ) return;

			// The list item for that leaf comes from the factory. Focusing it and calling
			// EnsureVisible scrolls the list to show it.
			lanvatec.windows.forms.treelistview.ListViewItem listViewItem = ListViewItemFactory.getInstance().getItem(leaf, false);
			listViewItem.Focused = true;
			listViewItem.EnsureVisible();
		}

		private void panelControls_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Until a Main_Background brush has been pooled, the brush is null and the panel is
			// left unpainted.
			System.Drawing.Drawing2D.LinearGradientBrush brush = (System.Drawing.Drawing2D.LinearGradientBrush) DrawingPool.getInstance().getObject("Main_Background");
			if (brush != null)
			{
				e.Graphics.FillRectangle(brush, new Rectangle(new Point(0,0), this.panelControls.Size));
			}
		}

		//-- menu Events
		/// <summary>
		/// Resets our data structures to there original state
		/// </summary>
		private void mainMenu_File_New_Click(object sender, EventArgs e)
		{
			// Two confirmations: the first decides whether to reset, the second whether to save
			// first.
			if (MessageBox.Show(this, "Are you sure you want to create a new Library?", "LanvaTec", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
			{
				// -- [25/10/2004] Ask the user to save the current Library first
				if (MessageBox.Show(this, "Do you want to save the current Library?", "LanvaTec", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
				{
					// Reuses the Save As handler. Cancelling its dialog does not stop the reset
					// that follows.
					mainMenu_File_SaveAs_Click(sender, e);
				}

				//-- Unregister all watchers
				FileSystemWatcherManager.Instance.UnRegisterAll();

				// Clearing raises the tree's cleared event, which was hooked in Load.
				// LoadMediaLibrary then unhooks the old root node and rebuilds the view from the
				// empty tree.
				MediaLibrary.Tree.clear();
				this.LoadMediaLibrary();
			}
		}

		/// <summary>
		/// Calls the appropriate methods to handle opening a file
		/// </summary>
		private void mainMenu_File_Open_Click(object sender, EventArgs e)
		{
			String path = null;

			// The dialog is reused, but its initial directory, filter and title are set again
			// before each opening.
			if (fd == null)
				fd = new OpenFileDialog();

			fd.InitialDirectory = ".\\";
			fd.Filter = "LanvaTec Library (*.mlb)|*.mlb";
			fd.Title = "Open Library from file";

			if (fd.ShowDialog(this) == DialogResult.OK)
				path = fd.FileName;
			else
				return;

			// The file must exist and its extension must equal ".mlb" exactly; the comparison is
			// case-sensitive, so a name ending in .MLB is refused.
			if (!System.IO.File.Exists(path) || System.IO.Path.GetExtension(path) != ".mlb")
			{
				MessageBox.Show(this, "The file you chose (" + path + ") is invalid.", "LanvaTec");
				return;
			}



			// Set before loading, so a later File > Save writes back to the file opened here.
			Common.LAST_LIBRARY_PATH = path;

			// -- Called before creating a new library
			FileSystemWatcherManager.Instance.UnRegisterAll();
			// The tree is cleared before reading so the chosen file is read into an empty tree.
			// The picker is unhooked for the read and hooked again before the view is rebuilt.
			MediaLibrary.Tree.clear();
			PickerManager.getInstance().picker.unhook();
			Deserializer.deserializeMediaLibrary(path);
			PickerManager.getInstance().picker.hook();
			this.LoadMediaLibrary();
		}

		private void mainMenu_File_Save_Click(object sender, EventArgs e)
		{
			// Writes the current library to the last opened or saved path while holding the tree
			// lock.
			System.Threading.Monitor.Enter(MediaLibrary.Tree);
			String path = Common.LAST_LIBRARY_PATH;

			Serializer.serializeMediaLibrary(path);
			System.Threading.Monitor.Exit(MediaLibrary.Tree);
		}

		/// <summary>
		/// Calls the appropriate methods to handle saving a file
		/// </summary>
		private void mainMenu_File_SaveAs_Click(object sender, EventArgs e)
		{
			// The lock is taken before the dialog opens and is held while the user picks a file.
			System.Threading.Monitor.Enter(MediaLibrary.Tree);

			String path = null;

			if (this.sfd == null)
				this.sfd = new SaveFileDialog();
			sfd.Filter = Common.SUPPORTED_FILE_TYPES_EXTENSION_WITH_DESCRIPTION;
			sfd.InitialDirectory = ".\\";
			sfd.Filter = "LanvaTec Library (*.mlb)|*.mlb";
			sfd.Title = "Save Library to file";

			if(sfd.ShowDialog(this) == DialogResult.OK)
				path = sfd.FileName;
			// Cancelling leaves path null, so the lock is released before returning.
			if (path == null)
			{
				System.Threading.Monitor.Exit(MediaLibrary.Tree);
				return;
			}

			String fileExtension = System.IO.Path.GetExtension(path);

			// Only an exact ".mlb" extension is written; a successful write also becomes the path
			// used by Save.
			if (fileExtension == ".mlb")
			{
				Serializer.serializeMediaLibrary(path);
				Common.LAST_LIBRARY_PATH = path;
			}
			else
			{
				MessageBox.Show(this, "The file extension you chose (" + fileExtension + ") is invalid.", "LanvaTec");
				// For any other extension the dialog opens again through recursion. Monitor is
				// reentrant on the same thread, so each nested call enters and exits once more,
				// and this level's Exit below releases its own Enter.
				mainMenu_File_SaveAs_Click(sender, e);
			}

			System.Threading.Monitor.Exit(MediaLibrary.Tree);
		}

		/// <summary>
		/// Closes LanvaTec
		/// </summary>
		private void mainMenu_File_Exit_Click(object sender, EventArgs e)
		{
			// Close raises Closing, which saves the library, player state and options.
			if (MessageBox.Show(this, "Do you really want to close LanvaTec?", "LanvaTec", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				this.Close();
		}

		/// <summary>
		/// Shows the optionsform form
		/// </summary>
		private void mainMenu_Options_Preferences_Click(object sender, EventArgs e)
		{
			// The flag is captured before the modal dialog so it can be compared with
			// OPTIONS_CURRENT after the dialog closes.
			bool oldVal = Common.OPTIONS_CURRENT.SHOW_NUMBER_OF_SONGS_IN_PLAYLIST;

			if (_frmOptions == null)
			{
				_frmOptions = new frmOptions();
			}
			_frmOptions.ShowDialog(this);

			//-- [13/08/2005]
			// We should only update the tree view if the options changed
			//---------------
			if ( oldVal != Common.OPTIONS_CURRENT.SHOW_NUMBER_OF_SONGS_IN_PLAYLIST)
			{
				// Tree node names are rebuilt only when the song-count flag changed.
				treeListView1.updateTreeViewNames();
			}
		}

        /// <summary>
        /// Opens the About Us page in the web browser
        /// </summary>
        private void mainMenu_Help_About_Click(object sender, EventArgs e)
        {
            try
            {
                // Starts an external browser process with a fixed page address; any failure to
                // start it is caught and reported in a message box.
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.EnableRaisingEvents = false;
                p.StartInfo.FileName = "iexplore";
                p.StartInfo.Arguments = "http://www.vendor.example/custom/vendor/contents/aboutus.aspx";
                p.Start();
            }
            catch (Exception)
            {
                MessageBox.Show(this, "An error occured while attempting to connect to our website.", Common.VERSION_NAME);
            }
		}

        private void frmMainNotifyIcon_DoubleClick(object sender, EventArgs e)
        {
            // Show undoes the Hide done on minimize. The state is then set to Normal, even if the
            // window was maximized before it was minimized.
            this.Show();
            this.WindowState = FormWindowState.Normal;
        }

        private void notifyIconContextMenu_Exit_Click(object sender, EventArgs e)
        {
            // Same confirmation as File > Exit; closing runs the same save in frmMain_Closing.
            if (MessageBox.Show(this, "Do you really want to close LanvaTec?", "LanvaTec", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                this.Close();
        }

        private void notifyIconContextMenu_Previous_Click(object sender, EventArgs e)
        {
            // Each tray command forwards to the matching method on the operation control.
            this.operation.previous();
        }

        private void notifyIconContextMenu_Stop_Click(object sender, EventArgs e)
        {
            this.operation.stop();
        }

        private void notifyIconContextMenu_Play_Click(object sender, EventArgs e)
        {
            this.operation.play();
        }

        private void notifyIconContextMenu_Pause_Click(object sender, EventArgs e)
        {
            this.operation.pause();
        }

        private void notifyIconContextMenu_Next_Click(object sender, EventArgs e)
        {
            this.operation.next();
        }

        private void mainMenu_Actions_CleanLibrary_Click(object sender, System.EventArgs e)
        {
            // Created on first use and reused; layout is suspended while the modal dialog is open
            // and resumed after it closes.
            if (this._frmCleanLibrary == null)
            {
                this._frmCleanLibrary = new frmCleanLibrary();
            }

            this.SuspendLayout();
            this._frmCleanLibrary.ShowDialog(this);
            this.ResumeLayout();
        }

		#endregion
	}

	#endregion
}
