/*
 * A worker thread that moves the leaves behind a list of tree-list-view items into a target branch
 * while holding a lock on the shared library tree. All leaves are added to the target first. They
 * are then removed from the start branch and, when ON_REMOVE_REMOVE_FROM_CHILDS is set, from every
 * branch below it. The target is left out of the removals, so moving into a descendant keeps the
 * leaves there.
 */
using System;
using System.Threading;
using System.Collections;

using personal.collections.tree;

using lanvatec;
using lanvatec.collections.tree;
using lanvatec.windows.forms.treelistview;

namespace lanvatec.threading
{
	/// <summary>
	/// Summary description for MoveLeavesFromItemsToPlaylist.
	/// </summary>
	public class MoveLeavesFromItemsToPlaylist : AThread
	{
		private IList        _listOfItemsToMove	= null;
		private Branch       _startPlaylist		= null;
		private Branch       _targetPlaylist	= null;
		
		public MoveLeavesFromItemsToPlaylist(IList listOfItemsToMove, Branch startPlaylist, Branch targetPlaylist, string threadName) : 
			base(threadName, false)
		{
			this._listOfItemsToMove = listOfItemsToMove;
			this._startPlaylist     = startPlaylist;
			this._targetPlaylist    = targetPlaylist;
		}
		protected override void performThreadAction() { 
			
			// The lock is on the tree instance itself, and the finally block releases it even if a
			// cast or tree call throws.
			Monitor.Enter(MediaLibrary.Tree);
			try
			{
			
				IEnumerator enumerator = this._listOfItemsToMove.GetEnumerator();
				// Every item must be a ListViewItem, or the cast below throws.
				Leaf [] leafList = new Leaf[this._listOfItemsToMove.Count];
				ListViewItem currentItem = null;
				Leaf currentLeaf = null;
				int counter = 0;
				while (enumerator.MoveNext())
				{
					currentItem = (ListViewItem)enumerator.Current;
					currentLeaf = currentItem.leaf;

					leafList[counter] = currentLeaf;
					counter++;
				}

				MediaLibrary.Tree.addLeaf(leafList, this._targetPlaylist);
			
				IList branchList = new ArrayList();
			
				branchList.Add(this._startPlaylist);
   
				if (Common.ON_REMOVE_REMOVE_FROM_CHILDS) 
				{
					this.getAllChildBranches(this._startPlaylist, branchList);
				}

				// This applies when the target is the start branch or one of its descendants.
				if (branchList.Contains(this._targetPlaylist))
				{
					branchList.Remove(this._targetPlaylist);
				}

				foreach (Branch branch in branchList)
				{
					MediaLibrary.Tree.removeLeaf(leafList, branch);    
				}
			}
			finally
			{
				Monitor.Exit(MediaLibrary.Tree);
			}
		}			

		#region METHODS
		/// <summary>
		/// Appends all descendants of parent depth-first, each before its own children, but not
		/// parent itself.
		/// </summary>
		private void getAllChildBranches(Branch parent, IList list)
		{
			System.Collections.IEnumerator childBranches = parent.getBranches();

			while (childBranches.MoveNext())
			{
				Branch childBranch = (Branch)childBranches.Current;
				list.Add(childBranch);
				this.getAllChildBranches(childBranch, list);
			}
		}
		#endregion METHODS
	}
}
