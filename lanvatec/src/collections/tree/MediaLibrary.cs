/*
 * Keeps one process-wide library tree, built on first read from the Playlist type with the single
 * argument "Library". It also counts how many branches in a subtree hold a given leaf, by walking
 * every branch depth-first and adding into one shared counter.
 */
using System;

using personal.collections.tree;

namespace lanvatec.collections.tree
{
	[Serializable()]
	public class MediaLibrary
	{
		#region MEMBERS
		private static Tree _tree = null;
		#endregion MEMBERS

		#region PROPERTIES
		public static Tree Tree
		{
			get
			{
				// The tree is built lazily. Assigning null through the setter makes the next read
				// build a fresh one.
				if (_tree == null) {
					_tree = new Tree(typeof(Playlist), new object[1]{"Library"}, false);
				}
				return _tree;
			}
			set
			{
				_tree = value;
			}
		}
		#endregion PROPERTIES

		#region METHODS
		/// <summary>
		/// The parent itself is counted. A leaf held by the parent and by one grandchild gives 2.
		/// </summary>
		public static int getNumberOfChildsWithLeaf(Leaf leaf, Branch parent)
		{
			int count = 0;
			MediaLibrary.incrementNumberOfChildsWithLeaf(leaf, parent, ref count);
			return count;
		}
		private static void incrementNumberOfChildsWithLeaf(Leaf leaf, Branch branch, ref int count)
		{
			if (branch.hasLeaf(leaf))
			{
				count++;
			}
			
			System.Collections.IEnumerator iterator = branch.getBranches();
			while (iterator.MoveNext())
			{
				Branch childBranch = (Branch)iterator.Current;
				MediaLibrary.incrementNumberOfChildsWithLeaf(leaf, childBranch, ref count);
			}
		}
		#endregion METHODS
	}
}
