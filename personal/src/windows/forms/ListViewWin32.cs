using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using personal.windows.forms;


namespace personal.windows.forms
{
	/// <summary>
	/// Summary description for ListViewWin32.
	/// </summary>
	public class ListViewWin32 : ListView
	{
		#region constantes

		/// <summary>
		/// Sentinel width meaning "fit to content", used by both tables to mark a column with no
		/// fixed width.
		/// </summary>
		public const int AUTORESIZE_COLUMN_WIDTH = -1000;

		#endregion

		#region variables

		/// <summary>
		/// valeurs restreignant la taille des colonnes
		/// </summary>
		private Hashtable restrictionsOnColumnsWidth;
	
		/// <summary>
		/// valeurs caculées pour ne pas restreindre la taille d'une colonne si on la fixe à la
		/// bonne valeur
		/// </summary>
		private Hashtable calculatedColumnsWidth;

		public ListViewWin32()
		{
			restrictionsOnColumnsWidth = new Hashtable();
			calculatedColumnsWidth = new Hashtable();
		}

		#endregion

		#region restriction de taille

		/// <summary>
		/// Call after the user may have resized columns. A width still equal to the last calculated
		/// one goes back to auto-fit. Any other width becomes a restriction that later resizes
		/// keep.
		/// </summary>
		public void checkRestrictionsOnColumnsWidth()
		{
			// si on a calculé la taille des colonnes
			if (calculatedColumnsWidth.Count != 0)
			{
				for (int i = 0; i < Columns.Count; i++)
				{
					// si la colonne n'a pas été restreinte
					if (!restrictionsOnColumnsWidth.Contains(i))
					{
						restrictionsOnColumnsWidth.Add(i, AUTORESIZE_COLUMN_WIDTH);
					}
					// si la taille de colonne n'a pas changé
					if ((Columns[i].Width == (int) calculatedColumnsWidth[i]) && (Columns[i].Width != (int) restrictionsOnColumnsWidth[i]))
					{	
						restrictionsOnColumnsWidth[i] = AUTORESIZE_COLUMN_WIDTH;
					}
					else
					{
						restrictionsOnColumnsWidth[i] = Columns[i].Width;
					}
				}
			}
		}

		/// <summary>
		/// Obtient la taille des colonnes qui on été restreinte
		/// </summary>
		/// <returns></returns>
		public Hashtable getRestrictedColumnsWidth()
		{
			return restrictionsOnColumnsWidth;
		}

		/// <summary>
		/// permet de forcer la taille d'une colonne
		/// </summary>
		/// <param name="columnIndex"></param>
		/// <param name="columnWidth"></param>
		public void setRestrictedColumnsWidth(int columnIndex, int columnWidth)
		{
			if (!restrictionsOnColumnsWidth.Contains(columnIndex))
			{
				restrictionsOnColumnsWidth.Add(columnIndex, AUTORESIZE_COLUMN_WIDTH);
			}
			restrictionsOnColumnsWidth[columnIndex] = columnWidth;
		}
		
		public void setRestrictedColumnsWidth(Hashtable restricted)
		{
			// The table is kept as passed, not copied, so later changes are shared with the
			// caller.
			restrictionsOnColumnsWidth = restricted;
		}

		/// <summary>
		/// enlève les restrictions sur la taille des colonnes
		/// </summary>
		public void clearRestrictionsOnColumnWidth()
		{
			// The keys are copied first: setting a value while enumerating the table's own keys throws.
			IEnumerator enumerator = new ArrayList(restrictionsOnColumnsWidth.Keys).GetEnumerator();
			while (enumerator.MoveNext())
			{
				int index = (int) enumerator.Current;
				restrictionsOnColumnsWidth[index] = AUTORESIZE_COLUMN_WIDTH;
			}
		}

		#endregion

		#region largeur de colonnes

		public void resizeColumns()
		{
			ListViewItem[] items = new ListViewItem[Items.Count];
			Items.CopyTo(items, 0);
			resizeColumns(items, true);
		}
	
		public void resizeColumns(IList items)
		{
			resizeColumns(items, false);
		}

		/// <summary>
		/// With resetSize false, columns can only grow from their current width. With true, they
		/// start from zero and fit the widest header or cell. Example: a header 80 px wide gives
		/// 90, and a cell 100 px wide gives 105.
		/// </summary>
		private void resizeColumns(IList items, bool resetSize)
		{
			int stepSize = 10;
			// prend en compte la largeur de l'image des items
			int imageItemsWidth = 0;
			if ((Items.Count != 0) && (Items[0].ImageIndex != - 1))
			{
				// The first row's image width is used for every row and is added to column 0 only.
				imageItemsWidth = Items[0].ImageList.Images[Items[0].ImageIndex].Width;
			}

			Font font = Font;
			Graphics gfx = this.CreateGraphics();

			int columnsCount = Columns.Count;
			// reset all columns size at zero
			int[] columnsWidth = new int[Columns.Count];
			for (int i = 0; i < columnsCount; i++)
			{
				columnsWidth[i] = Columns[i].Width;
				if (resetSize)
				{
					columnsWidth[i] = 0;
				}
			}

			// prend en compte la largeur des titres de colonnes
			int width;
			for (int i = 0; i < columnsCount; i++)
			{
				SizeF s = gfx.MeasureString(Columns[i].Text.Trim(), font);
				width = (int) s.Width + stepSize;
				if (width > columnsWidth[i])
				{
					columnsWidth[i] = width;
				}
			}

			//prend en compte le texte de chaque ligne du tableau
			foreach (ListViewItem item in items)
			{
				for (int i = 0; i < columnsCount; i++)
				{
					// Cells get half the padding of headers. Each item must have at least as many
					// subitems as there are columns.
					width = (int) gfx.MeasureString(item.SubItems[i].Text.Trim(), font).Width + (stepSize /2);
					if (i == 0)
					{
						width += imageItemsWidth;
					}
					if (width > columnsWidth[i])
					{
						columnsWidth[i] = width;
					}
				}
			}
			gfx.Dispose();

			// redimensionne les colonnes
			for (int i = 0; i < columnsCount; i++)
			{
				if (!calculatedColumnsWidth.Contains(i))
				{
					calculatedColumnsWidth.Add(i, AUTORESIZE_COLUMN_WIDTH);
				}
				calculatedColumnsWidth[i] = columnsWidth[i];
				// A fixed width overrides the measured one, but the measurement is still recorded
				// so checkRestrictionsOnColumnsWidth can compare against it.
				if (!restrictionsOnColumnsWidth.Contains(i) || ((int) restrictionsOnColumnsWidth[i] == AUTORESIZE_COLUMN_WIDTH))
				{
					Columns[i].Width = columnsWidth[i];
				}
				else
				{
					Columns[i].Width = (int) restrictionsOnColumnsWidth[i];
				}
			}
		}

		#endregion
	}
}
