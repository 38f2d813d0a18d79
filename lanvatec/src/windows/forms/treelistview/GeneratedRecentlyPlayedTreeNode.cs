/*
 * Builds the item list of the "Recently Played" generated node from every library leaf last played
 * within Common.RECENTLY_PLAYED_NUMBER_OF_TICKS of now, ordered oldest first by tick key. Between
 * hook and unhook it listens to the MP3 player and sends an update event each time a song ends, so
 * the finished song can show up. The other player callbacks do nothing.
 */
using System;
using personal.collections.tree;
using System.Collections;
using personal.io.filesystemwatcher;
using lanvatec.collections.tree;
using lanvatec.player.mp3;
using System.Windows.Forms;
namespace lanvatec.windows.forms.treelistview
{
	/// <summary>
	/// Summary description for GeneratedRecentlyPlayedTreeNode.
	/// </summary>
	internal class GeneratedRecentlyPlayedTreeNode : AGeneratedTreeNode, IMP3PlayerListener {
		private SortedList recentlyPlayed;
		public GeneratedRecentlyPlayedTreeNode(int imageIndex) : base("Recently Played",imageIndex) {			
		}	   
		public override IEnumerator getItems() {
			recentlyPlayed = new SortedList();
			IEnumerator changedLeaves = MediaLibrary.Tree.getLeaves();
			Leaf l;			
			MP3Item mp3;
			long currentTimeTicks, mp3TimeTicks;
			// Now is read once, so every leaf is measured against the same instant.
			currentTimeTicks = System.DateTime.Now.Ticks;			
			while(changedLeaves.MoveNext()) {
				l = (Leaf)changedLeaves.Current;
				mp3 = (MP3Item)l.Content;				
				mp3TimeTicks = mp3.lastPlayedDate.Ticks;
				if(currentTimeTicks-mp3TimeTicks < Common.RECENTLY_PLAYED_NUMBER_OF_TICKS) {
					recentlyPlayed.Add(mp3TimeTicks,l);
				}
			}			
			GC.Collect();
			return recentlyPlayed.Values.GetEnumerator();
		}
		public void onTimeChanged(string fileName, double position, double duration) {}
		public void onEnded(string fileName) {
			this.sendUpdateEvent();
		}
		public void onLoaded(string fileName) {}
		public void onError(string fileName, string error) {}
		public override void hook() {
			MP3PlayerWrapper.getInstance().registerPlayerListener(this);
		}
		public override void unhook() {
			MP3PlayerWrapper.getInstance().unregisterPlayerListener(this);
		}
	}
}
