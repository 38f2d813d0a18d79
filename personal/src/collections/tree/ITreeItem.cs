namespace personal.collections.tree
{
	/// <summary>
	/// Marks the parts of a tree: Tree, Branch and Leaf.
	/// </summary>
	public interface ITreeItem
	{
	}
}
