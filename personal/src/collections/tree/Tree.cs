/*
 * Keeps a tree of branches under a root, plus flat registries of every added branch and of leaves
 * keyed by content ID. The keys are compared case-insensitively when requested. Branches must be
 * of the configured branch type or a subclass; any call with another type or null returns without
 * effect. A leaf is registered once per ID, and the tree listens to its ID changes to rekey it in
 * the registry and in each parent branch. Leaves are dropped from the registry only when they end
 * up with no parent.
 */
using System;
using System.Collections;

namespace personal.collections.tree
{
	[Serializable]
	public class Tree : ITreeItem
	{
		#region attributes

		#region event

		[field: NonSerialized]
		public event OnCleared cleared;

		#endregion event

		private Branch _root;
		private IList _branches;
		private SortedList _leaves;
		private Type _branchType;
		/// <summary>
		/// Arguments passed by reflection to the branch type's constructor each time the root is
		/// created, including after clear.
		/// </summary>
		private object[] _rootCreationParameters;
		private bool _isCaseSensitive = true;

		#endregion attributes

		#region constructors

		public Tree() : this("root")
		{
		}

		public Tree(string rootName) : this(typeof(Branch), new object[] {rootName}, true)
		{
		}

		public Tree(string rootName, bool isCaseSensitive) : this(typeof(Branch), new object[] {rootName}, isCaseSensitive)
		{
		}

		public Tree(Type branchType) : this(branchType, new object[] {"root"}, true)
		{
		}

		public Tree(Type branchType, string rootName) : this(branchType, new object[] {rootName}, true)
		{
		}

		public Tree(Type branchType, object[] param, bool isCaseSensitive)
		{
			_branchType = branchType;
			_rootCreationParameters = param;
			_isCaseSensitive = isCaseSensitive;
			// The root is built by reflection but never put in _branches, so hasBranch(getRoot())
			// is false.
			createRoot();
			_branches = new ArrayList();
			_leaves = isCaseSensitive ? new SortedList() : new SortedList(CaseInsensitiveComparer.Default);
		}

		#endregion constructors

		#region creation

		public void fakeCreation(bool sendBranchEvents, bool sendLeafEvents)
		{
			// Holds the tree's own lock while the root replays its creation events.
			lock (this)
			{
				_root.fakeCreation(sendBranchEvents, sendLeafEvents);
			}
		}

		#endregion creation

		#region branches management

		/// <summary>
		/// A branch already registered anywhere in the tree is not added again, so one branch
		/// object has a single place in the registry.
		/// </summary>
		public void addBranch(Branch b, Branch parent)
		{
			if (!validateType(b) || !validateType(parent))
			{
				return;
			}
			if (_branches.Contains(b))
			{
				return;
			}
			if (parent.hasBranch(b))
			{
				return;
			}
			_branches.Add(b);
			parent.addBranch(b);
		}

		public void moveBranch(Branch b, Branch parent, Branch newParent)
		{
			if (!validateType(b) || !validateType(parent) || !validateType(newParent))
			{
				return;
			}
			// Registration is untouched: the branch stays in _branches and only its parent link
			// changes.
			parent.removeBranch(b);
			newParent.addBranch(b);
		}

		public void removeBranch(Branch b, Branch parent)
		{
			if (!validateType(b) || !validateType(parent))
			{
				return;
			}
			if (!_branches.Contains(b))
			{
				return;
			}
			if (!parent.hasBranch(b))
			{
				return;
			}
			_branches.Remove(b);
			parent.removeBranch(b);
			// The branch is unlinked first so its orphaned leaves can be detected, then its
			// descendants are unregistered.
			removeSubBranchAndLeafFromTree(b);
		}

		/// <summary>
		/// removes from the tree the sub branches and the leaves that have no more parent
		/// </summary>
		private void removeSubBranchAndLeafFromTree(Branch b)
		{
			// A leaf still held by another branch keeps its registry entry; only leaves with no
			// parent left are removed and unsubscribed.
			if (b.getLeavesCount() != 0)
			{
				IEnumerator leaves = b.getLeaves();
				while (leaves.MoveNext())
				{
					Leaf leaf = (Leaf) leaves.Current;
					if (leaf.getParentsCount() == 0)
					{
						_leaves.Remove(leaf.Content.getID());
						leaf.contentChangedID -= new OnContentChangeID(content_changedID);
					}
				}
			}
			if (b.getBranchesCount() != 0)
			{
				IEnumerator branches = b.getBranches();
				while (branches.MoveNext())
				{
					Branch subBranch = (Branch) branches.Current;
					// Recurses first so every deeper branch is unregistered before this sub-branch
					// itself is removed from _branches.
					removeSubBranchAndLeafFromTree(subBranch);
					_branches.Remove(subBranch);
				}
			}
		}

		public IEnumerator getBranches()
		{
			return _branches.GetEnumerator();
		}

		public int getBranchesCount()
		{
			return _branches.Count;
		}

		public bool hasBranch(Branch b)
		{
			if (!validateType(b))
			{
				return false;
			}
			return _branches.Contains(b);
		}

		public Branch getRoot()
		{
			return _root;
		}

		#endregion branches management

		#region activation

		public bool isActiveBranch(Branch b)
		{
			if (!validateType(b))
			{
				return false;
			}
			return b.isActive();
		}

		public void activateBranch(Branch b)
		{
			activateBranch(b, true);
		}

		public void activateBranch(Branch b, bool activateChildren)
		{
			if (!validateType(b))
			{
				return;
			}
			b.activateBranch(activateChildren);
		}

		public void deactivateBranch(Branch b)
		{
			deactivateBranch(b, true);
		}

		public void deactivateBranch(Branch b, bool deactivateChildren)
		{
			if (!validateType(b))
			{
				return;
			}
			b.deactivateBranch(deactivateChildren);
		}

		#endregion activation

		#region leaves management

		[Obsolete]
		public void addLeaf(Leaf leaf, Branch parent)
		{
			Leaf[] leaves = new Leaf[1];
			leaves[0] = leaf;
			addLeaf(leaves, parent);
		}

		/// <summary>
		/// For each leaf not yet in parent, an already registered leaf with the same ID is used in
		/// its place, so one Leaf object stands for each ID. Example: registered leaf A has ID "x"
		/// and a new leaf A2 also has ID "x"; A is added to parent, and A2 is neither registered
		/// nor added.
		/// </summary>
		public void addLeaf(IList leaves, Branch parent)
		{
			if (leaves == null)
			{
				return;
			}
			if (!validateType(parent))
			{
				return;
			}
			ArrayList toAdd = new ArrayList();
			Leaf leaf;
			IEnumerator enumerator = leaves.GetEnumerator();
			while (enumerator.MoveNext())
			{
				leaf = (Leaf) enumerator.Current;
				string id = leaf.getID();
				if (!parent.hasLeaf(leaf))
				{
					if (_leaves.Contains(id))
					{
						leaf = (Leaf) _leaves[id];
					}
					else
					{
						_leaves.Add(id, leaf);
						// Subscribed only when first registered, so a leaf added under several
						// branches gets one handler.
						leaf.contentChangedID += new OnContentChangeID(content_changedID);
					}
					if (!toAdd.Contains(leaf))
					{
						toAdd.Add(leaf);
					}
				}
			}
			// The parent receives a copy of the deduplicated list.
			parent.addLeaf((IList) toAdd.Clone());
		}

		[Obsolete]
		public void moveLeaf(Leaf leaf, Branch parent, Branch newParent)
		{
			Leaf[] leaves = new Leaf[1];
			leaves[0] = leaf;
			moveLeaf(leaves, parent, newParent);
		}

		public void moveLeaf(IList leaves, Branch parent, Branch newParent)
		{
			if (!validateType(parent) || !validateType(newParent))
			{
				return;
			}
			// Removal runs first; leaves left with no parent are unregistered, and addLeaf then
			// registers and subscribes them again under the new parent.
			removeLeaf(leaves, parent);
			addLeaf(leaves, newParent);
		}

		[Obsolete]
		public void removeLeaf(Leaf leaf, Branch parent)
		{
			Leaf[] leaves = new Leaf[1];
			leaves[0] = leaf;
			removeLeaf(leaves, parent);
		}

		public void removeLeaf(IList leaves, Branch parent)
		{
			if (leaves == null)
			{
				return;
			}
			if (!validateType(parent))
			{
				return;
			}
			ArrayList toRemove = new ArrayList();
			Leaf leaf;
			IEnumerator enumerator = leaves.GetEnumerator();
			while (enumerator.MoveNext())
			{
				leaf = (Leaf) enumerator.Current;
				// Only leaves actually under parent are passed on, each once even if listed twice.
				if (parent.hasLeaf(leaf) && !toRemove.Contains(leaf))
				{
					toRemove.Add(leaf);
				}
			}
			parent.removeLeaf(toRemove);
			foreach (Leaf removed in toRemove)
			{
				// Only leaves left with no parent are unregistered, with their ID-change handler,
				// as in removeSubBranchAndLeafFromTree.
				if (removed.getParentsCount() == 0)
				{
					_leaves.Remove(removed.getID());
					removed.contentChangedID -= new OnContentChangeID(content_changedID);
				}
			}
		}

		/// <summary>
		/// Removes the leaves from the root, from every registered branch and from the tree.
		/// </summary>
		public void removeLeaf(IList leaves)
		{
			// Unlike the other removals, each listed leaf is unregistered even if some
			// unregistered branch still holds it.
			if (leaves.Count != 0)
			{
				_root.removeLeaf(leaves);
				foreach (Branch branch in _branches)
				{
					branch.removeLeaf(leaves);
				}
				foreach (Leaf leaf in leaves)
				{
					_leaves.Remove(leaf.getID());
					leaf.contentChangedID -= new OnContentChangeID(content_changedID);
				}
			}
		}

		public IEnumerator getLeaves()
		{
			return _leaves.GetValueList().GetEnumerator();
		}

		public IEnumerator getLeaves(Branch b)
		{
			// A fresh SortedList keyed by ID collects the subtree's leaves, so a leaf reached
			// through two sub-branches is returned once.
			SortedList leaves = new SortedList();
			getLeaves(b, leaves);
			return leaves.GetValueList().GetEnumerator();
		}

		private void getLeaves(Branch b, SortedList leaves)
		{
			string id;
			Leaf leaf;
			IEnumerator enumerator = b.getLeaves();
			while (enumerator.MoveNext())
			{
				leaf = (Leaf) enumerator.Current;
				id = leaf.getID();
				if (!leaves.Contains(id))
				{
					leaves.Add(id, leaf);
				}
			}
			IEnumerator branches = b.getBranches();
			while (branches.MoveNext())
			{
				getLeaves((Branch) branches.Current, leaves);
			}
		}

		public int getLeavesCount()
		{
			return _leaves.Count;
		}

		/// <summary>
		/// Walks the whole subtree on every call. Example: a leaf under b and also under b's child
		/// counts as 1.
		/// </summary>
		public int getLeavesCount(Branch b)
		{
			SortedList leaves = new SortedList();
			getLeaves(b, leaves);
			return leaves.Count;
		}

		public Leaf getLeaf(string leafID)
		{
			Leaf leaf = null;
			// When case-insensitive, the lookup key is lowercased, and the leaves' keys compare
			// without case, so a leaf with upper-case letters in its ID is found too.
			if (_leaves.Contains(_isCaseSensitive ? leafID : leafID.ToLower()))
			{
				leaf = (Leaf) _leaves[_isCaseSensitive ? leafID : leafID.ToLower()];
			}
			return leaf;
		}

		public bool hasLeaf(Leaf l)
		{
			if (l == null)
			{
				return false;
			}
			// Searches the registry's values one by one.
			return _leaves.ContainsValue(l);
		}

		private void changeLeafContentID(Leaf l, string oldID)
		{
			if (l == null)
			{
				return;
			}
			if (oldID == null)
			{
				return;
			}
			string newID = l.getID();
			// Nothing changes if the old ID was never registered or the new ID already belongs to
			// another leaf, and then the leaf stays under its old key.
			if (!_leaves.Contains(oldID))
			{
				return;
			}
			if (_leaves.Contains(newID))
			{
				return;
			}
			_leaves.Remove(oldID);
			// Example: "a" becomes "b": key "a" is dropped, "b" is added, and each parent is told
			// ("a", "b") so its own index follows.
			_leaves.Add(newID, l);
			IEnumerator parents = l.getParents();
			while (parents.MoveNext())
			{
				Branch parent = (Branch) parents.Current;
				parent.changeLeafContentID(l, oldID, newID);
			}
		}

		#endregion leaves management

		#region tree management

		public void clear()
		{
			// A new root replaces the old one, then both registries are emptied before cleared is
			// raised.
			createRoot();
			_branches.Clear();
			_leaves.Clear();
			if (cleared != null)
			{
				cleared();
			}
		}

		private void createRoot()
		{
			// Activator picks the branch type's constructor matching the stored arguments and
			// throws if none matches.
			_root = (Branch) Activator.CreateInstance(_branchType, _rootCreationParameters, null);
		}

		private void content_changedID(Leaf l, ASortable content, string oldID)
		{
			changeLeafContentID(l, oldID);
		}

		private bool validateType(object obj)
		{
			bool b = false;
			if (obj != null)
			{
				// Accepts the exact branch type or any subclass; null is rejected.
				b = obj.GetType().IsSubclassOf(_branchType) || obj.GetType() == _branchType;
			}
			return b;
		}

		#endregion tree management
	}
}
