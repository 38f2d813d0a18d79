using System;
using System.Collections;
using personal.collections.tree;

namespace personal.collections.tree
{

	/// <summary>
	/// Group node in the tree, holding child branches in insertion order and leaves keyed by their
	/// ID. A branch counts as active only when both its own flag and the flag inherited from its
	/// ancestors are set.
	/// </summary>
	[Serializable]
	public class Branch : ITreeItem
	{
		#region Events

		/// <summary>
		/// Handlers are not serialized, so a deserialized branch starts with no subscribers and
		/// every raise checks for null first.
		/// </summary>
		[NonSerialized] private OnAddLeaf OnAddLeafHandler;
		public event OnAddLeaf leafAdded
		{
			add {OnAddLeafHandler += value;}
			remove {OnAddLeafHandler -= value;}
		}

		[NonSerialized] private OnRemoveLeaf OnRemoveLeafHandler;
		public event OnRemoveLeaf leafRemoved
		{
			add 
			{
				OnRemoveLeafHandler += value;
			}
			remove
			{
				OnRemoveLeafHandler -= value;
			}
		}

		[NonSerialized] private OnAddBranch OnAddBranchHandler;
		public event OnAddBranch branchAdded
		{
			add 
			{
				OnAddBranchHandler += value;
			}
			remove
			{
				OnAddBranchHandler -= value;
			}
		}

		[NonSerialized] private OnRemoveBranch OnRemoveBranchHandler;
		public event OnRemoveBranch branchRemoved
		{
			add 
			{
				OnRemoveBranchHandler += value;
			}
			remove
			{
				OnRemoveBranchHandler -= value;
			}
		}

		[NonSerialized] private OnRenameBranch OnRenameBranchHandler;
		public event OnRenameBranch branchRenamed
		{
			add 
			{
				OnRenameBranchHandler += value;
			}
			remove
			{
				OnRenameBranchHandler -= value;
			}
		}

		[NonSerialized] private OnActivateBranch OnActivateBranchHandler;
		public event OnActivateBranch branchActivated
		{
			add 
			{
				OnActivateBranchHandler += value;
			}
			remove
			{
				OnActivateBranchHandler -= value;
			}
		}

		[NonSerialized] private OnDeactivateBranch OnDeactivateBranchHandler;
		public event OnDeactivateBranch branchDeactivated
		{
			add 
			{
				OnDeactivateBranchHandler += value;
			}
			remove
			{
				OnDeactivateBranchHandler -= value;
			}
		}

		#endregion Events


		#region Private/internal Constructors

		/// <summary>
		/// A new branch has no parent yet, so it always starts with inherited state true and counts
		/// as active; the parent's state is applied later by setParent.
		/// </summary>
		public Branch(String name, bool parentStateAffectChildren)
		{
			this._name = name;
			this._branches = new ArrayList();
			this._leaves = new SortedList();
			this._isInternalActive = true;
			this._isInheritedActive = false;

			if (this._parent == null)
			{
				this._isInheritedActive = true;
			}
			else
			{
				this._isInheritedActive = _parent.isActive();
			}

			//Crida als events d'activació.
			if (this._isInheritedActive || !parentStateAffectChildren)
			{
				propagateBranchActivatedEvent(parentStateAffectChildren);
			}
		}

		/// <summary>
		/// Replays add notifications for the existing subtree, for example after handlers have been
		/// attached to a deserialized tree. Child branch events go out before recursing, and each
		/// branch's own leaf event goes out last.
		/// </summary>
		internal void fakeCreation(bool sendBranchEvents, bool sendLeafEvents)
		{
			//Enviem l'esdeveniment de la branca amb els paràmetres corresponents, a tota la branca
			if (sendBranchEvents && this.OnAddBranchHandler != null)
			{
				foreach(Branch b in this._branches)
				{
					this.OnAddBranchHandler(b,this);
				}
			}

			//Fem la invocació recursiva, també a totes les branques.
			foreach(Branch b in this._branches)
			{
				b.fakeCreation(sendBranchEvents, sendLeafEvents);
			}

			//Finalment enviem el missatge de fulles afegides, també a totes les branques.
			if (sendLeafEvents && this.OnAddLeafHandler != null)
			{
				this.OnAddLeafHandler(this._leaves.GetValueList(), this);
			}
		}

		#endregion Private/internal Constructors

		public String Name
		{
			get 
			{
				return _name;
			}
			set
			{
				// Assigning the same name raises no rename event.
				if (value != _name)
				{
					_name = value;
					if (this.OnRenameBranchHandler != null) {this.OnRenameBranchHandler(this);}
				}
			}
		}

		/// <summary>
		/// Re-keys a leaf in the sorted list after its ID changes. The order of the two calls
		/// matters because Add throws if newID is already present.
		/// </summary>
		internal void changeLeafContentID(Leaf l, String oldID, String newID)
		{
			this._leaves.Remove(oldID);
			this._leaves.Add(newID, l);
		}

		public IEnumerator getBranches()
		{
			return this._branches.GetEnumerator();
		}

		public int getBranchesCount()
		{
			return this._branches.Count;
		}

		/// <summary>
		/// With parentStateAffectChildren false, only the branch's own flag counts and ancestors
		/// are ignored.
		/// </summary>
		public bool isActive(bool parentStateAffectChildren)
		{
			if (parentStateAffectChildren)
				return isActive();

			return isInternalActive();
		}

		public bool isActive() //Activat i totes del parer activates
		{
			return (this._isInheritedActive && this._isInternalActive);
		}

		public bool isInternalActive() //Només si el meu pare concret està activat
		{
			return (this._isInternalActive);
		}

		public bool isInheritedActive() //Herència de tota la cadena de pares
		{
			return (this._isInheritedActive);
		}

		/// <summary>
		/// Walks the parent chain, so this is true for any ancestor, not just the direct parent. It
		/// is false for the branch itself.
		/// </summary>
		public bool isChildOf(Branch b)
		{

			bool res = false;

			if (this._parent != null)
			{
				if (this._parent == b)
				{
					res = true;
				}
				else
				{
					res = this._parent.isChildOf(b);
				}
			}

			return res;
		}

		internal void addBranch(Branch b)
		{
			this._branches.Add(b);

			// setParent must run after the add so the child picks up this branch's current active
			// state before the events fire.
			b.setParent(this);

			//Propaguem l'esdeveniment d'afegir la branca i les fulles de la branca a tota la branca.
			propagateBranchAddedEvent(b);
		}

		internal void removeBranch(Branch b)
		{
			this._branches.Remove(b);

			//Propaguem l'esdeveniment d'eliminar la branca i les fulles de la branca a tota la branca.
			propagateBranchRemovedEvent(b);
			b._parent = null;
		}

		internal void activateBranch()
		{
			activateBranch(true); //Per defecte fem que les fulles hereten l'estat.
		}
	
		internal void activateBranch(bool activateChildren)
		{
			// Does nothing if already active, so repeated calls raise no duplicate activation
			// events.
			bool previousState = this._isInternalActive;

			//Si la branca ja estava activada, no fem res.
			if (previousState)
				return;

			this._isInternalActive = true;

			//Propaguem l'esdeveniment a la resta de fills de la branca.
			propagateBranchActivatedEvent(activateChildren);
		}

		internal void deactivateBranch()
		{
			deactivateBranch(true); //Per defecte fem que les fulles hereten l'estat.
		}

		internal void deactivateBranch(bool deactivateChildren)
		{
			bool previousState = this._isInternalActive;

			//Si la branca ja estava desactivada, no fem res.
			if (!previousState)
				return;

			this._isInternalActive = false;

			//Propaguem l'esdeveniment a la resta de fills de la branca.
			propagateBranchDeactivatedEvent(deactivateChildren);
		}

		internal bool hasBranch(Branch b)
		{
			return this._branches.Contains(b);
		}

		#region Propagation

		/// <summary>
		/// Raised on this branch's handlers for b, then recursively on b's handlers for each of b's
		/// children. Each level notifies through its own parent's subscribers.
		/// </summary>
		private void propagateBranchAddedEvent(Branch b)
		{
			if (this.OnAddBranchHandler != null)
			{
				this.OnAddBranchHandler(b,this);
			}

			if (this.OnAddLeafHandler != null)
			{
				this.OnAddLeafHandler(b._leaves.GetValueList(), b);
			}

			foreach(Branch rb in b._branches)
			{
				b.propagateBranchAddedEvent(rb);
			}
		}

		/// <summary>
		/// Order: detach b's leaves, raise the leaf-removed event on b, recurse into the children,
		/// and only then raise branch-removed on this branch. Subscribers therefore see the
		/// contents go before the container.
		/// </summary>
		private void propagateBranchRemovedEvent(Branch b)
		{
			foreach(Leaf l in b._leaves.GetValueList())
			{
				l.removeParent(b);
			}

			if (b.OnRemoveLeafHandler != null)
			{
				b.OnRemoveLeafHandler(b._leaves.GetValueList(), b);
			}

			foreach(Branch rb in b._branches)
			{
				b.propagateBranchRemovedEvent(rb);
			}

			if (this.OnRemoveBranchHandler != null)
			{
				this.OnRemoveBranchHandler(b,this);
			}
		}

		private void propagateBranchActivatedEvent(bool propagateToChildren)
		{
			//Enviem el missatge a la branca actual.
			if (this.OnActivateBranchHandler != null)
			{
				this.OnActivateBranchHandler(this, this._parent);
			}

			// When false, only this branch is notified and the children's inherited flags are left
			// unchanged.
			if (!propagateToChildren)
				return;

			//Propaguem la notificació als fills d'aquesta branca.
			foreach(Branch b in this._branches)
			{
				// Children inherit this branch's whole state, which stays off under an inactive
				// ancestor. Only children that become active raise the event and pass it on; the
				// others' descendants already inherit off from them.
				b._isInheritedActive = this.isActive();
				
				//Si la branca fill té l'estatus actiu, notifiquem també la propagació.
				if (b.isActive())
				{
					b.propagateBranchActivatedEvent(propagateToChildren);
				}
			}
		}

		private void propagateBranchDeactivatedEvent(bool propagateToChildren)
		{
			//Enviem el missatge a la branca actual.
			if (this.OnDeactivateBranchHandler != null)
			{
				this.OnDeactivateBranchHandler(this, this._parent);
			}

			if (!propagateToChildren)
				return;

			//Propaguem la notificació als fills d'aquesta branca.
			foreach(Branch b in this._branches)
			{
				b._isInheritedActive = false;
				
				//Si la branca fill té l'estatus actiu, notifiquem també la propagació.
				if (b._isInternalActive)
				{
					b.propagateBranchDeactivatedEvent(propagateToChildren);
				}
			}
		}

		#endregion

		#region Leaves

		public IEnumerator getLeaves()
		{
			return this._leaves.GetValueList().GetEnumerator();
		}

		public int getLeavesCount()
		{
			return this._leaves.Count;
		}

		public Leaf getLeaf(String leafID)
		{
			Leaf l = null;
			if (this._leaves.Contains(leafID))
			{
				l = (Leaf)this._leaves[leafID];
			}

			return l;
		}

		/// <summary>
		/// Leaves whose ID is already present are skipped silently. The event receives a copy of
		/// only the leaves actually added, and it fires even when that list is empty.
		/// </summary>
		internal void addLeaf(IList leaves)
		{
			ArrayList res = new ArrayList();

			String id;
			foreach(Leaf l in leaves)
			{
				id = l.getID();

				if (!this._leaves.Contains(id))
				{
					this._leaves.Add(id, l);
					l.addParent(this);

					res.Add(l);
				}
			}

			if (this.OnAddLeafHandler != null)
			{
				this.OnAddLeafHandler((IList)res.Clone(), this);
			}
		}

		/// <summary>
		/// IDs that are not present are ignored. The event gets a copy of just the leaves actually
		/// removed.
		/// </summary>
		internal void removeLeaf(IList leaves)
		{
			ArrayList res = new ArrayList();

			String id;
			foreach(Leaf l in leaves)
			{
				id = l.getID();

				if (this._leaves.Contains(id))
				{
					this._leaves.Remove(id);
					l.removeParent(this);

					res.Add(l);
				}
			}

			if (this.OnRemoveLeafHandler != null)
			{
				this.OnRemoveLeafHandler((IList)res.Clone(), this);
			}
		}

		public bool hasLeaf(Leaf l)
		{
			return this._leaves.Contains(l.getID());
		}

		#endregion

		public Branch getParent()
		{
			return this._parent;
		}
		
		/// <summary>
		/// Inherited state takes the parent's full active state, meaning the parent's own flag and
		/// everything it inherited. The branch's own children take its new state in turn.
		/// </summary>
		internal void setParent(Branch parent)
		{
			this._parent = parent;

			//Actualitzem l'estat.
			this._isInheritedActive = parent.isActive();
			// Leaves detached when this branch was removed from another parent get it back.
			foreach(Leaf l in this._leaves.GetValueList())
			{
				l.addParent(this);
			}
			foreach(Branch b in this._branches)
			{
				b.setParent(this);
			}
		}

		private String _name;
		private Branch _parent;
		private IList _branches;
		private SortedList _leaves;
		private bool _isInternalActive;
		private bool _isInheritedActive;
	}
}
