/*
 * Implements IPicker for linear selection play without storing any song: adding and removing do
 * nothing, hasNext and hasPrevious always return false, and next and previous return null. clear
 * empties its two lists of branches and leaves.
 */
using System.Collections;
using personal.io.fileinfo.mp3;
using lanvatec.collections.tree;

namespace lanvatec.util.picker
{
	/// <summary>
	/// Summary description for PickerLinear.
	/// </summary>
	internal class PickerLinear : IPicker
	{		
		private ArrayList listOfBranches;
		private ArrayList listOfLeavesInBranch;

		public PickerLinear()	{
			listOfBranches = new ArrayList();
			listOfLeavesInBranch = new ArrayList();
		}		
		public bool hasNext() {
			return false;
		}
		public bool hasPrevious() { 
			return false;
		}
		public MP3Item next() {
			return null;
		}

		public MP3Item previous() {
			return null;
		}
		public void addItem(MP3Item mp3) {						
	
		}
		public void removeItem(MP3Item mp3) {					
		
		}				
		public void clear() {
			this.listOfBranches.Clear();			
			this.listOfLeavesInBranch.Clear();			
		}
	}
}
