/*
 * Keeps one shared cache of list view items keyed by each leaf's ID, so the same leaf maps to the
 * same item object until it is removed or the cache is cleared.
 */
using System.Collections;
using personal.collections.tree;

namespace lanvatec.windows.forms.treelistview
{
		/// <summary>
		/// Summary description for ListViewFactory.
		/// </summary>
		public class ListViewItemFactory
		{
			private static ListViewItemFactory _instance;
			private SortedList _listViewItems;

			private ListViewItemFactory()
			{
				_listViewItems = new SortedList();
			}

			public static ListViewItemFactory getInstance()
			{
				if( _instance == null )
				{
					_instance = new ListViewItemFactory();
				}

				return _instance;
			}

			public void clear()
			{
				this._listViewItems.Clear();
			}

			public ListViewItem getItem( Leaf leaf )
			{
				return this.getItem( leaf, true );
			}



			public ListViewItem getItem( Leaf leaf, bool createIfNotFound )
			{
				string key = leaf.getID();
				// With createIfNotFound false and no cached entry, the indexer below returns null
				// rather than throwing.
				if( createIfNotFound && !this._listViewItems.ContainsKey( key ) )
				{
					ListViewItem listViewItem = new ListViewItem( leaf, 0 );
					_listViewItems.Add( key, listViewItem );
				}

				return (ListViewItem)_listViewItems[ key ];
			}


			public void removeItem( Leaf leaf )
			{
				this._listViewItems.Remove( leaf.getID() );
			}

			/// <summary>
			/// Re-keys a cached item when a leaf's ID changes; Add throws if newKey is already
			/// present.
			/// </summary>
			public void moveItem( string oldKey, string newKey )
			{
				object item = this._listViewItems[ oldKey ];

				this._listViewItems.Remove( oldKey );
				this._listViewItems.Add( newKey, item );
			}
		}
}
