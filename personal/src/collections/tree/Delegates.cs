/*
 * Declares the callback signatures for a tree of branches and leaves. Leaf content changes carry
 * either a change type code or the previous ID. Branches report activation, addition, removal,
 * deactivation and renaming. Leaves are added and removed as lists under a parent, and clearing
 * the tree is signalled separately.
 */
using System.Collections.Generic;
using System.Collections;

namespace personal.collections.tree {
    public delegate void OnContentChange(Leaf l, ASortable content, int changeType);
    public delegate void OnContentChangeID(Leaf l, ASortable content, string oldID);

    public delegate void OnActivateBranch(Branch b, Branch parent);
    public delegate void OnAddBranch(Branch b, Branch parent);
    public delegate void OnRemoveBranch(Branch b, Branch parent);
    public delegate void OnDeactivateBranch(Branch b, Branch parent);
    public delegate void OnRenameBranch(Branch b);

    public delegate void OnAddLeaf(IList l, Branch parent);
    public delegate void OnRemoveLeaf(IList l, Branch parent);

    public delegate void OnCleared();

    /// <summary>
    /// Internal forms of the content callbacks, with no leaf argument.
    /// </summary>
    internal delegate void OnChange(ASortable content, int changeType);
    internal delegate void OnChangeID(ASortable content, string oldID);
}
