using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using lanvatec.collections.tree;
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
		private AGeneratedTreeNode[] _generatedNodes = new AGeneratedTreeNode[0];

		public TreeListView()
		{
			treeViewImageList = new ImageList();
			listViewImageList = new ImageList();

			treeView = new TreeView();
			treeView.Dock = DockStyle.Left;
			treeView.CheckBoxes = true;
			treeView.HideSelection = false;
			treeView.ImageList = treeViewImageList;
			treeView.AfterSelect += new TreeViewEventHandler(treeView_AfterSelect);

			splitter = new Splitter();
			splitter.Dock = DockStyle.Left;
			splitter.SplitterMoved += new SplitterEventHandler(splitter_SplitterMoved);

			listView = new ListViewWin32();
			listView.Dock = DockStyle.Fill;
			listView.View = View.Details;
			listView.FullRowSelect = true;
			listView.SmallImageList = listViewImageList;
			listView.ListViewItemSorter = new ListViewItemComparer();
			listView.VisibleChanged += new EventHandler(listView_VisibleChanged);

			// A column below ID3TAG.Length is titled by that ID3TAG field, the others by their
			// custom name.
			FieldInfo[] tagFields = typeof(ID3TAG).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			foreach (int column in Common.LISTVIEW_SHOWN_COLUMNS)
			{
				if (column < ID3TAG.Length)
					listView.Columns.Add(tagFields[column].Name, 60, HorizontalAlignment.Left);
				else
					listView.Columns.Add(Common.LISTVIEW_CUSTOM_COLUMNS_MAPPING[column - ID3TAG.Length], 60, HorizontalAlignment.Left);
			}

			Controls.AddRange(new Control[] { listView, splitter, treeView });
		}

		/// <summary>
		/// Adds the leaves' rows to the list, after emptying it when clear is true.
		/// </summary>
		public void ShowLeaves(IEnumerator leaves, bool clear)
		{
			listView.BeginUpdate();
			if (clear)
				listView.Items.Clear();
			ArrayList items = new ArrayList();
			while (leaves.MoveNext())
				items.Add(ListViewItemFactory.getInstance().getItem((Leaf) leaves.Current));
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
			ListViewItemFactory.getInstance().clear();
		}

		public void updateTreeViewNames()
		{
			updateTreeViewNames(treeView.Nodes);
		}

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

		private void splitter_SplitterMoved(object sender, SplitterEventArgs e)
		{
			Common.OPTIONS_CURRENT.TREEVIEW_WIDTH = treeView.Width;
		}
	}
}
