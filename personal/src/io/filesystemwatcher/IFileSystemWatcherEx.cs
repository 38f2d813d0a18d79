/*
 * Declares the callbacks a listener gets for changed, created, deleted and renamed paths (old path
 * first) and for watcher errors.
 */
namespace personal.io.filesystemwatcher {
    public interface IFileSystemWatcherEx : personal.collections.hashtables.ILinkedListKeyItem {

        void onFileSystemChanged(string filePath);
        void onFileSystemCreated(string filePath);
        void onFileSystemDeleted(string filePath);
        void onFileSystemRenamed(string oldFilePath, string newFilePath);
        void onFileSystemError(System.IO.ErrorEventArgs e);

    }
}
