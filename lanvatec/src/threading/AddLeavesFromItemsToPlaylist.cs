/*
 * Adds the leaves behind a list of treelistview ListViewItems to a target playlist branch on a
 * worker thread, while holding the media library tree's monitor. Every element of the list must be
 * one of those ListViewItems, or the cast throws and the lock is released by the finally block.
 */
using personal.collections.tree;
using lanvatec.windows.forms.treelistview;
using lanvatec.collections.tree;
using System.Collections;
namespace lanvatec.threading
{	
	/// <summary>
	/// Summary description for AddleavesFromItemsToPlaylist
	/// </summary>
	public class AddLeavesFromItemsToPlaylist : AThread {
		private IList _listOfItemsToAdd;
		private Branch _targetPlaylist;
		private int NUMBER_OF_ITEMS_IN_BATCH = 100;

		public AddLeavesFromItemsToPlaylist(IList listOfItemsToAdd, Branch targetPlaylist, string threadName) : base(threadName) {
			_listOfItemsToAdd = listOfItemsToAdd;
			_targetPlaylist = targetPlaylist;
		}
		public AddLeavesFromItemsToPlaylist(IList listOfItemsToAdd, Branch targetPlaylist, string threadName, int number_of_items_in_batch) : this(listOfItemsToAdd,targetPlaylist,threadName) {
			NUMBER_OF_ITEMS_IN_BATCH = number_of_items_in_batch;
		}
		protected override void performThreadAction() {
			System.Threading.Monitor.Enter(MediaLibrary.Tree);
			try {
				IEnumerator i = _listOfItemsToAdd.GetEnumerator();			
				// The array is sized from the list's count before enumerating, so the list must
				// keep its length while this runs.
				Leaf[] leaves = new Leaf[_listOfItemsToAdd.Count];
				lanvatec.windows.forms.treelistview.ListViewItem lvi;
				Leaf l;
				int a = 0;
				while(i.MoveNext()) {
					lvi = (lanvatec.windows.forms.treelistview.ListViewItem)i.Current;
					l = lvi.leaf;
					leaves[a] = l;
					a++;
				}
				// All leaves are added in a single addLeaf call inside the lock.
				MediaLibrary.Tree.addLeaf(leaves,_targetPlaylist);
			} finally {
				System.Threading.Monitor.Exit(MediaLibrary.Tree);
			}
		}
	}
}
