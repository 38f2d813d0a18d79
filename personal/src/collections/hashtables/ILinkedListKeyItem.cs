/*
 * Requires each key to be comparable and to supply a hash code.
 */
using System;

namespace personal.collections.hashtables {
    public interface ILinkedListKeyItem: IComparable {
        int GetHashCode();
    }
}
