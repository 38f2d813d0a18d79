/*
 * Holds one node of a doubly linked list: a key, a value, and links to the next and previous
 * nodes. The public get methods read through the properties. The setters of Key, Next and Previous
 * are internal, so only code in the same assembly can relink or rekey a node, while Value can be
 * set by any caller.
 */
using System;

namespace personal.collections.doublelinkedlist
{
	[Serializable]
	public class DoubleLinkedListItem
	{
		#region variables

		private object _Key;
		private object _Value;
		private DoubleLinkedListItem _Next;
		private DoubleLinkedListItem _Previous;

		#endregion variables

		#region constructeurs

		public DoubleLinkedListItem(Object Key, Object Value)
		{
			_Next = Next;
			_Key = Key;
			_Value = Value;
		}

		#endregion constructeurs
			
		#region access

		public Object getKey()
		{
			return Key;
		}

		public Object getValue()
		{
			return Value;
		}

		public DoubleLinkedListItem getNext()
		{
			return Next;
		}

		public DoubleLinkedListItem getPrevious()
		{
			return Previous;
		}
	
		#endregion access

		#region properties

		internal object Key
		{
			set {_Key = value;}
			get {return _Key;}
		}

		public Object Value
		{
			set {_Value = value;}
			get {return _Value;}
		}

		internal DoubleLinkedListItem Next
		{
			set {_Next = value;}
			get {return _Next;}
		}

		internal DoubleLinkedListItem Previous
		{
			set {_Previous = value;}
			get {return _Previous;}
		}

		#endregion properties

	}
}
