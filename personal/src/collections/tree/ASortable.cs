/*
 * Base class for items kept in the tree, carrying a string ID and two events that the owning Leaf
 * subscribes to. setID raises changedID with the previous ID so listeners can rekey the item.
 * sendChangedEvent raises changed with a change type, which is 0 when none is given. The ID is
 * written to and read back from serialization data under the name "id".
 */
using System;
using System.Runtime.Serialization;

namespace personal.collections.tree
{
	[Serializable]
	public abstract class ASortable
	{
		#region attributes

		#region event

		internal event OnChange changed;
		internal event OnChangeID changedID;

		#endregion event

		private string _id;

		#endregion attributes

		#region constructors

		public ASortable(string id)
		{
			_id = id;
		}

		public ASortable(SerializationInfo info, StreamingContext ctxt)
		{
			_id = info.GetString("id");
		}

		#endregion constructors

		#region serialization

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			info.AddValue("id", _id);
		}

		#endregion serialization

		#region gestion des variables

		public string getID()
		{
			return _id;
		}

		protected void setID(string id)
		{
			// The old ID is kept before overwriting, so handlers get the previous key while getID
			// already returns the new one.
			string oldID = _id;
			_id = id;
			if (changedID != null)
			{
				changedID(this, oldID);
			}
		}

		#endregion gestion des variables

		#region notifications

		protected void sendChangedEvent()
		{
			if (changed != null)
			{
				changed(this, 0);
			}
		}

		protected void sendChangedEvent(int changeType)
		{
			if (changed != null)
			{
				changed(this, changeType);
			}
		}

		#endregion notifications
	}
}
