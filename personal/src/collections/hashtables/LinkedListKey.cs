/*
 * Holds one entry of LinkedListHashTable. KeyValue picks the slot, KeyData is the value stored
 * with it, and KeyNext links entries with an equal KeyValue into a singly linked chain.
 */
using System;

namespace personal.collections.hashtables
{
	/// <summary>
	/// Simple single linked list implementation that serve as a key in a hashtable
	/// </summary>
	[Serializable]
	public class LinkedListKey
	{
		public LinkedListKey(ILinkedListKeyItem KeyValue, ILinkedListKeyItem KeyData)
		{
			_KeyValue = KeyValue;
			_KeyData = KeyData;
		}
		#region Properties (3)

		public ILinkedListKeyItem KeyValue
		{
			get 
			{
				return _KeyValue;
			}
			set 
			{
				_KeyValue = value;
			}
		}

		public ILinkedListKeyItem KeyData
		{
			get 
			{
				return _KeyData;
			}
			set 
			{
				_KeyData = value;
			}
		}

		public LinkedListKey KeyNext
		{
			get 
			{
				return _KeyNext;
			}
			set 
			{
				_KeyNext = value;
			}
		}

		#endregion Properties

		#region Private Declarations (3)

		private ILinkedListKeyItem _KeyValue;
		private ILinkedListKeyItem _KeyData;
		/// <summary>
		/// Null marks the end of a chain. The table adds entries at the tail and unlinks them by
		/// changing this field.
		/// </summary>
		private LinkedListKey _KeyNext;

		#endregion Private Declarations
	}
}
