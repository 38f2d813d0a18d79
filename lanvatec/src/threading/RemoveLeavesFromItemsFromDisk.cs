using System.IO;
using System.Collections;

using lanvatec.windows.forms.treelistview;
using lanvatec.collections.tree;

using personal.io.fileinfo.mp3;
using personal.collections.tree;

namespace lanvatec.threading
{
	/// <summary>
	/// Summary description for RemoveLeavesFromItemsFromDisk.
	/// </summary>
	public class RemoveLeavesFromItemsFromDisk : AThread
	{
		private System.Collections.IList			_listOfItemsToRemove;

		public RemoveLeavesFromItemsFromDisk(System.Collections.IList listOfItemsToRemove, string threadName) : base(threadName)
		{
			_listOfItemsToRemove = listOfItemsToRemove;
		}


		/// <summary>
		/// The files are deleted, then their leaves are removed from the tree. Every item must be a
		/// ListViewItem whose leaf content is an MP3Item, or the cast throws. An exception from
		/// File.Delete stops the rest of the list.
		/// </summary>
		protected override void performThreadAction()
		{
			ArrayList leaves = new ArrayList();
			foreach(ListViewItem item in _listOfItemsToRemove)
			{
				Leaf leaf = item.leaf;

				MP3Item song = (MP3Item)leaf.Content;

				System.IO.File.Delete(song.filePath);
				leaves.Add(leaf);
			}
			lock(MediaLibrary.Tree)
			{
				MediaLibrary.Tree.removeLeaf(leaves);
			}
		}
	}
}
