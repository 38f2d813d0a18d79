/*
 * Declares a keyed doubly linked list: add by key and value, insert relative to an existing item,
 * remove, look up or index by key, copy to an array, and move to the first or last item.
 */
using System;

namespace personal.collections.doublelinkedlist {
    public interface IDoubleLinkedList {
        void Add(object Key, object Value);
        void AddAt(Object Key, Object Value, DoubleLinkedListItem Item);
        void Remove();
        void Remove(object Key);
        void CopyToArray(out Object[] DestinationArray);
        void ResetToFirst();
        void ResetToLast();
        void Clear();
        bool Contains(object Key);
        DoubleLinkedListItem GetEnumerator();

        int Count { get; }
        bool IsEmpty { get; }
        DoubleLinkedListItem this[Object Key] { get; }
    }
}
