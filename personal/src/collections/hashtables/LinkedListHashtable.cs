using System;

namespace personal.collections.hashtables
{
	/// <summary>
	/// 
	/// Type: Collection
	/// Description: Enhance key hasing system from a .NET native hashtable
	/// 
	/// </summary>
	[Serializable]
	public sealed class LinkedListHashTable
	{
		#region Public constructors (1)

		/// <summary>
		/// The slot count is fixed at creation and never grows, and initialSize must be greater
		/// than zero for ComputeHash to work. Once every slot is full, probing for an absent key
		/// never ends.
		/// </summary>
		public LinkedListHashTable(int initialSize)
		{
			//Create an array to hold all the keys.
			_KeyList = new LinkedListKey[initialSize];
		}

		#endregion

		#region Properties (1)

		public int Count
		{
			get
			{
				return _KeysCount;
			}
		}

		#endregion


		#region Public methods (3)

		/// <summary>
		/// Entries with equal KeyValue are chained in one slot. A new KeyValue goes into the first
		/// free slot from its home slot, where the probe of Contains finds it.
		/// </summary>
		public void Add(ILinkedListKeyItem keyValue, ILinkedListKeyItem keyData)
		{
			//Check if any of the "key" arguments are nulls
			if (keyValue == null || keyData == null)
			{
				throw new System.NullReferenceException("No keys can be added with either keyValue or keyData initilized with a null reference.");
			}
			//Compute the keyValue's hashcode and looking for the next free space
			int hashCode = ComputeHash(keyValue);
			LinkedListKey key = new LinkedListKey(keyValue, keyData);
			//Test if there is already an key at that position
			object anExisting;
			// Returns the tail of the chain whose head has this KeyValue, or null with hashCode
			// moved to the first free slot of the probe.
			FindNextAvailablePosition(keyValue, ref hashCode, out anExisting);
			//Check if there is anything there
			if (anExisting != null)
			{
				//Associate the current key to the already existing one
				((LinkedListKey)(anExisting)).KeyNext = key;
			}
			else
			{
				//Store the new Key into the list and now that is the last one
				_KeyList[hashCode] = key;
			}
			//Increment the key counter
			_KeysCount++;
		}
		/// <summary>
		/// Linear probing, wrapping at the end, to find the slot whose head has the matching
		/// KeyValue, then unlinking the first entry whose KeyValue and KeyData both match. Nothing
		/// happens when no match is found.
		/// </summary>
		public void Remove(ILinkedListKeyItem keyValue, ILinkedListKeyItem keyData)
		{
			//Check if any of the "key" arguments are nulls
			if (keyValue == null || keyData == null)
			{
				throw new System.NullReferenceException("No keys can be added with either keyValue or keyData initilized with a null reference.");
			}
			//Compute the keyValue's hashcode and looking for the  location
			int hashCode = ComputeHash(keyValue);
			//If there is a list of keys at that hashCode
			if (_KeyList[hashCode] != null)
			{
				//search for keyValue in all slots of the key list
				bool Found = false;
				while ((_KeyList[hashCode] != null) & (Found == false))
				{
					if (_KeyList[hashCode].KeyValue.CompareTo(keyValue) == 0)
					{
						//if found stop the search
						Found = true;
					}
					else
					{
						//continue looking for keyValue
						if ((hashCode + 1) == _KeyList.Length)
						{
							//Reset counter to zero
							hashCode = 0;
						}
						else
						{
							//Increment counter by one
							++hashCode;
						}
					}
				}
				LinkedListKey CurrentKey = null;
				LinkedListKey TempKey = _KeyList[hashCode];
				//search for the keyValue and keyData pair
				if (TempKey != null)
				{
					CurrentKey = null;
					Found = false;
					while (TempKey != null & !Found)
					{
						if (TempKey.KeyValue.CompareTo(keyValue) == 0 & TempKey.KeyData.CompareTo(keyData) == 0)
						{
							//The Key has been found so just take it
							Found = true;
						}
						else
						{
							CurrentKey = TempKey;
							TempKey = TempKey.KeyNext;
						}
					}
					//Check if anything was found in the list
					if (Found)
					{
						//Take this key out of the list
						if (_KeyList[hashCode] == TempKey)
						{
							// Removing the head can leave the slot empty, which breaks the probe
							// sequence for later Contains calls that pass through this slot.
							_KeyList[hashCode] = TempKey.KeyNext;
						}
						else
						{
							CurrentKey.KeyNext = TempKey.KeyNext;
						}
						//Decrement our key count
						--_KeysCount;
					}
				}
			}
		}
		public bool Contains(ILinkedListKeyItem keyValue)
		{
			LinkedListKey key;
			return Contains(keyValue, out key);
		}
		/// <summary>
		/// Probes from the home slot and stops at the first empty slot. The out key is the matching
		/// chain head, or null on a miss.
		/// </summary>
		public bool Contains(ILinkedListKeyItem keyValue, out LinkedListKey key)
		{
			//Compute the keyValue's hashcode and looking for the  location
			int hashCode = ComputeHash(keyValue);
			//search for keyValue in all slots of the key list
			while ((key=_KeyList[hashCode])!=null)
			{
				if (key.KeyValue.CompareTo(keyValue) == 0)
				{
					//if found stop the search
					return true;
				}
				else
				{
					//continue looking for keyValue
					if ((hashCode + 1) == _KeyList.Length)
					{
						//Reset counter to zero
						hashCode = 0;
					}
					else
					{
						//Increment counter by one
						++hashCode;
					}
				}
			}
			return false;
		}

		#endregion Public methods
 
		#region Private methods (2)

		private void FindNextAvailablePosition(ILinkedListKeyItem keyValue, ref int hashCode, out object key)
		{
			//Use the hashcode to find a free place
			key = _KeyList[hashCode];
			//If there is already something there...
			if (key != null)
			{
				//..search through the entire collection untill we get a free place
				bool Found = false;
				while ((_KeyList[hashCode] != null) & (Found == false))
				{
					if (_KeyList[hashCode].KeyValue.CompareTo(keyValue) == 0)
					{
						//if found stop the search
						Found = true;
					}
					else
					{
						//continue looking for keyValue
						if ((hashCode + 1) == _KeyList.Length)
						{
							//Reset counter to zero
							hashCode = 0;
						}
						else
						{
							//Increment counter by one
							++hashCode;
						}
					}
				}
				// Returns the tail of the chain found at the probed slot, or null at a free slot.
				key = _KeyList[hashCode];
				if (_KeyList[hashCode] != null)
				{
					LinkedListKey lastWithKeyValue = null;
					//See if key is alread in this list
					while (key != null)
					{
						lastWithKeyValue = (LinkedListKey)(key);
						key = ((LinkedListKey)(key)).KeyNext;
					}
					//If found stop it is here otherwise keep going
					key = lastWithKeyValue; //Retrieve last key from the list
				}
			}
		}
		/// <summary>
		/// Example: a hash of -7 with 5 slots gives -7 % 5 = -2, and Abs makes that 2. Abs runs
		/// after the modulo, so int.MinValue cannot overflow it.
		/// </summary>
		private int ComputeHash(ILinkedListKeyItem keyValue)
		{
			//Compute the key hashcode and after compute the index of the array
			return Math.Abs(keyValue.GetHashCode() % (_KeyList.Length));
		}

		#endregion Private methods

		#region Private Declarations (2)

		private LinkedListKey[] _KeyList;
		private int _KeysCount;

		#endregion Private Declarations
	}
}
