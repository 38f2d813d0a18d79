namespace lanvatec.windows.forms.treelistview {

	/// <summary>
	/// Represents a method that will handle updating the tree node
	/// </summary>
	public delegate void onUpdateNeeded(AGeneratedTreeNode node);
}
