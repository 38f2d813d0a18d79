/*
 * Builds the item list of the "Recently Added" generated node by scanning every leaf in the media
 * library and keeping those added within Common.RECENTLY_ADDED_NUMBER_OF_TICKS of now, ordered
 * oldest first by a SortedList keyed on ticks. The list is rebuilt on each getItems call, and hook
 * and unhook subscribe to nothing.
 */
using System;
using personal.collections.tree;
using System.Collections;
using personal.io.filesystemwatcher;
using lanvatec.collections.tree;
using lanvatec.windows.forms;

namespace lanvatec.windows.forms.treelistview
{
	/// <summary>
	/// Summary description for GeneratedRecentlyAddedTreeNode.
	/// </summary>
	internal class GeneratedRecentlyAddedTreeNode : AGeneratedTreeNode {		
		private SortedList recentlyAdded;
		public GeneratedRecentlyAddedTreeNode(int imageIndex) : base("Recently Added",imageIndex) {
		}	   
		public override IEnumerator getItems() {
			recentlyAdded = new SortedList();
			IEnumerator changedLeaves = MediaLibrary.Tree.getLeaves();
			Leaf l;			
			MP3Item mp3;
			long currentTimeTicks, mp3TimeTicks;
			currentTimeTicks = System.DateTime.Now.Ticks;
			while(changedLeaves.MoveNext()) {
				l = (Leaf)changedLeaves.Current;
				mp3 = (MP3Item)l.Content;				
				mp3TimeTicks = mp3.dateAddedDate.Ticks;
				if(currentTimeTicks-mp3TimeTicks < Common.RECENTLY_ADDED_NUMBER_OF_TICKS) {
					while(recentlyAdded.ContainsKey(mp3TimeTicks)) mp3TimeTicks++;
					recentlyAdded.Add(mp3TimeTicks,l);
				}
			}
			GC.Collect(); 
			return recentlyAdded.Values.GetEnumerator();
		}		
		public override void hook() {		
		}
		public override void unhook() {
		}
	}
}
