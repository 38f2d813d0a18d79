/*
 * Presents the picker's queue as a tree node: while hooked, each queue change rebuilds a list of
 * leaves ordered by queue position and signals an update.
 */
using System.Collections;

using lanvatec.player.mp3;
using lanvatec.collections.tree;
using lanvatec.util.picker;

namespace lanvatec.windows.forms.treelistview
{
	/// <summary>
	/// Summary description for GeneratedQueuedTreeNode.
	/// </summary>
	internal class GeneratedQueuedTreeNode : AGeneratedTreeNode, IPickerUserListener
	{
		private SortedList queuedList;

		public GeneratedQueuedTreeNode( int imageIndex ) : base( "Queued", imageIndex )
		{
			this.queuedList = new SortedList();
		}

		public override void hook()
		{
			// Add the queue listener 
			PickerManager.getInstance().picker.hookToQueue( this );
		}

		public override void unhook()
		{
			// Remove the queue listener 
			PickerManager.getInstance().picker.unhookFromQueue( this );
		}


		public override System.Collections.IEnumerator getItems()
		{
			return this.queuedList.GetValueList().GetEnumerator();
		}


		#region IPickerUserListener implementation
		public void onQueueChanged( IList leaves )
		{
			this.queuedList.Clear();

			foreach( MP3Item mp3 in leaves )
			{
				// Only items with a positive queue value are kept; SortedList orders them
				// ascending by that value, and two items with the same queue value would make Add
				// throw.
				if( mp3.queue > 0 )
					queuedList.Add( mp3.queue, MediaLibrary.Tree.getLeaf( mp3.filePath ) );
			}

			this.sendUpdateEvent();
		}
		#endregion
	}
}
