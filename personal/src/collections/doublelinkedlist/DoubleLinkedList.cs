/*
 * A doubly linked list of key/value items with a movable cursor, _CurrentItem, that most
 * operations act on. Add inserts after the cursor and moves the cursor onto the new item, so
 * repeated Adds append in order; Remove unlinks the cursor's item and moves the cursor to a
 * neighbour. Key lookups walk from _FirstItem along Next and stop at the first match, and keys may
 * repeat. Callers traverse by taking the first item from GetEnumerator and following Next.
 */
using System;
using System.Collections.Generic;

namespace personal.collections.doublelinkedlist
{
    [Serializable]
    public class DoubleLinkedList : IDoubleLinkedList
    {
        private DoubleLinkedListItem _FirstItem;
        private DoubleLinkedListItem _CurrentItem;
        private int _Count;

        #region constructors
        public DoubleLinkedList()
        {
        }

        public DoubleLinkedList(object Key, object Value)
        {
            Add(Key, Value);
            _FirstItem = _CurrentItem;
        }

        /// <summary>
        /// Pairs keys and values by position and stops at the shorter array, so extra entries in
        /// the longer array are dropped.
        /// </summary>
        public DoubleLinkedList(object[] Key, object[] Value)
        {
            int length = Key.Length;
            if (Value.Length < length)
                length = Value.Length;
            for (int i = 0; i < length; i++)
                Add(Key[i], Value[i]);
        }
        #endregion

        #region public methods
        /// <summary>
        /// Example: with items A, B and the cursor on A, adding C links A, C, B and leaves the
        /// cursor on C. In an empty list the new item becomes both the head and the cursor.
        /// </summary>
        public void Add(object Key, object Value)
        {
            DoubleLinkedListItem newItem = new DoubleLinkedListItem(Key, Value);
            if (_Count == 0)
            {
                _FirstItem = newItem;
                _CurrentItem = newItem;
                _Count++;
                return;
            }
            if (_CurrentItem == null)
                throw new Exception("Invalid CurrentItem, CurrentItem is null");

            newItem.Next = _CurrentItem.Next;
            newItem.Previous = _CurrentItem;
            // The following item's back link is updated only when such an item exists; at the tail
            // nothing follows the cursor.
            if (_CurrentItem.Next != null)
                _CurrentItem.Next.Previous = newItem;
            _CurrentItem.Next = newItem;
            _CurrentItem = _CurrentItem.Next;
            _Count++;
        }

        /// <summary>
        /// Does nothing when Item is not found in the list, compared by Equals; otherwise the new
        /// item goes right after Item and becomes the cursor.
        /// </summary>
        public void AddAt(object Key, object Value, DoubleLinkedListItem Item)
        {
            if (Contains(Item))
            {
                _CurrentItem = Item;
                Add(Key, Value);
            }
        }

        public void Remove()
        {
            if (_CurrentItem == null)
                throw new Exception("Invalid CurrentItem, CurrentItem is null");

            if (_CurrentItem.Previous != null)
                _CurrentItem.Previous.Next = _CurrentItem.Next;
            if (_CurrentItem.Next != null)
                _CurrentItem.Next.Previous = _CurrentItem.Previous;
            // Removing the head moves _FirstItem to the next item, or to null when the list
            // becomes empty.
            if (object.ReferenceEquals(_CurrentItem, _FirstItem))
                _FirstItem = _CurrentItem.Next;

            // The cursor falls back to the previous item, or else to the next one, and becomes
            // null only after the last item is removed.
            if (_CurrentItem.Previous != null)
                _CurrentItem = _CurrentItem.Previous;
            else if (_CurrentItem.Next != null)
                _CurrentItem = _CurrentItem.Next;
            else
                _CurrentItem = null;
            _Count--;
        }

        /// <summary>
        /// Removes only the first item with an equal key, searching from the head, and leaves the
        /// cursor on that item's neighbour; nothing changes when no key matches.
        /// </summary>
        public void Remove(object Key)
        {
            DoubleLinkedListItem item = null;
            Contains(Key, out item);
            if (item != null)
            {
                _CurrentItem = item;
                Remove();
            }
        }

        /// <summary>
        /// Copies values only, in order from the head; an empty list gives null rather than an
        /// empty array.
        /// </summary>
        public void CopyToArray(out object[] DestinationArray)
        {
            DoubleLinkedListItem item = GetEnumerator();
            if (_Count == 0)
            {
                DestinationArray = null;
                return;
            }
            DestinationArray = new object[_Count];
            int i = 0;
            for (; item != null; item = item.Next)
            {
                DestinationArray[i] = item.Value;
                i++;
            }
        }

        public void ResetToFirst()
        {
            if (_Count == 0)
                throw new Exception("There is no item in the LinkedList");
            _CurrentItem = _FirstItem;
        }

        /// <summary>
        /// Walks forward from the cursor, or from the head when the cursor is null, until it
        /// reaches the tail.
        /// </summary>
        public void ResetToLast()
        {
            if (_Count == 0)
                throw new Exception("There is no item in the LinkedList");
            if (_CurrentItem == null)
                _CurrentItem = _FirstItem;
            while (_CurrentItem.Next != null)
                _CurrentItem = _CurrentItem.Next;
        }

        public void Clear()
        {
            _Count = 0;
            _CurrentItem = null;
            _FirstItem = null;
        }

        public bool Contains(object Key)
        {
            DoubleLinkedListItem item;
            return Contains(Key, out item);
        }

        /// <summary>
        /// Returns the head item, or null when the list is empty, rather than an IEnumerator;
        /// iterate by following Next.
        /// </summary>
        public DoubleLinkedListItem GetEnumerator()
        {
            return _FirstItem;
        }
        #endregion

        #region propreties
        public int Count { get { return _Count; } }
        public bool IsEmpty { get { return _Count == 0; } }

        public DoubleLinkedListItem this[object Key]
        {
            get
            {
                DoubleLinkedListItem item = null;
                Contains(Key, out item);
                return item;
            }
        }
        #endregion

        #region private methods
        private bool Contains(DoubleLinkedListItem Item)
        {
            DoubleLinkedListItem item = GetEnumerator();
            bool found = false;
            while (!found && item != null)
            {
                found = item.Equals(Item);
                item = item.Next;
            }
            return found;
        }

        /// <summary>
        /// A null key matches only a null item key, and other keys are compared with Equals;
        /// OutItem is null when nothing matches.
        /// </summary>
        private bool Contains(object Key, out DoubleLinkedListItem OutItem)
        {
            DoubleLinkedListItem item = GetEnumerator();
            OutItem = item;
            bool found = false;
            for (; !found && item != null; item = item.Next)
            {
                object itemKey = item.Key;
                if (itemKey != null && Key != null)
                    found = itemKey.Equals(Key);
                else if (itemKey == null && Key == null)
                    found = true;

                if (found)
                {
                    OutItem = item;
                    break;
                }
            }
            if (!found)
                OutItem = null;
            return found;
        }
        #endregion
    }
}
