using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using lanvatec.collections.tree;

namespace lanvatec.threading
{
	/// <summary>
	/// Summary description for RemoveLeavesFromPlaylist.
	/// 
	/// This class is used when removing songs from the musiclib.
	/// </summary>
	public class RemoveLeavesFromPlaylist : AThread
	{
		private IList _listOfItemsToRemove;

		public RemoveLeavesFromPlaylist( IList listOfItemsToRemove, string threadName ) : base( threadName )
		{
			this._listOfItemsToRemove = listOfItemsToRemove;
		}

		#region Override methods from AThread
		protected override void performThreadAction()
		{
			lock( MediaLibrary.Tree )
			{
				// The lock on the tree keeps other users of the tree out while the leaves are
				// removed.
				Control.CheckForIllegalCrossThreadCalls = false;

				Control.CheckForIllegalCrossThreadCalls = true;
				// Runs on a background thread while cross-thread checks are enabled.
				MediaLibrary.Tree.removeLeaf( _listOfItemsToRemove );
			}
		}
		#endregion
	}
}
