/*
 * Adds a list of file paths to a playlist branch of the media library while holding the tree's
 * monitor for the whole run. A path already in the tree reuses its leaf. Otherwise a new item is
 * built, its ID3v1 and ID3v2 tags are read only for ".mp3" files, its duration is asked from the
 * player, and both tags are merged into its id3.
 */
using System;
using System.Collections;
using System.Threading;

using lanvatec.collections.tree;

using lanvatec.windows.forms.treelistview;

using personal.collections.tree;
using lanvatec.io.fileinfo.mp3;
using personal.io.fileinfo.mp3;

using lanvatec.player.mp3;


namespace lanvatec.threading
{
	/// <summary>
	/// Summary description for AddLeavesFromFileToPlaylist.
	/// </summary>
	public class AddLeavesFromFileToPlaylist : AThread
	{
		private IList					_listOfFilesToAdd;		
		private Branch					_targetPlaylist;
		
		private int NUMBER_OF_ITEMS_IN_BATCH = 100;

		public AddLeavesFromFileToPlaylist(IList listOfFilesToAdd, Branch targetPlaylist, string threadName) : base(threadName)
		{
			_listOfFilesToAdd = listOfFilesToAdd;
			_targetPlaylist = targetPlaylist;
		}

		public AddLeavesFromFileToPlaylist(IList listOfFilesToAdd, Branch targetPlaylist, string threadName, int number_of_items_in_batch) : this(listOfFilesToAdd, targetPlaylist, threadName)
		{
			NUMBER_OF_ITEMS_IN_BATCH = number_of_items_in_batch;
		}

		protected override void performThreadAction()
		{
			System.Threading.Monitor.Enter(MediaLibrary.Tree);
			try
			{
				Leaf leaf;
				MP3Item mp3Item;
				ArrayList list = new ArrayList();

				foreach(string filePath in _listOfFilesToAdd)
				{
					leaf = MediaLibrary.Tree.getLeaf(filePath);

					// If the leaf was not found
					if(leaf == null)
					{							
						mp3Item = new MP3Item(filePath);			
						leaf = new Leaf(filePath, mp3Item);
						if(mp3Item.fileExtension.ToLower().Equals(".mp3"))
						{
							ID3TAGOperationWrapper.getInstance().readID3v1TAG(mp3Item);
							ID3TAGOperationWrapper.getInstance().readID3v2TAG(mp3Item);
						}
						mp3Item.duration = MP3PlayerWrapper.getInstance().getDuration(mp3Item.filePath);				
						mp3Item.id3 = new personal.io.fileinfo.mp3.ID3TAG(mp3Item.id3v1, mp3Item.id3v2);
					}
								
					list.Add(leaf);

					// With 250 paths and batches of 100, addLeaf gets 100, then 100, then 50
					// below; with 200 paths the final call gets an empty list. A batch size of
					// zero or less never matches, so all leaves go in the final call.
					if(list.Count == NUMBER_OF_ITEMS_IN_BATCH)
					{						
						MediaLibrary.Tree.addLeaf(list, _targetPlaylist);
						list.Clear();
					}
				}

				MediaLibrary.Tree.addLeaf(list, _targetPlaylist);
			}
			finally
			{
				System.Threading.Monitor.Exit(MediaLibrary.Tree);
			}
		}
	}
}
