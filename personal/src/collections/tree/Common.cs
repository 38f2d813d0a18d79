/*
 * List helpers for tree items that report whether they changed anything. addTreeItem adds an item
 * only if it is absent. removeLeaf also detaches the given parent from the leaf before dropping it
 * from the list, so the leaf's parent count stays in step with the lists that hold it.
 */
using System;
using System.Collections;

namespace personal.collections.tree
{
	/// <summary>
	/// Summary description for Common.
	/// </summary>
	internal class Common
	{
		internal static bool addTreeItem(IList list, ITreeItem item)
		{
			bool b = false;
			if (!list.Contains(item))
			{
				b = true;
				list.Add(item);
			}
			return b;
		}

		internal static bool removeBranch(IList list, Branch branch)
		{
			bool b = false;
			if (list.Contains(branch))
			{
				b = true;
				list.Remove(branch);
				branch = null;
			}
			return b;
		}

		internal static bool removeLeaf(IList list, Leaf leaf, Branch parent)
		{
			bool b = false;
			if (list.Contains(leaf))
			{
				b = true;
				leaf.removeParent(parent);
				list.Remove(leaf);
				if (leaf.getParentsCount() == 0)
				{
					leaf = null;
				}
			}
			return b;
		}
	}
}
