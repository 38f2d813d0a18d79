/*
 * Orders tree list view rows by one displayed column. The column index is mapped through
 * Common.LISTVIEW_SHOWN_COLUMNS to a field number. Compare reads that field from the MP3Item in
 * each row's leaf and compares tag text, play count, duration, queue position or file name. The
 * sort order sets a multiplier of 1, -1 or 0 that flips or cancels every result, and blank text
 * and unqueued items go last in either direction.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using lanvatec.collections.tree;

namespace lanvatec.windows.forms.treelistview
{
	public class ListViewItemComparer : IComparer
	{
		private SortOrder _sortOrder;
		private int _sortOrderMultiplier;
		/// <summary>
		/// Starts at -1 so the first columnIndex assignment always differs and sets _field. While
		/// _field stays -1, no case matches and Compare returns 0.
		/// </summary>
		private int _columnIndex = -1;
		private int _field = -1;

		public ListViewItemComparer()
		{
			columnIndex = 0;
			sortOrder = SortOrder.Ascending;
		}

		public ListViewItemComparer(int columnIndex, SortOrder type)
		{
			this.columnIndex = columnIndex;
			sortOrder = type;
		}
		
		public SortOrder sortOrder
		{
			get
			{
				return _sortOrder;
			}
			set
			{
				// _sortOrder starts as SortOrder.None with multiplier 0, so setting None changes
				// nothing and keeps the two consistent. With None, every comparison ends as 0.
				if (_sortOrder != value)
				{
					_sortOrder = value;
					if (_sortOrder == SortOrder.Ascending)
					{
						_sortOrderMultiplier = 1;
					}
					else if (_sortOrder == SortOrder.Descending)
					{
						_sortOrderMultiplier = -1;
					}
					else
					{
						_sortOrderMultiplier = 0;
					}
				}
			}
		}

		public int columnIndex
		{
			get
			{
				return _columnIndex;
			}
			set
			{
				if (_columnIndex != value)
				{
					_columnIndex = value;
					// The field is looked up only when the column changes, so Compare does no
					// mapping per call.
					_field = Common.LISTVIEW_SHOWN_COLUMNS[columnIndex];
				}
			}
		}
		
		
		/// <summary>
		/// If either argument is null the result is 0. Otherwise both must be treelistview
		/// ListViewItems whose leaf content is an MP3Item, or the casts throw.
		/// </summary>
		public int Compare(Object x, Object y)
		{
			int result = 0;
			// Only compare if both items are not null
			if ((x != null) && (y != null))
			{
				// Get the key strings to compare
				MP3Item item1, item2;
				item1 = (MP3Item)((ListViewItem)x).leaf.Content;
				item2 = (MP3Item)((ListViewItem)y).leaf.Content;
				string x1 = null, y1 = null;

				
				switch(_field)
				{
					case 0:
						x1 = item1.id3.Artist;
						y1 = item2.id3.Artist;
						result = stringCompare(x1, y1);
						break;
					case 1:
						x1 = item1.id3.Title;
						y1 = item2.id3.Title;
						result = stringCompare(x1, y1);
						break;
					case 2:
						x1 = item1.id3.Album;
						y1 = item2.id3.Album;
						result = stringCompare(x1, y1);
						break;
					case 3:
						x1 = item1.id3.Year;
						y1 = item2.id3.Year;
						result = stringCompare(x1, y1);
						break;
					case 4:
						x1 = item1.id3.Comment;
						y1 = item2.id3.Comment;
						result = stringCompare(x1, y1);
						break;
					case 5:
						x1 = item1.id3.Composer;
						y1 = item2.id3.Composer;
						result = stringCompare(x1, y1);
						break;
					case 6:
						x1 = item1.id3.Copyright;
						y1 = item2.id3.Copyright;
						result = stringCompare(x1, y1);
						break;
					case 7:
						x1 = item1.id3.EncodedBy;
						y1 = item2.id3.EncodedBy;
						result = stringCompare(x1, y1);
						break;
					case 8:
						x1 = item1.id3.Genre;
						y1 = item2.id3.Genre;
						result = stringCompare(x1, y1);
						break;
					case 9:
						x1 = item1.id3.Lyrics;
						y1 = item2.id3.Lyrics;
						result = stringCompare(x1, y1);
						break;
					case 10:
						x1 = item1.id3.OriginalArtist;
						y1 = item2.id3.OriginalArtist;
						result = stringCompare(x1, y1);
						break;
					case 11:
						x1 = item1.id3.TrackNumber;
						y1 = item2.id3.TrackNumber;
						result = stringCompare(x1, y1);
						break;
					case 12:
						x1 = item1.id3.URL;
						y1 = item2.id3.URL;
						result = stringCompare(x1, y1);
						break;
					case (int)LISTVIEW_COLUMN_NAMES.PLAYCOUNTINDEX:
						result = item1.playCount - item2.playCount;
						break;
					case (int)LISTVIEW_COLUMN_NAMES.DURATION:
						// Scaled to thousandths before truncation, so durations 2.5 and 2.4996
						// give (int)0.4 = 0 and count as equal.
						result = (int)((item1.duration - item2.duration) * 1000);
						break;
					case (int)LISTVIEW_COLUMN_NAMES.QUEUEINDEX:
						// Unqueued (0) items go after queued ones in both directions. For example,
						// with Descending, item1.queue 0 and item2.queue 3, the result is -1 here,
						// times -1 below, which is 1, so item1 comes later.
						if (item1.queue == item2.queue)
						{
							result = 0;
						}
						else if (item1.queue == 0)
						{
							result = _sortOrderMultiplier;
						}
						else if (item2.queue == 0)
						{
							result = -_sortOrderMultiplier;
						}
						else
						{
							result = item1.queue - item2.queue;
						}
						break;
					case (int)LISTVIEW_COLUMN_NAMES.FILENAME:
						x1 = item1.name;
						y1 = item2.name;
						result = stringCompare(x1, y1);
						break;
				}
				
				// Flips ascending results for a descending sort. The blank and unqueued branches
				// return the multiplier, so multiplying again always gives a fixed +1 or -1.
				result = result * _sortOrderMultiplier;
			}
			return result;
		}

		private int stringCompare(string x, string y)
		{
			// A null or empty value returns the multiplier, which Compare multiplies again, so
			// blanks land last in either sort direction. Two blanks are equal.
			if ((x == null || x.Length == 0) && (y == null || y.Length == 0))
			{
				return 0;
			}
			else if (x == null || x.Length == 0)
			{
				return _sortOrderMultiplier;
			}
			else if (y == null ||  y.Length == 0)
			{
				return -_sortOrderMultiplier;
			}
			// String.Compare with two arguments is culture-sensitive and case-sensitive.
			return String.Compare(x, y);
		}
	}
}
