/*
 * Wraps an ASortable content in a named tree node that tracks every branch holding it. Its ID is
 * the content's ID, so a change of content ID is a change of the leaf's key. The constructor
 * subscribes to the content's events and re-raises them as contentChanged and contentChangedID,
 * passing the leaf along so the Tree can find and rekey it. hasActiveParent lets callers tell
 * whether any holding branch is active.
 */
using System;
using System.Collections;

namespace personal.collections.tree
{
	[Serializable]
	public class Leaf: ITreeItem
	{
		#region attribs

		/// <summary>
		/// Both events are excluded from serialization, so a deserialized leaf starts with no
		/// subscribers and the Tree must subscribe again.
		/// </summary>
		[field: NonSerialized]
		public event OnContentChange contentChanged;
		[field: NonSerialized]
		public event OnContentChangeID contentChangedID;
		private string _name;
		private ASortable _content;
		/// <summary>
		/// 
		/// contains every branches with the leaf
		/// </summary>
		private IList _parents;

		#endregion attribs 

		#region constructors

		/// <summary>
		/// content must be non-null, because its events are subscribed here; a null content throws
		/// when the handlers are attached.
		/// </summary>
		public Leaf(string name, ASortable content)
		{
			_name = name;
			_content = content;
			_parents = new ArrayList();
			_content.changed += new OnChange(content_changed);
            _content.changedID += new OnChangeID(content_changedID);
		}

		#endregion constructors

		#region events

		/// <summary>
		/// the content has changed
		/// </summary>
		/// <param name="content"></param>
		public void content_changed(ASortable content)
		{
			if (contentChanged != null)
			{
				contentChanged(this, content, 0);
			}
		}
		/// <summary>
		/// ASortable raises changed with two arguments, so this two-argument overload is the one
		/// bound in the constructor; the one-argument overload always reports type 0.
		/// </summary>
		public void content_changed(ASortable content, int changeType)
		{
			if (contentChanged != null)
			{
                contentChanged(this, content, changeType);
			}
		}

		/// <summary>
		/// the ID of the content has changed
		/// </summary>
		/// <param name="content"></param>
		public void content_changedID(ASortable content, string oldID)
		{
			if (contentChangedID != null)
			{
				contentChangedID(this, content, oldID);
			}
		}

		#endregion events

		#region variables management

		#region parents management

		internal void addParent(Branch parent)
		{
			if (!_parents.Contains(parent))
			{
				_parents.Add(parent);
			}
		}

		internal void removeParent(Branch parent)
		{
			_parents.Remove(parent);
		}

		internal bool hasParent(Branch parent)
		{
			return _parents.Contains(parent);
		}

		/// <summary>
		/// Stops at the first active parent; with no parents it returns false.
		/// </summary>
		public bool hasActiveParent()
		{
			IEnumerator enumerator = _parents.GetEnumerator();
			
			bool has = false;
			while (!has && enumerator.MoveNext())
			{
				has = has || ((Branch) enumerator.Current).isActive();
			}
			return has;
		}

		internal IEnumerator getParents()
		{
			return _parents.GetEnumerator();
		}

		public int getParentsCount()
		{
			return _parents.Count;
		}

		#endregion parents management
	
		public ASortable Content
		{
			get {return _content;}
		}

		public string getID()
		{
			return _content.getID();
		}

		public string Name
		{
			get{return _name;}
			set{_name = value;}
		}	

		#endregion variables management
	}
}
