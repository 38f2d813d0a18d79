/*
 * Keeps a Windows Forms tree node in step with a Branch from the media library tree. The
 * constructor subscribes the node to the branch's events through hook, and unhook removes those
 * subscriptions again. Each event handler first re-posts itself to the tree view's thread with
 * BeginInvoke when called from another thread, then updates child nodes, the label, the check box
 * or the shared list view of the owning TreeListView. Leaf changes recount leaves on this node and
 * on every ancestor, so labels up to the root show current totals.
 */
using System;
using System.Collections;
using personal.collections.tree;

namespace lanvatec.windows.forms.treelistview {
    [Serializable]
    public sealed class TreeNode : System.Windows.Forms.TreeNode {
        /// <summary>
        /// The branch this node mirrors; it is assigned in the constructor and is the source of
        /// every event handled here.
        /// </summary>
        private Branch _branch;
        /// <summary>
        /// Last leaf count, shown in the label only when the show-count option is on.
        /// </summary>
        private int _count;
        private string _innername;
        private TreeListView _treeListView;

        /// <summary>
        /// Setting null is ignored, so the label keeps its previous name.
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

        private int Count {
            set {
                _count = value;
                refresh();
            }
        }
        /// <summary>
        /// Rebuilds the label from the name and count, for example name "Rock" and count 12 give
        /// "Rock (12)" when the option is on and "Rock" when it is off.
        /// </summary>
        public void refresh() {
            if (Common.OPTIONS_CURRENT.SHOW_NUMBER_OF_SONGS_IN_PLAYLIST) {
                this.Text = _innername + " (" + _count + ")";
            } else this.Text = _innername;
        }

        /// <summary>
        /// Recomputes the leaf count of this node's branch and, when updateParent is true, repeats
        /// upward through each parent until the root, whose Parent is null.
        /// </summary>
        private void updateCount(bool updateParent) {
            Console.WriteLine("Updating Count for " + InnerName);
            // Update looks
            Count = lanvatec.collections.tree.MediaLibrary.Tree.getLeavesCount(branch);

            // Go up the path updating
            if (updateParent && !(Parent == null)) ((TreeNode)Parent).updateCount(updateParent);
        }

        /// <summary>
        /// InnerName and Count are set before _branch, so the count is read from content and not
        /// from the branch property; setCheckedState and hook read _branch and must stay after it
        /// is assigned.
        /// </summary>
        public TreeNode(TreeListView treeListView, int imageIndex, TreeNode[] children, Branch content)
            : base("", imageIndex, imageIndex, children) {
            InnerName = content.Name;
            Count = lanvatec.collections.tree.MediaLibrary.Tree.getLeavesCount(content);
            _treeListView = treeListView;
            _branch = content;
            setCheckedState();
            hook();
        }
        
        public TreeNode(TreeListView treeListView, int imageIndex, Branch content)
            : this(treeListView, imageIndex, new TreeNode[0], content) { }


        /// <summary>
        /// Removing a child node without calling unhook would leave the branch holding handlers for
        /// that node.
        /// </summary>
        public void hook() {
            _branch.branchAdded += new OnAddBranch(branchAdded);
            _branch.branchRemoved += new OnRemoveBranch(branchRemoved);
            _branch.branchRenamed += new OnRenameBranch(branchRenamed);
            _branch.leafAdded += new OnAddLeaf(leafAdded);
            _branch.leafRemoved += new OnRemoveLeaf(leafRemoved);
            branch.branchActivated += new OnActivateBranch(branchActivated);
            branch.branchDeactivated += new OnDeactivateBranch(branchDeactivated);
        }

        /// <summary>
        /// Each -= builds a new delegate, which still removes the matching handler because
        /// delegates compare equal by target and method.
        /// </summary>
        public void unhook() {
            _branch.branchAdded -= new OnAddBranch(branchAdded);
            _branch.branchRemoved -= new OnRemoveBranch(branchRemoved);
            _branch.branchRenamed -= new OnRenameBranch(branchRenamed);
            _branch.leafAdded -= new OnAddLeaf(leafAdded);
            _branch.leafRemoved -= new OnRemoveLeaf(leafRemoved);
            branch.branchActivated -= new OnActivateBranch(branchActivated);
            branch.branchDeactivated -= new OnDeactivateBranch(branchDeactivated);
        }

        public Branch branch {
            get {
                return _branch;
            }
        }
		
		public System.Windows.Forms.ListView ListView {
			get {
				return _treeListView.listView;
			}
		}

        /// <summary>
        /// The new child node is selected and this node is expanded so it is visible, then counts
        /// are refreshed up the path.
        /// </summary>
        private void branchAdded(Branch b, Branch parent) {
            TreeNode child;
            // Make sure we invoke this on our control's thread.
            if (_treeListView.treeView.InvokeRequired) {
                _treeListView.treeView.BeginInvoke(new OnAddBranch(branchAdded), new object[] { b, parent });
            } else {
                child = new TreeNode(_treeListView, TreeListView_Common.TREEVIEW_PLAYLIST_DEFAULT, b);
                Nodes.Add(child);
                TreeView.SelectedNode = child;
                Expand();
                updateCount(true);
            }
        }

        private void branchRemoved(Branch b, Branch parent) {
            // Make sure we invoke this on our control's thread.
            if (_treeListView.treeView.InvokeRequired) {
                _treeListView.treeView.BeginInvoke(new OnRemoveBranch(branchRemoved), new object[] { b, parent });
            } else {
                // Children are matched by reference to the removed branch; the loop breaks right
                // after Nodes changes, so enumeration does not continue over the modified
                // collection.
                foreach (TreeNode node in Nodes) {
                    Branch bb = node.branch;
                    if (bb == b) {
                        node.unhook();
                        Nodes.Remove(node);
                        break;
                    }
                }
            }
        }

        private void branchRenamed(Branch b) {
            // Make sure we invoke this on our control's thread.
            if (_treeListView.treeView.InvokeRequired) {
                _treeListView.treeView.BeginInvoke(new OnRenameBranch(branchRenamed), new object[] { b });
            } else InnerName = b.Name;
        }

        private void leafAdded(IList leaves, Branch parent) {
            // Make sure we invoke this on our control's thread.
            if (_treeListView.treeView.InvokeRequired) {
                _treeListView.treeView.BeginInvoke(new OnAddLeaf(leafAdded), new object[] { leaves, parent });
            } else {                
                // The list view shows the tree's selected node, so it is only changed when this
                // branch is the selected branch or is a child of it.
                TreeNode node = (TreeNode) _treeListView.treeView.SelectedNode;
				Branch c = node.branch;
                if (_branch == c || _branch.isChildOf(c)) {
                    // Refresh the listview
                    ListView.BeginUpdate();

                    // Find which leaves we need to add
                    IList newLeaves = new ArrayList();
                    // A leaf is passed on only when getNumberOfChildsWithLeaf returns exactly 1
                    // for the selected branch; any other count leaves it out of the list view.
                    foreach (Leaf leaf in leaves) {
                        if (lanvatec.collections.tree.MediaLibrary.getNumberOfChildsWithLeaf(leaf, c) == 1) 
                            newLeaves.Add(leaf);
                    }

					// Add new leaves
					_treeListView.ShowLeaves(newLeaves.GetEnumerator(), false);
                    
                    ListView.EndUpdate();
                }
                // Runs whether or not the list view changed, so the labels on this node and its
                // ancestors always update.
                updateCount(true);
            }
        }
        
        private void leafRemoved(IList leaves, Branch parent) {
            // Make sure we invoke this on our control's thread.
            if (_treeListView.treeView.InvokeRequired) {
                _treeListView.treeView.BeginInvoke(new OnRemoveLeaf(leafRemoved), new object[] { leaves, parent });
            } else {
                TreeNode node = (TreeNode) _treeListView.treeView.SelectedNode;
				Branch c = node.branch;
                if (_branch == c || _branch.isChildOf(c)) {
                    // Find which leaves we need to remove
                    ArrayList toRemove = new ArrayList();
                    foreach (Leaf leaf in leaves) {
                        // A count of 0 for the selected branch means the leaf is collected for
                        // removal from the list view.
                        if (lanvatec.collections.tree.MediaLibrary.getNumberOfChildsWithLeaf(leaf, c) == 0) toRemove.Add(leaf);
                    }

                    // Refresh the listView
                    ListView.BeginUpdate();
                    foreach (Leaf leaf in toRemove) {
                        // Passing false as the second argument, a missing item comes back as null
                        // and the removal is skipped.
                        ListViewItem item = ListViewItemFactory.getInstance().getItem(leaf, false);
                        if (item != null) ListView.Items.Remove(item);

                        // When the leaf has no parents left, its entry is also dropped from the
                        // shared factory.
                        if (leaf.getParentsCount() == 0) ListViewItemFactory.getInstance().removeItem(leaf);
                    }
                    ListView.EndUpdate();
                }
                updateCount(true);
            }
        }

        /// <summary>
        /// Activation and deactivation change no nodes; only the check box is brought back in line
        /// with the branch.
        /// </summary>
        private void branchActivated(Branch b, Branch parent) {
            // Make sure we invoke this on our control's thread.
            if (_treeListView.treeView.InvokeRequired) {
                _treeListView.treeView.BeginInvoke(new OnActivateBranch(branchActivated), new object[] { b, parent });
            } else setCheckedState();
        }

        private void branchDeactivated(Branch b, Branch parent) {
            // Make sure we invoke this on our control's thread.
            if (_treeListView.treeView.InvokeRequired) {
                _treeListView.treeView.BeginInvoke(new OnDeactivateBranch(branchDeactivated), new object[] { b, parent });
            } else setCheckedState();
        }

        /// <summary>
        /// Common.CHECK_UNCHECK_INTERNAL_ONLY chooses whether the box follows isInternalActive or
        /// isActive; Checked is assigned only when it differs from that value.
        /// </summary>
        private void setCheckedState() {
            if (Common.CHECK_UNCHECK_INTERNAL_ONLY) {
                if (Checked != _branch.isInternalActive()) Checked = _branch.isInternalActive();
            } else if (Checked != _branch.isActive()) Checked = _branch.isActive();
        }
    }
}
