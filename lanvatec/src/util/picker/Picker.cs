/*
 * Chooses the next song to play from several sources and keeps those sources in step with the
 * media library tree. On next, the order is: an optional replay from history, then the user queue,
 * then the current selection (random or linear) in selection mode, and otherwise a random pick
 * among leaves of active branches. Each choice is appended to the reverse history, which previous
 * walks back through. hook subscribes to the tree's cleared event and the root branch's events and
 * seeds the random picker from the root. The handlers then add or remove songs as branches are
 * added, removed, activated or deactivated and as a leaf's content changes.
 */
using System.Collections;
using personal.collections.tree;
using lanvatec.collections.tree;

namespace lanvatec.util.picker
{
	/// <summary>
	/// Summary description for Picker.
	/// </summary>	
	public class Picker	{
		/// <summary>
		/// Random or linear picking is only consulted in selection mode.
		/// </summary>
		private bool _isRandom;		
		private bool _selectionMode;

		private PickerRandom _pickerRandom;
		private PickerRandom _pickerRandomSelection;
		private PickerLinear _pickerLinearSelection;
		private PickerReverse _pickerReverse;
		private PickerUser _pickerUser;

		internal Picker() {
			_pickerRandom = new PickerRandom();
			_pickerRandomSelection = new PickerRandom();
			_pickerLinearSelection = new PickerLinear();						
			_pickerReverse = new PickerReverse();
			_pickerUser = new PickerUser();
			// hook() runs last so the sub-pickers exist before leaves from the tree are added to
			// them.
			_isRandom = true;	
			_selectionMode = false;
			hook();
		}
		public void hookToQueue(IPickerUserListener listener) {			
			_pickerUser.queueChanged += new onQueueChanged(listener.onQueueChanged);			
		}
		public void unhookFromQueue(IPickerUserListener listener) {
			_pickerUser.queueChanged -= new onQueueChanged(listener.onQueueChanged);
		}
		public bool isRandom {
			get {
				return this._isRandom;
			}
			set {
				this._isRandom = value;
			}
		}
		public bool selectionMode {
			get {
			return this._selectionMode;
			} 
			set {
				this._selectionMode = value;
			}
		}

		public void setSelection(IList leaves) {
			this.setSelection(leaves.GetEnumerator());
		}
		/// <summary>
		/// Replaces the contents of both selection pickers; every element must be a Leaf whose
		/// Content is an MP3Item.
		/// </summary>
		public void setSelection(IEnumerator leaves) {
			_pickerRandomSelection.clear();
			_pickerLinearSelection.clear();
			Leaf leaf = null;
			MP3Item mp3 = null;
			while(leaves.MoveNext()) {
				leaf = (Leaf)leaves.Current;
				mp3 = (MP3Item)leaf.Content;
				_pickerRandomSelection.addItem(mp3);
				_pickerLinearSelection.addItem(mp3);
			}
		}
		internal MP3Item next() {
			return this.next(false);
		}
		/// <summary>
		/// With the flag set and a song after the current history position, that song is replayed
		/// and history is left as it is. Otherwise the next source is asked, and the chosen song is
		/// added to history, which moves the history cursor to the end; PickerReverse ignores a
		/// null result.
		/// </summary>
		internal MP3Item next(bool forceNextOnReverseIfPossible) {
			MP3Item mp3 = null;
			if(forceNextOnReverseIfPossible && _pickerReverse.hasNext()) {
				mp3 = _pickerReverse.next();
			} else { 
				if(_pickerUser.hasNext()) {
					mp3 = _pickerUser.next();
				} else if(this._selectionMode) {
					if(this._isRandom)
						mp3 = _pickerRandomSelection.next();
					else
						mp3 = _pickerLinearSelection.next();
				} else {
					mp3 = _pickerRandom.next();
				}
				_pickerReverse.addItem(mp3);				
			}
			return mp3;
		}
		/// <summary>
		/// Records a song chosen elsewhere in the history, so previous can return to it; null is
		/// ignored.
		/// </summary>
		internal void next(MP3Item mp3) {			
			if(mp3 != null) {
				_pickerReverse.addItem(mp3);
			}
		}
		internal MP3Item previous() {
			return _pickerReverse.previous();
		}		
		internal void queue(MP3Item mp3) {
			_pickerUser.addItem(mp3);
		}
		internal void unqueue(MP3Item mp3) {
			_pickerUser.removeItem(mp3);
		}

		/// <summary>
		/// Only active branches contribute; each leaf gets a content-change handler so that later
		/// state changes can add it to or drop it from random picking.
		/// </summary>
		private void addLeavesFromBranch(Branch b) {
			if(b.isActive(Common.PARENT_ACTIVE_STATE_AFFECTS_CHILDREN)) {
				IEnumerator leaves = b.getLeaves();
				Leaf l = null;
				MP3Item mp3 = null;
				while(leaves.MoveNext()) {
					l = (Leaf)leaves.Current;
					mp3 = (MP3Item)l.Content;
					hook(l);
					_pickerRandom.addItem(mp3);
				}
			}
		}
		private void removeLeavesFromBranch(Branch b) {
			// Acts only when the branch is inactive, so for an active branch, for example an
			// active root in unhook(), it changes nothing.
			if(!b.isActive(Common.PARENT_ACTIVE_STATE_AFFECTS_CHILDREN)) {
				IEnumerator leaves = b.getLeaves();
				Leaf l = null;
				MP3Item mp3 = null;
				while(leaves.MoveNext()) {
					l = (Leaf)leaves.Current;
					mp3 = (MP3Item)l.Content;
					// A leaf that is still under another active branch stays available for random
					// picking.
					if(!l.hasActiveParent()) {
						_pickerRandom.removeItem(mp3);
					}
					// A leaf with no parents left is gone from the library, so it is removed from
					// every picker and its handler is detached.
					if(l.getParentsCount() == 0) {
						unhook(l);
						_pickerReverse.removeItem(mp3);
						_pickerUser.removeItem(mp3);
						_pickerRandomSelection.removeItem(mp3);
						_pickerLinearSelection.removeItem(mp3);
					}			
				}
			}
		}
		private void branchAdded(Branch b, Branch parent) {
			hook(b);
			this.addLeavesFromBranch(b);			
		}
		private void branchRemoved(Branch b, Branch parent) {
			unhook(b);
			this.removeLeavesFromBranch(b);
		}
		private void leafAdded(IList leaves, Branch parent) {
			if(parent.isActive(Common.PARENT_ACTIVE_STATE_AFFECTS_CHILDREN)) {
				foreach(Leaf l in leaves) {
					hook(l);
					_pickerRandom.addItem((MP3Item)l.Content);
				}
			}
		}
		private void leafRemoved(IList leaves, Branch parent) {			
			MP3Item mp3;
			foreach(Leaf l in leaves) {
				mp3 = (MP3Item)l.Content;
				if(!l.hasActiveParent()) {
					_pickerRandom.removeItem(mp3);
				}
				if(l.getParentsCount() == 0) {
					unhook(l);
					_pickerReverse.removeItem(mp3);
					_pickerUser.removeItem(mp3);
					_pickerRandomSelection.removeItem(mp3);
					_pickerLinearSelection.removeItem(mp3);
				}			
			}
		}
		private void branchActivated(Branch b, Branch parent) {
			this.addLeavesFromBranch(b);
		}
		private void branchDeactivated(Branch b, Branch parent) {			
			this.removeLeavesFromBranch(b);
		}				
		private void cleared() {
			this._pickerRandom.clear();
			this._pickerRandomSelection.clear();
			this._pickerLinearSelection.clear();
			this._pickerReverse.clear();
			this._pickerUser.clear();
			// hook() subscribes to cleared again, with the new root.
			MediaLibrary.Tree.cleared -= new OnCleared(cleared);
			hook();
		}
		/*
		 * Events handling
		 */		
		//Handling Tree events
		public void hook() {			
			MediaLibrary.Tree.cleared += new OnCleared(cleared);
			Branch root = MediaLibrary.Tree.getRoot();
			/*
			 * We'll add all leaves from the root branch to all Pickers, since all played songs should be added
			 * to previous/next
			 */			
			addLeavesFromBranch(root);
			/*
			 * We need to be aware of any item added to this branch, so we hook all its events
			 * But since we're attaching the pickers to the branch after having fetched the items from the branch
			 * we won't be re-adding the same song twice.
			 */
			hook(root);			
		}
		public void unhook() {
			// Mirrors hook(): drops the cleared handler, removes the root's leaves when the root
			// is inactive, and detaches from the root's events.
			MediaLibrary.Tree.cleared -= new OnCleared(cleared);
			Branch root = MediaLibrary.Tree.getRoot();
			removeLeavesFromBranch(root);
			unhook(root);
		}
		private void leafContentChanged(Leaf l, ASortable content, int changeType) {
			MP3Item mp3 = (MP3Item)content;			
			// Only a song in the not-queued-not-played state returns to random picking, and only
			// if some parent is active; any other state removes it from the random and selection
			// pickers. An ID change is ignored in both cases.
			if(mp3.state == (int)MP3Item.STATES.NOT_QUEUED_NOT_PLAYED && changeType != (int)ChangeTypes.IDChange) {
				if(l.hasActiveParent()) {
					_pickerRandom.addItem(mp3);
				}
			} else if(changeType != (int)ChangeTypes.IDChange) {
				_pickerRandom.removeItem(mp3);								
				_pickerRandomSelection.removeItem(mp3);								
				_pickerLinearSelection.removeItem(mp3);								
			}
		}
		private void hook(Branch b) {
			// Every subscription here has a matching removal in unhook(Branch), so a branch can be
			// detached completely.
			b.branchActivated += new OnActivateBranch(branchActivated);
			b.branchDeactivated += new OnDeactivateBranch(branchDeactivated);			
			b.branchAdded += new OnAddBranch(branchAdded);
			b.branchRemoved += new OnRemoveBranch(branchRemoved);						
			b.leafAdded += new OnAddLeaf(leafAdded);
			b.leafRemoved += new OnRemoveLeaf(leafRemoved);
		}		
		private void hook(Leaf l) {
			// A leaf can come through several branches, or the same branch activated again.
			l.contentChanged -= new OnContentChange(leafContentChanged);
			l.contentChanged += new OnContentChange(leafContentChanged);
		}
		private void unhook(Branch b) {		
			b.branchActivated -= new OnActivateBranch(branchActivated);
			b.branchDeactivated -= new OnDeactivateBranch(branchDeactivated);
			b.branchAdded -= new OnAddBranch(branchAdded);
			b.branchRemoved -= new OnRemoveBranch(branchRemoved);	
			b.leafAdded -= new OnAddLeaf(leafAdded);
			b.leafRemoved -= new OnRemoveLeaf(leafRemoved);
		}
		private void unhook(Leaf l) {
			l.contentChanged -= new OnContentChange(leafContentChanged);
		}		
	}
}
