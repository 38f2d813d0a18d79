/*
 * A list row bound to one library leaf, whose text and subitems come from the leaf's MP3Item, one
 * string per entry of Common.LISTVIEW_SHOWN_COLUMNS. The constructor subscribes to the leaf's
 * content events. After that, a tag or state change rewrites the cells and the icon, and an ID
 * change tells ListViewItemFactory to move the item from the old ID to the new one.
 */
using System;
using personal.collections.tree;
using lanvatec.util;
using lanvatec.collections.tree;

namespace lanvatec.windows.forms.treelistview
{
	/// <summary>
	/// Summary description for ListViewItem.
	/// </summary>
	[Serializable()]
	public class ListViewItem : System.Windows.Forms.ListViewItem {
		private Leaf _leaf;

		public ListViewItem(Leaf leaf, int imageIndex) : base("",imageIndex) {
			_leaf = leaf;
			MP3Item mp3item = (MP3Item)leaf.Content;
			string[] tags = this.getMP3Tags(mp3item);
			// The first column becomes the row text; the rest are added as subitems in column
			// order.
			base.Text = tags[0];					
			if(tags.Length>1) {
				for(int i = 1;i<tags.Length;i++) {
					SubItems.Add(tags[i]);
				}
			}			
			leaf.contentChanged += new OnContentChange(contentChanged);
			leaf.contentChangedID += new OnContentChangeID(contentChangedID);			
		}		
		public Leaf leaf {
			get {
				return this._leaf;
			}
		}
		private void contentChanged(Leaf l, ASortable content, int changeType) {			
			MP3Item mp3item = (MP3Item)l.Content;
			string[] tags = this.getMP3Tags(mp3item);			
			try {
				base.Text = tags[0];
			} catch {}					
			// SubItems[i] lines up with tags[i] because SubItems[0] is the row text itself; a null
			// tag leaves its cell unchanged, and errors while setting a cell are ignored.
			if(tags.Length>0) {
				for(int i = 1;i<tags.Length;i++) {
				if(tags[i] != null)
					try {
					SubItems[i].Text = tags[i];
					} catch {}
				}
			}
			try {
			// The icon follows the play state: 0 for not queued and not played, 1 for queued, 2
			// for played; any other state keeps the current icon.
			if(mp3item.state == (int)MP3Item.STATES.NOT_QUEUED_NOT_PLAYED)
				ImageIndex = 0;
			else if(mp3item.state == (int)MP3Item.STATES.QUEUED)
				ImageIndex = 1;
			else if(mp3item.state == (int)MP3Item.STATES.NOT_QUEUED_PLAYED)
				ImageIndex = 2;
			} catch {}
		}
		private void contentChangedID(Leaf l, ASortable content, string oldID) {
			ListViewItemFactory.getInstance().moveItem(oldID,l.getID());
		}
		private string[] getMP3Tags(MP3Item mp3) {
			string[] toReturn = null;
			if(mp3.id3 != null) {
				toReturn = mp3.id3.GetTags(Common.LISTVIEW_SHOWN_COLUMNS);
			} else {
				// Without a tag, every column starts as null and only the non-ID3 columns below
				// get text.
				toReturn = new string[Common.LISTVIEW_SHOWN_COLUMNS.Length];
			}
			for(int i = 0;i<Common.LISTVIEW_SHOWN_COLUMNS.Length;i++) {
				// Column codes at or beyond ID3TAG.Length are not ID3 fields and are filled from
				// the MP3Item; for example, queue position 3 shows "(3)" and 0 shows an empty
				// cell.
				if(Common.LISTVIEW_SHOWN_COLUMNS[i] >= personal.io.fileinfo.mp3.ID3TAG.Length) {
					if(Common.LISTVIEW_SHOWN_COLUMNS[i] == (int)LISTVIEW_COLUMN_NAMES.PLAYCOUNTINDEX) {
						toReturn[i] = mp3.playCount.ToString();
					} else if(Common.LISTVIEW_SHOWN_COLUMNS[i] == (int)LISTVIEW_COLUMN_NAMES.DURATION) {
						toReturn[i] = lanvatec.util.Utilities.formatSongTime(mp3.duration);
					} else if(Common.LISTVIEW_SHOWN_COLUMNS[i] == (int)LISTVIEW_COLUMN_NAMES.QUEUEINDEX) {
						if(mp3.queue != 0)
							toReturn[i] = "(" + mp3.queue + ")";
						else 
							toReturn[i] = "";
					} else if(Common.LISTVIEW_SHOWN_COLUMNS[i] == (int)LISTVIEW_COLUMN_NAMES.FILENAME) {
						toReturn[i] = mp3.name;
					}
				}
			}			
			return toReturn;
		}
	}
}
