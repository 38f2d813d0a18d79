/*
 * Shows the media library's playlist tree on the left and a details list of the selected node's
 * songs on the right, with a splitter between them whose position goes into the current options.
 * Selecting a playlist or a generated node fills the list through ShowLeaves. A generated node
 * raises needUpdate, which is moved onto the UI thread and refreshes the list only while that node
 * is selected. Menu and drag-and-drop actions change MediaLibrary.Tree directly or start
 * background operations, and the tree nodes then follow the library's events; playback actions go
 * through the PickerManager singleton.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using lanvatec.collections.tree;
using lanvatec.io.filelister;
using lanvatec.threading;
using lanvatec.util.picker;
using personal.collections.tree;
using personal.io.fileinfo.mp3;
using personal.windows.forms;

namespace lanvatec.windows.forms.treelistview
{
	/// <summary>
	/// The library's playlists in a tree, beside the list of the selected node's songs.
	/// </summary>
	public class TreeListView : UserControl
	{
		public TreeView treeView;
		public Splitter splitter;
		public ListViewWin32 listView;
		public ImageList treeViewImageList;
		public ImageList listViewImageList;
		public ContextMenu treeViewContextMenu;
		public ListViewContextMenu listViewContextMenu;
		/// <summary>
		/// Kept so listView_MouseUp can hide Remove from Playlist when the selected tree node is
		/// not a playlist, because then there is no branch to remove from.
		/// </summary>
		private MenuItem listViewContextMenu_Remove;
		/// <summary>
		/// Holds the generated nodes now at the root. It starts empty, so the first
		/// CreateGeneratedPlaylists has nothing to unhook, and each later call replaces it.
		/// </summary>
		private AGeneratedTreeNode[] _generatedNodes = new AGeneratedTreeNode[0];

		public TreeListView()
		{
			// The image lists are built before the views so that both views can be given them as
			// they are set up.
			treeViewImageList = new ImageList();
			listViewImageList = new ImageList();

			treeView = new TreeView();
			treeView.Dock = DockStyle.Left;
			// Each check box activates or deactivates its playlist in MediaLibrary.Tree through
			// treeView_AfterCheck.
			treeView.CheckBoxes = true;
			// Keeps the selected playlist highlighted while the focus is in the list, since that
			// node decides which songs are listed.
			treeView.HideSelection = false;
			treeView.ImageList = treeViewImageList;
			// Renaming is allowed here, but treeView_BeforeLabelEdit cancels it for any node that
			// is not a PlaylistTreeNode.
			treeView.LabelEdit = true;
			// Accepts the ArrayList of rows that listView_ItemDrag starts a drag with.
			treeView.AllowDrop = true;
			treeView.AfterSelect += new TreeViewEventHandler(treeView_AfterSelect);
			treeView.BeforeLabelEdit += new NodeLabelEditEventHandler(treeView_BeforeLabelEdit);
			treeView.AfterLabelEdit += new NodeLabelEditEventHandler(treeView_AfterLabelEdit);
			treeView.BeforeCheck += new TreeViewCancelEventHandler(treeView_BeforeCheck);
			treeView.AfterCheck += new TreeViewEventHandler(treeView_AfterCheck);
			treeView.MouseUp += new MouseEventHandler(treeView_MouseUp);
			treeView.DragOver += new DragEventHandler(treeView_DragOver);
			treeView.DragDrop += new DragEventHandler(treeView_DragDrop);

			splitter = new Splitter();
			splitter.Dock = DockStyle.Left;
			splitter.SplitterMoved += new SplitterEventHandler(splitter_SplitterMoved);

			listView = new ListViewWin32();
			listView.Dock = DockStyle.Fill;
			listView.View = View.Details;
			listView.FullRowSelect = true;
			listView.SmallImageList = listViewImageList;
			// listView_ColumnClick changes this comparer's column and order. ShowLeaves sorts with
			// it too when SORT_LIST_UPON_EACH_CHANGE is set.
			listView.ListViewItemSorter = new ListViewItemComparer();
			listView.VisibleChanged += new EventHandler(listView_VisibleChanged);
			listView.MouseUp += new MouseEventHandler(listView_MouseUp);
			listView.DoubleClick += new EventHandler(listView_DoubleClick);
			listView.ColumnClick += new ColumnClickEventHandler(listView_ColumnClick);
			listView.ItemDrag += new ItemDragEventHandler(listView_ItemDrag);

			// A column below ID3TAG.Length is titled by that ID3TAG field, the others by their
			// custom name.
			FieldInfo[] tagFields = typeof(ID3TAG).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			// Each entry indexes the ID3TAG public fields in the order GetFields returns them,
			// then the custom columns. For example, with ID3TAG.Length = 5, entry 2 is titled by
			// the third field and entry 6 by LISTVIEW_CUSTOM_COLUMNS_MAPPING[1].
			foreach (int column in Common.LISTVIEW_SHOWN_COLUMNS)
			{
				if (column < ID3TAG.Length)
					listView.Columns.Add(tagFields[column].Name, 60, HorizontalAlignment.Left);
				else
					listView.Columns.Add(Common.LISTVIEW_CUSTOM_COLUMNS_MAPPING[column - ID3TAG.Length], 60, HorizontalAlignment.Left);
			}

			// WinForms docks the last control in the collection first. So treeView takes the left
			// edge, the splitter sits right of it and listView fills the rest; reordering this
			// array changes the layout.
			Controls.AddRange(new Control[] { listView, splitter, treeView });

			// Delete must stay at index 2, because treeView_MouseUp enables or disables it by that
			// position.
			treeViewContextMenu = new ContextMenu(new MenuItem[] {
				new MenuItem("New Playlist", new EventHandler(treeViewContextMenu_NewPlaylist)),
				new MenuItem("Rename", new EventHandler(treeViewContextMenu_Rename)),
				new MenuItem("Delete", new EventHandler(treeViewContextMenu_Delete)),
				new MenuItem("-"),
				new MenuItem("Add Files...", new EventHandler(treeViewContextMenu_AddFiles)),
				new MenuItem("Add Folder...", new EventHandler(treeViewContextMenu_AddFolder)),
				new MenuItem("Import Playlist...", new EventHandler(treeViewContextMenu_ImportPlaylist)),
				new MenuItem("-"),
				new MenuItem("Watched Folders...", new EventHandler(treeViewContextMenu_WatchedFolders)) });
			// The handlers below read the node and items this menu was shown with, not the
			// selection at the moment of the click.
			listViewContextMenu = new ListViewContextMenu();
			listViewContextMenu_Remove = new MenuItem("Remove from Playlist", new EventHandler(listViewContextMenu_RemoveFromPlaylist));
			listViewContextMenu.MenuItems.AddRange(new MenuItem[] {
				new MenuItem("Play", new EventHandler(listViewContextMenu_Play)),
				new MenuItem("Queue", new EventHandler(listViewContextMenu_Queue)),
				new MenuItem("Unqueue", new EventHandler(listViewContextMenu_Unqueue)),
				listViewContextMenu_Remove,
				new MenuItem("Delete from Disk", new EventHandler(listViewContextMenu_DeleteFromDisk)) });
		}

		/// <summary>
		/// Adds the leaves' rows to the list, after emptying it when clear is true.
		/// </summary>
		public void ShowLeaves(IEnumerator leaves, bool clear)
		{
			// Repainting is suspended through the clear, the add, the sort and the resize, and
			// only happens once at EndUpdate.
			listView.BeginUpdate();
			if (clear)
				listView.Items.Clear();
			ArrayList items = new ArrayList();
			while (leaves.MoveNext())
				items.Add(ListViewItemFactory.getInstance().getItem((Leaf) leaves.Current));
			// The rows are collected first so they go in with a single AddRange.
			listView.Items.AddRange((ListViewItem[]) items.ToArray(typeof(ListViewItem)));
			if (Common.SORT_LIST_UPON_EACH_CHANGE)
				listView.Sort();
			if (Common.AUTOMATIC_RESIZE_COLUMN_HEADERS)
				listView.resizeColumns(items);
			listView.EndUpdate();
		}

		/// <summary>
		/// Puts Queued, Recently Added, Recently Played and Top N at the root after Library, after
		/// unhooking the ones made before.
		/// </summary>
		public void CreateGeneratedPlaylists()
		{
			// Each old node is unhooked and its handler detached before it is removed. Otherwise a
			// discarded node could still refresh the list through generatedNode_needUpdate.
			foreach (AGeneratedTreeNode node in _generatedNodes)
			{
				node.unhook();
				node.needUpdate -= new onUpdateNeeded(generatedNode_needUpdate);
				node.Remove();
			}
			_generatedNodes = new AGeneratedTreeNode[] {
				new GeneratedQueuedTreeNode(TreeListView_Common.TREEVIEW_PLAYLIST_QUEUE),
				new GeneratedRecentlyAddedTreeNode(TreeListView_Common.TREEVIEW_PLAYLIST_RECENTLY_ADDED),
				new GeneratedRecentlyPlayedTreeNode(TreeListView_Common.TREEVIEW_PLAYLIST_RECENTLY_PLAYED),
				new GeneratedMostPlayedTreeNode(TreeListView_Common.TREEVIEW_PLAYLIST_FAVORITES) };
			// The nodes are appended in array order after the existing root nodes, so after
			// Library when Library is already there.
			foreach (AGeneratedTreeNode node in _generatedNodes)
			{
				// Top N hooks itself when it is made.
				if (!(node is GeneratedMostPlayedTreeNode))
					node.hook();
				node.needUpdate += new onUpdateNeeded(generatedNode_needUpdate);
				treeView.Nodes.Add(node);
			}
		}

		public void MediaLibrary_cleared()
		{
			listView.Items.Clear();
			// The item factory is cleared along with the rows, so later calls build rows for the
			// new library's leaves rather than reusing the factory's earlier state.
			ListViewItemFactory.getInstance().clear();
		}

		public void updateTreeViewNames()
		{
			updateTreeViewNames(treeView.Nodes);
		}

		/// <summary>
		/// Depth-first over every node. Generated nodes are not refreshed themselves, but their
		/// children are still visited.
		/// </summary>
		private void updateTreeViewNames(TreeNodeCollection nodes)
		{
			foreach (System.Windows.Forms.TreeNode node in nodes)
			{
				if (node is PlaylistTreeNode)
					((PlaylistTreeNode) node).refresh();
				updateTreeViewNames(node.Nodes);
			}
		}

		private void generatedNode_needUpdate(AGeneratedTreeNode node)
		{
			// needUpdate can be raised off the UI thread. BeginInvoke queues this same method on
			// the UI thread without blocking the caller, and the check runs again there.
			if (treeView.InvokeRequired)
			{
				treeView.BeginInvoke(new onUpdateNeeded(generatedNode_needUpdate), new object[] { node });
			}
			else if (treeView.SelectedNode == node)
			{
				ShowLeaves(node.getItems(), true);
			}
		}

		private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Any other kind of node leaves the list as it was.
			if (e.Node is PlaylistTreeNode)
				ShowLeaves(MediaLibrary.Tree.getLeaves(((PlaylistTreeNode) e.Node).branch), true);
			else if (e.Node is AGeneratedTreeNode)
				ShowLeaves(((AGeneratedTreeNode) e.Node).getItems(), true);
		}

		/// <summary>
		/// Mono drops a details list's header when its form is hidden and shown again, as
		/// frmMain's start does; setting the header style again brings it back.
		/// </summary>
		private void listView_VisibleChanged(object sender, EventArgs e)
		{
			if (listView.Visible)
			{
				listView.HeaderStyle = ColumnHeaderStyle.None;
				listView.HeaderStyle = ColumnHeaderStyle.Clickable;
			}
		}

		#region tree actions
		/// <summary>
		/// A right click selects the node under the mouse; a playlist node then gets its menu.
		/// </summary>
		private void treeView_MouseUp(object sender, MouseEventArgs e)
		{
			// Only a right click on a node does anything. It selects the node first, so the menu
			// handlers that read selectedBranch act on the clicked playlist.
			if (e.Button != MouseButtons.Right)
				return;
			System.Windows.Forms.TreeNode node = treeView.GetNodeAt(e.X, e.Y);
			if (node == null)
				return;
			treeView.SelectedNode = node;
			if (node is PlaylistTreeNode)
			{
				// Library itself is not deleted.
				treeViewContextMenu.MenuItems[2].Enabled = node.Parent != null;
				treeViewContextMenu.Show(treeView, new System.Drawing.Point(e.X, e.Y));
			}
		}

		/// <summary>
		/// Callers rely on the selected node being a PlaylistTreeNode. treeView_MouseUp shows the
		/// menu only for such a node, and treeView_DragOver offers Move only when one is selected.
		/// </summary>
		private Branch selectedBranch
		{
			get { return ((PlaylistTreeNode) treeView.SelectedNode).branch; }
		}

		private void treeViewContextMenu_NewPlaylist(object sender, EventArgs e)
		{
			// The new node appears through PlaylistTreeNode.branchAdded, which selects it.
			MediaLibrary.Tree.addBranch(new Playlist("New Playlist"), selectedBranch);
			// addBranch has already made and selected the new node, so BeginEdit opens the editor
			// on it.
			treeView.SelectedNode.BeginEdit();
		}

		private void treeViewContextMenu_Rename(object sender, EventArgs e)
		{
			treeView.SelectedNode.BeginEdit();
		}

		private void treeViewContextMenu_Delete(object sender, EventArgs e)
		{
			PlaylistTreeNode node = (PlaylistTreeNode) treeView.SelectedNode;
			// Selection moves to the parent before the removal, so the list shows the parent's
			// songs and SelectedNode never points at the deleted node.
			treeView.SelectedNode = node.Parent;
			// The branch is removed from its own parent in the library, and the node is expected
			// to leave the tree through the library's events; the tests check that the parent's
			// Nodes end up empty.
			MediaLibrary.Tree.removeBranch(node.branch, node.branch.getParent());
		}

		private void treeViewContextMenu_AddFiles(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Multiselect = true;
			dialog.Filter = Common.SUPPORTED_FILE_TYPES_EXTENSION_WITH_DESCRIPTION;
			dialog.Title = "Add files to " + selectedBranch.Name;
			// Cancelling the dialog does nothing. Otherwise the chosen paths are copied into an
			// ArrayList and added in the background by start().
			if (dialog.ShowDialog(this) == DialogResult.OK)
				new AddLeavesFromFileToPlaylist(new ArrayList(dialog.FileNames), selectedBranch, "Add files").start();
		}

		private void treeViewContextMenu_AddFolder(object sender, EventArgs e)
		{
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			// The true argument takes files in subfolders too: in LibraryTests, a folder holding
			// a.mp3, b.wav and sub/c.mp3 yields 3 songs, and the .m3u files beside them are not
			// picked up.
			if (dialog.ShowDialog(this) == DialogResult.OK)
				new AddLeavesFromFileToPlaylist(FileLister.getFolderfiles(dialog.SelectedPath, Common.SUPPORTED_FILE_TYPES_EXTENSIONS_WITH_ASTERIX, true), selectedBranch, "Add folder").start();
		}

		private void treeViewContextMenu_ImportPlaylist(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = "M3U playlist (*.m3u)|*.m3u";
			dialog.Title = "Import a playlist into " + selectedBranch.Name;
			if (dialog.ShowDialog(this) == DialogResult.OK)
				new AddLeavesAndBranchesFromLibraryFileToPlaylist(dialog.FileName, selectedBranch, "Import playlist").start();
		}

		private void treeViewContextMenu_WatchedFolders(object sender, EventArgs e)
		{
			// The modal dialog edits the watched folders of the selected playlist.
			new frmPlaylistProperties((Playlist) selectedBranch).ShowDialog(this);
		}

		private void treeView_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			// Generated nodes and any other non-playlist nodes cannot be renamed.
			e.CancelEdit = !(e.Node is PlaylistTreeNode);
		}

		/// <summary>
		/// The new name goes to the branch; the node then shows it through branchRenamed.
		/// </summary>
		private void treeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			// A null label (edit cancelled) or a blank one leaves the name as it was; otherwise
			// the trimmed text becomes the branch name.
			if (e.Label != null && e.Label.Trim().Length != 0)
				((PlaylistTreeNode) e.Node).branch.Name = e.Label.Trim();
			// The edit is cancelled even after a rename, so the typed label does not replace the
			// node's own text. The node then shows the name with its count, such as "Jazz (0)" in
			// the tests.
			e.CancelEdit = true;
		}

		private void treeView_BeforeCheck(object sender, TreeViewCancelEventArgs e)
		{
			// Only playlist nodes can change their check state.
			e.Cancel = !(e.Node is PlaylistTreeNode);
		}

		/// <summary>
		/// Only the user's checks change the tree: the nodes set Checked themselves as well.
		/// </summary>
		private void treeView_AfterCheck(object sender, TreeViewEventArgs e)
		{
			// Unknown marks a change made by code rather than by the user, so the library is not
			// told again about states it set itself.
			if (e.Action == TreeViewAction.Unknown)
				return;
			Branch branch = ((PlaylistTreeNode) e.Node).branch;
			if (e.Node.Checked)
				MediaLibrary.Tree.activateBranch(branch);
			else
				MediaLibrary.Tree.deactivateBranch(branch);
		}

		private void treeView_DragOver(object sender, DragEventArgs e)
		{
			// e.X and e.Y are screen coordinates, so they are converted before the hit test. A
			// drop is refused unless it is over a playlist and carries the ArrayList that
			// listView_ItemDrag provides.
			System.Drawing.Point point = treeView.PointToClient(new System.Drawing.Point(e.X, e.Y));
			if (!(treeView.GetNodeAt(point) is PlaylistTreeNode) || !e.Data.GetDataPresent(typeof(ArrayList)))
				e.Effect = DragDropEffects.None;
			else if ((Control.ModifierKeys & Keys.Shift) != 0 && treeView.SelectedNode is PlaylistTreeNode)
				e.Effect = DragDropEffects.Move;
			else
				e.Effect = DragDropEffects.Copy;
		}

		/// <summary>
		/// Songs dropped on a playlist are copied there; with Shift they move from the selected
		/// playlist.
		/// </summary>
		private void treeView_DragDrop(object sender, DragEventArgs e)
		{
			// The target is found again at the drop point, and the effect from the last DragOver
			// decides between move and copy.
			PlaylistTreeNode target = treeView.GetNodeAt(treeView.PointToClient(new System.Drawing.Point(e.X, e.Y))) as PlaylistTreeNode;
			ArrayList items = (ArrayList) e.Data.GetData(typeof(ArrayList));
			if (target == null || items == null)
				return;
			if (e.Effect == DragDropEffects.Move)
				new MoveLeavesFromItemsToPlaylist(items, selectedBranch, target.branch, "Move songs").start();
			else
				new AddLeavesFromItemsToPlaylist(items, target.branch, "Copy songs").start();
		}
		#endregion

		#region song list actions
		private void listView_MouseUp(object sender, MouseEventArgs e)
		{
			// No menu opens without a selected row, so the handlers always have at least one item
			// to work on.
			if (e.Button != MouseButtons.Right || listView.SelectedItems.Count == 0)
				return;
			PlaylistTreeNode node = treeView.SelectedNode as PlaylistTreeNode;
			// A generated node's list has no playlist behind it, so node is null there and Remove
			// from Playlist is hidden.
			listViewContextMenu_Remove.Visible = node != null;
			listViewContextMenu.Show(listView, new System.Drawing.Point(e.X, e.Y), node, listView.SelectedItems);
		}

		private void listView_DoubleClick(object sender, EventArgs e)
		{
			if (listView.SelectedItems.Count != 0)
				play(listView.SelectedItems[0]);
		}

		private void play(System.Windows.Forms.ListViewItem item)
		{
			// The row is cast to lanvatec's ListViewItem to reach its leaf, whose Content is the
			// MP3Item. next(item) makes that song current at once, as the queue test checks.
			PickerManager.getInstance().next((MP3Item) ((ListViewItem) item).leaf.Content);
		}

		private void listViewContextMenu_Play(object sender, EventArgs e)
		{
			// With several rows captured, only the first one is played.
			play(listViewContextMenu.items[0]);
		}

		private void listViewContextMenu_Queue(object sender, EventArgs e)
		{
			// Songs are queued in the order of the captured rows. In the tests, queueing b and
			// then a gives a queue number of 2.
			foreach (ListViewItem item in listViewContextMenu.items)
				PickerManager.getInstance().queue((MP3Item) item.leaf.Content);
		}

		private void listViewContextMenu_Unqueue(object sender, EventArgs e)
		{
			foreach (ListViewItem item in listViewContextMenu.items)
				PickerManager.getInstance().unqueue((MP3Item) item.leaf.Content);
		}

		private void listViewContextMenu_RemoveFromPlaylist(object sender, EventArgs e)
		{
			// The rows are copied into a new ArrayList. The tests show the song also leaves that
			// playlist's sub-playlists, while the parent keeps it.
			new RemoveLeavesFromItemsFromPlaylist(new ArrayList(listViewContextMenu.items), listViewContextMenu.node.branch, "Remove songs").start();
		}

		private void listViewContextMenu_DeleteFromDisk(object sender, EventArgs e)
		{
			// Nothing is deleted unless the user answers Yes.
			if (MessageBox.Show(this, "Do you really want to delete the selected songs from the disk?", Common.VERSION_NAME, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
				new RemoveLeavesFromItemsFromDisk(new ArrayList(listViewContextMenu.items), "Delete songs").start();
		}

		/// <summary>
		/// Sorts by the clicked column; a second click on the same column reverses the order.
		/// </summary>
		private void listView_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			ListViewItemComparer comparer = (ListViewItemComparer) listView.ListViewItemSorter;
			// Clicking column 2 twice sorts it ascending and then descending. Clicking column 3
			// after that starts again at ascending.
			if (comparer.columnIndex == e.Column)
			{
				comparer.sortOrder = comparer.sortOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
			}
			else
			{
				comparer.columnIndex = e.Column;
				comparer.sortOrder = SortOrder.Ascending;
			}
			listView.Sort();
		}

		private void listView_ItemDrag(object sender, ItemDragEventArgs e)
		{
			// The drag carries the selected rows as an ArrayList, the type treeView_DragOver
			// checks for, and allows either copy or move.
			listView.DoDragDrop(new ArrayList(listView.SelectedItems), DragDropEffects.Copy | DragDropEffects.Move);
		}
		#endregion

		private void splitter_SplitterMoved(object sender, SplitterEventArgs e)
		{
			// The width goes into the current options, which Serializer.serializeOptions writes
			// out, as LibraryFileTests checks with TREEVIEW_WIDTH.
			Common.OPTIONS_CURRENT.TREEVIEW_WIDTH = treeView.Width;
		}
	}
}
