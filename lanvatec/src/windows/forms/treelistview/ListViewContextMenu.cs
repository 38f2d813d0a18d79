/*
 * A context menu that remembers the tree node and selected list items it was opened for, so its
 * handlers can read them through the node and items properties.
 */
using System.Windows.Forms;
using System.Drawing;

namespace lanvatec.windows.forms.treelistview
{
	public class ListViewContextMenu : ContextMenu
	{
		private ListView.SelectedListViewItemCollection _items;
		private PlaylistTreeNode _node;

		public ListViewContextMenu()
		{

		}

		public void Show(System.Windows.Forms.Control control, Point pos, PlaylistTreeNode node, ListView.SelectedListViewItemCollection items)
		{
			this._items = items;
			this._node = node;

			base.Show(control, pos);	
		}

		public ListView.SelectedListViewItemCollection items
		{
			get
			{
				return _items;
			}
		}

		public PlaylistTreeNode node
		{
			get
			{
				return _node;
			}
		}
	}
}
