/*
 * Runs on a worker thread to remove the leaves behind a list of list view items from a playlist
 * branch. When Common.ON_REMOVE_REMOVE_FROM_CHILDS is set, it also removes them from every branch
 * beneath that playlist. The whole removal holds the MediaLibrary.Tree monitor, so any other code
 * locking that tree waits until it finishes.
 */
using personal.collections.tree;
using System.Windows.Forms;
using System.Collections;
using System.Threading;
using lanvatec.collections;
using lanvatec.collections.tree;

namespace lanvatec.threading
{
	public class RemoveLeavesFromItemsFromPlaylist : AThread
	{
		private IList _listOfItemsToRemove;
		private Branch _targetPlaylist;
		
		public RemoveLeavesFromItemsFromPlaylist(IList listOfItemsToRemove, 
			Branch targetPlaylist, string threadName) : base(threadName)
		{	
			_listOfItemsToRemove = listOfItemsToRemove;
			_targetPlaylist = targetPlaylist;
		}

		
		override protected void performThreadAction()
		{
			// Released in the finally block, so an exception during removal does not leave the
			// tree locked.
			Monitor.Enter(MediaLibrary.Tree);
			try
			{
			
				Control.CheckForIllegalCrossThreadCalls = false;
				IEnumerator iterator = _listOfItemsToRemove.GetEnumerator();
				Control.CheckForIllegalCrossThreadCalls = true;

				// Sized from Count, and every element is cast to the treelistview ListViewItem;
				// any other element type makes the cast throw.
				Leaf[] leaves = new Leaf[_listOfItemsToRemove.Count];
			
				lanvatec.windows.forms.treelistview.ListViewItem item;
				Leaf leaf;
				int index = 0;
				while (iterator.MoveNext())
				{
					item = (lanvatec.windows.forms.treelistview.ListViewItem)iterator.Current;
					leaf = item.leaf;
					leaves[index] = leaf;
					index++;
				}
			
				System.Collections.IList list = new ArrayList();
				list.Add(_targetPlaylist);
				if (Common.ON_REMOVE_REMOVE_FROM_CHILDS)
				{
					getAllChildBranches(_targetPlaylist, list);
				}

				// Each branch gets the whole leaf array in a single removeLeaf call.
				foreach (Branch branch in list)
				{
	        		MediaLibrary.Tree.removeLeaf(leaves, branch);
				}
			}
			finally
			{
				Monitor.Exit(MediaLibrary.Tree);
			}
		}
		
		/// <summary>
		/// Depth first: each child is added before its own children, giving parent, child,
		/// grandchild order after the target playlist.
		/// </summary>
		private void getAllChildBranches(Branch parent, IList list)
		{
			IEnumerator iterator = parent.getBranches();
			while (iterator.MoveNext())
			{
				Branch child = (Branch)iterator.Current;
				list.Add(child);
				getAllChildBranches(child, list);
			}
		}
	}
}
