namespace lanvatec.windows.forms.treelistview
{
	/// <summary>
	/// Summary description for TreeListView_Common.
	/// </summary>
	public class TreeListView_Common
	{
		// Treeview node number
		public const int TREEVIEW_ROOT_NODE					= 0;
		/// <summary>
		/// Playlist node indices below the root; the default playlist shares 0 with
		/// TREEVIEW_ROOT_NODE.
		/// </summary>
		public const int TREEVIEW_PLAYLIST_DEFAULT			= 0;
		public const int TREEVIEW_PLAYLIST_QUEUE			= 1;
		public const int TREEVIEW_PLAYLIST_RECENTLY_ADDED	= 2;
		public const int TREEVIEW_PLAYLIST_RECENTLY_PLAYED	= 3;
		public const int TREEVIEW_PLAYLIST_FAVORITES		= 4;

		// Listview songs state
		public const int LISTVIEW_MP3ITEM_VALID				= 0;
		public const int LISTVIEW_MP3ITEM_CORRUPTED			= 1;
		public const int LISTVIEW_MP3ITEM_MISSING			= 2;
	}

	/// <summary>
	/// Column indexes past the ID3TAG fields, as in Common.LISTVIEW_SHOWN_COLUMNS.
	/// </summary>
	public enum LISTVIEW_COLUMN_NAMES { PLAYCOUNTINDEX = 13, DURATION, QUEUEINDEX, FILENAME }
}
