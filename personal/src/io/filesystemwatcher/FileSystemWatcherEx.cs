/*
 * Lets a file system watcher serve as a hash table key. Hashing goes by the watched path.
 * Comparison returns 0 only for the very same instance, so two watchers on one path hash alike but
 * never compare equal.
 */
using System;
using System.IO;
using personal.collections.hashtables;

namespace personal.io.filesystemwatcher {
    [Serializable]
    public class FileSystemWatcherEx: FileSystemWatcher, ILinkedListKeyItem {
        public override int GetHashCode() {
            return this.Path.GetHashCode();
        }
        public int CompareTo(Object obj) {
            if (this == obj) {
                return 0;
            }
            else {
                return -1;
            }
        }
    }
}
