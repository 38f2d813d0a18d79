using lanvatec.collections.tree;
using lanvatec.windows;
using personal.collections.tree;

using System;
using System.Collections;
using System.Windows.Forms;

namespace lanvatec.windows.forms.treelistview {

	/// <summary>
	/// Keeps track of a playlist branch object
	/// Updates playlist information
	/// </summary>
	[Serializable()]
	public sealed class PlaylistTreeNode : System.Windows.Forms.TreeNode {
		private Branch _branch;
		private int _count;
		private string _innername;
		private TreeListView _treeListView;

		/// <summary>
		/// Name of the playlist branch
		/// </summary>
		public string InnerName {
			get {
				return _innername;
			}
			set {
				if (value != null) {
					_innername = value;
					refresh();
				}
			}
		}

		/// <summary>
		/// Number of MP3 elements inside this playlist branch
		/// </summary>
		private int Count {
			set {
				_count = value;
				refresh();
			}
		}

		/// <summary>
		/// Refreshes the display information of the tree node
		/// </summary>
		public void refresh() {
			if (Common.OPTIONS_CURRENT.SHOW_NUMBER_OF_SONGS_IN_PLAYLIST) {
				// For example, a playlist named Rock with 12 songs shows as "Rock (12)".
				Text = _innername + " (" + _count + ")";
			} else {
				Text = _innername;
			}
		}

		private void updateCount(bool updateParent) {
			// Counts the leaves under this branch and pushes the new total up through every
			// ancestor node, so each parent's "(n)" label stays current.
			Count = MediaLibrary.Tree.getLeavesCount(branch);
			if (updateParent && Parent != null) {
				((PlaylistTreeNode) Parent).updateCount(updateParent);
			}
		}

		public PlaylistTreeNode(TreeListView treeListView, int imageIndex, PlaylistTreeNode[] children, Branch content) : base("", imageIndex, imageIndex, children) {
			// InnerName and Count are set before _branch, so refresh here only builds the label
			// text and does not read the branch.
			InnerName = content.Name;
			Count = MediaLibrary.Tree.getLeavesCount(content);
			_treeListView = treeListView;
			_branch = content;
			setCheckedState();
			hook();
		}

		public PlaylistTreeNode(TreeListView treeListView, int imageIndex, Branch content) : this(treeListView, imageIndex, new PlaylistTreeNode[0], content) {
		}

		/// <summary>
		/// Add events for handling computational changes to media library
		/// </summary>
		public void hook() {
			_branch.branchAdded += new OnAddBranch(this.branchAdded);
			_branch.branchRemoved += new OnRemoveBranch(this.branchRemoved);
			_branch.branchRenamed += new OnRenameBranch(this.branchRenamed);
			_branch.leafAdded += new OnAddLeaf(this.leafAdded);
			_branch.leafRemoved += new OnRemoveLeaf(this.leafRemoved);
			branch.branchActivated += new OnActivateBranch(this.branchActivated);
			branch.branchDeactivated += new OnDeactivateBranch(this.branchDeactivated);
		}

		/// <summary>
		/// Remove event hooks for handling computational changes to media library
		/// </summary>
		public void unhook() {
			// Handlers are matched by target and method, so a new delegate removes the one added
			// in hook.
			_branch.branchAdded -= new OnAddBranch(this.branchAdded);
			_branch.branchRemoved -= new OnRemoveBranch(this.branchRemoved);
			_branch.branchRenamed -= new OnRenameBranch(this.branchRenamed);
			_branch.leafAdded -= new OnAddLeaf(this.leafAdded);
			_branch.leafRemoved -= new OnRemoveLeaf(this.leafRemoved);
			branch.branchActivated -= new OnActivateBranch(this.branchActivated);
			branch.branchDeactivated -= new OnDeactivateBranch(this.branchDeactivated);
		}

		#region properties
		/// <summary>
		/// Branch that this tree node keeps track of
		/// </summary>
		public Branch branch {
			get {
				return _branch;
			}
		}

		/// <summary>
		/// List view associated with this playlist branch tree node
		/// </summary>
		public ListView ListView {
			get {
				return _treeListView.listView;
			}
		}
		#endregion

		#region tree node events
		private void branchAdded(Branch b, Branch parent) {
			if (_treeListView.treeView.InvokeRequired) {
				// Events can arrive off the UI thread; the call is re-posted to the tree view's
				// thread, which also expands the node and updates the count.
				_treeListView.treeView.BeginInvoke(new OnAddBranch(branchAdded), new object[] { b, parent });
				return;
			} else {
				PlaylistTreeNode playlistNode = new PlaylistTreeNode(_treeListView, TreeListView_Common.TREEVIEW_PLAYLIST_DEFAULT, b);
				Nodes.Add(playlistNode);
				TreeView.SelectedNode = playlistNode;
			}
			Expand();
			updateCount(true);
		}

		private void branchRemoved(Branch b, Branch parent) {
			if (_treeListView.treeView.InvokeRequired) {
				_treeListView.treeView.BeginInvoke(new OnRemoveBranch(branchRemoved), new object[] { b, parent });
			} else {
				// Exactly one child is removed; the break leaves the loop before the changed Nodes
				// collection is enumerated again.
				foreach (PlaylistTreeNode child in Nodes) {
					Branch playlistBranch = child.branch;
					if (playlistBranch == b) {
						child.unhook();
						Nodes.Remove(child);
						break;
					}
				}
			}
		}

		private void branchRenamed(Branch b) {
			if (_treeListView.treeView.InvokeRequired) {
				_treeListView.treeView.BeginInvoke(new OnRenameBranch(branchRenamed), new object[] { b });
			} else {
				InnerName = b.Name;
			}
		}

		private void leafAdded(IList leaves, Branch parent) {
			if (_treeListView.treeView.InvokeRequired) {
				_treeListView.treeView.BeginInvoke(new OnAddLeaf(leafAdded), new object[] { leaves, parent });
				return;
			} else {
				// A generated node may be selected: its list does not show this branch's songs.
				PlaylistTreeNode current = _treeListView.treeView.SelectedNode as PlaylistTreeNode;
				Branch b = current == null ? null : current.branch;
				// Only the list view for the selected playlist or one of its ancestors shows these
				// songs; other nodes only update their counts.
				if (b != null && (_branch == b || _branch.isChildOf(b))) {
					ListView.BeginUpdate();
					IList list = new ArrayList();
					foreach (Leaf leaf in leaves) {
						// A count of exactly one means this add is the first time the leaf appears
						// under the selected branch, so the row is not already in the list.
						if (MediaLibrary.getNumberOfChildsWithLeaf(leaf, b) == 1) {
							list.Add(leaf);
						} 
					}
					_treeListView.ShowLeaves(list.GetEnumerator(), false);
					ListView.EndUpdate();
				}
			}
			updateCount(true);
		}

		private void leafRemoved(IList leaves, Branch parent) {
			if (_treeListView.treeView.InvokeRequired) {
				_treeListView.treeView.BeginInvoke(new OnRemoveLeaf(leafRemoved), new object[] { leaves, parent });
				return;
			} else {
				// A generated node may be selected: its list does not show this branch's songs.
				PlaylistTreeNode current = _treeListView.treeView.SelectedNode as PlaylistTreeNode;
				Branch b = current == null ? null : current.branch;
				if (b != null && (_branch == b || _branch.isChildOf(b))) {
					IList list = new ArrayList();
					foreach (Leaf leaf in leaves) {
						// A count of zero means the leaf is no longer anywhere under the selected
						// branch, so its row must leave the list.
						if (MediaLibrary.getNumberOfChildsWithLeaf(leaf, b) == 0) {
							list.Add(leaf);
						} 
					}
					ListView.BeginUpdate();
					foreach (Leaf leaf in list) {
						ListViewItem item = ListViewItemFactory.getInstance().getItem(leaf, false);
						if (item != null) {
							ListView.Items.Remove(item);
						}
						// The cached list item is dropped only once the leaf has no parent left in
						// the library.
						if (leaf.getParentsCount() == 0) {
							ListViewItemFactory.getInstance().removeItem(leaf);
						}
					}
					ListView.EndUpdate();
				}
			}
			updateCount(true);
		}

		private void branchActivated(Branch b, Branch parent) {
			if (_treeListView.treeView.InvokeRequired) {
				_treeListView.treeView.BeginInvoke(new OnActivateBranch(branchActivated), new object[] { b, parent });
			} else {
				setCheckedState();
			}
		}

		private void branchDeactivated(Branch b, Branch parent) {
			if (_treeListView.treeView.InvokeRequired) {
				_treeListView.treeView.BeginInvoke(new OnDeactivateBranch(branchDeactivated), new object[] { b, parent });
			} else {
				setCheckedState();
			}
		}

		private void setCheckedState() {
			if (!Common.PARENT_ACTIVE_STATE_AFFECTS_CHILDREN) {
				// Checked is only assigned when it differs, so an unchanged state raises no new
				// check event on the tree view.
				if (Checked != _branch.isInternalActive()) {
					Checked = _branch.isInternalActive();
				}
			} else {
				// With this option on, a branch counts as active only through its parents as well,
				// which is why isActive is used instead of isInternalActive.
				if (Checked != _branch.isActive()) {
					Checked = _branch.isActive();
				}
			}
		}
		#endregion
	}
}
