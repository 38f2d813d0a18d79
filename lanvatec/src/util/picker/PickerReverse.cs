/*
 * Keeps a bounded play history with a cursor, like a back and forward list. currentIndex points at
 * the current song and is -1 when the list is empty. previous and next move it one step, and
 * adding a song drops everything after the cursor, appends the song and makes it current.
 */
using System;
using System.Collections;
using lanvatec.collections.tree;

namespace lanvatec.util.picker
{
	/// <summary>
	/// Summary description for PickerReverse.
	/// </summary>
	internal class PickerReverse : IPicker
	{
		private ArrayList listOfLeaves;
		private int currentIndex;
		public PickerReverse()	{
			listOfLeaves = new ArrayList();
			this.currentIndex = -1;
		}		
		public bool hasNext() {
			int intNextIndex = this.currentIndex + 1;
			if(intNextIndex >= listOfLeaves.Count || intNextIndex < 0)
				return false;
			else 
				return true;
		}
		public bool hasPrevious() {
			int intPreviousIndex = this.currentIndex - 1;
			if(intPreviousIndex >= listOfLeaves.Count || intPreviousIndex < 0)
				return false;
			else 
				return true;
		}
		public MP3Item next() {
			MP3Item mp3 = null;
			if(this.hasNext()) {
				this.currentIndex++;
				mp3 = (MP3Item)listOfLeaves[this.currentIndex];
			}
			return mp3;
		}

		public MP3Item previous() {
			MP3Item mp3 = null;
			if(this.hasPrevious()) {
				this.currentIndex--;
				mp3 = (MP3Item)listOfLeaves[this.currentIndex];
			}
			return mp3;
		}
		public void addItem(MP3Item mp3) {						
			if(mp3 != null) {				
				// A song already present is moved to the end instead of appearing twice.
				if(this.listOfLeaves.Contains(mp3)) {
					this.listOfLeaves.Remove(mp3);
				}
				// Example: five songs with the cursor at 1 after two previous calls; indices 2 to
				// 4 are removed and the new song becomes index 2.
				if(this.currentIndex+1 < this.listOfLeaves.Count) {
					this.listOfLeaves.RemoveRange(this.currentIndex+1,this.listOfLeaves.Count-this.currentIndex-1);
				}
				this.listOfLeaves.Add(mp3);
				this.checkHistorySize();
				// Setting the cursor after trimming keeps it in range even when oldest entries
				// were dropped.
				this.currentIndex = this.listOfLeaves.Count-1;
			}
		}
		public void checkHistorySize() {
			if(listOfLeaves.Count > Common.SIZE_OF_HISTORY) {
				this.listOfLeaves.RemoveRange(0,(this.listOfLeaves.Count - Common.SIZE_OF_HISTORY));
			}
		}
		public void removeItem(MP3Item mp3) {					
			if(!this.listOfLeaves.Contains(mp3)) {
				return;
			}
			int index = this.listOfLeaves.IndexOf(mp3);
			this.listOfLeaves.RemoveAt(index);								
			// Removing at or before the cursor shifts it back so it stays on the same song, or on
			// the one before when the current song itself is removed.
			if(this.currentIndex >= index) {
				this.currentIndex--;
			}			
		}
		public void clear() {
			this.listOfLeaves.Clear();
			this.currentIndex = -1;
		}
	}
}
