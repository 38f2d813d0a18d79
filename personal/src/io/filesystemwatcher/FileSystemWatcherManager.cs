/*
 * Keeps one shared registry that maps watched folders to file system watchers and to the client
 * objects that want their events, and forwards each event to those clients. Register creates at
 * most one watcher per folder path and records the link both ways: watchers holds, per folder, a
 * list whose first entry is the watcher under the key "watcher" followed by the clients, and
 * clients holds, per client, the folder paths it registered. UnRegister and UnRegisterAll undo
 * those links and stop a watcher once no client is left on it. The event handlers look the folder
 * up by the sender's Path, skip that first entry and call each client. They drop Changed, Created,
 * Deleted and Renamed events whose extension is not in filters, so AddFilter must be called before
 * those events reach any client.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using personal.collections.doublelinkedlist;
using System.Threading;

namespace personal.io.filesystemwatcher
{
    /// <summary>
    /// Only clients is serialized. Deserializing replaces the singleton but leaves watchers empty,
    /// so folders must be registered again to get events.
    /// </summary>
    [Serializable]
    public sealed class FileSystemWatcherManager:ISerializable
    {
        [NonSerialized]
        private static FileSystemWatcherManager _Instance;

        //structure:DLL<string,DLL<FileSystemWatcherEx,IFileSystemWatcherEx>>
        [NonSerialized]
        private DoubleLinkedList watchers = new DoubleLinkedList();
        //structure:DLL<IFileSystemWatcherEx,DLL<string,null>>
        private DoubleLinkedList clients = new DoubleLinkedList();

        /// <summary>
        /// Holds extensions with their leading dot, such as ".mp3", compared against
        /// Path.GetExtension of each event path.
        /// </summary>
        private ArrayList filters = new ArrayList();

        /// <summary>
        /// Private, so outside code gets a manager only through Instance or by deserializing.
        /// </summary>
        private FileSystemWatcherManager()
        {
        }

        /// <summary>
        /// Deserializing makes this object the shared Instance, replacing any existing one.
        /// </summary>
        public FileSystemWatcherManager(SerializationInfo info, StreamingContext context)
        {
            FileSystemWatcherManager._Instance = this;
            //Deserialisation process
            clients = (DoubleLinkedList)info.GetValue("clients", typeof(DoubleLinkedList));
        }

        /// <summary>
        /// Writes only clients. On the way back the field initializers run before the deserializing
        /// constructor body, so watchers and filters start out as new empty collections.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            //Serialisation process
            info.AddValue("clients", clients);
        }

        #region static methods and propreties
        public static FileSystemWatcherManager Instance
        {
            get 
            {
                if (_Instance == null)
                    _Instance = new FileSystemWatcherManager();
                return _Instance;
            }
            // Setting null makes the next read create a fresh, empty manager.
            set { _Instance = value; }
        }
        #endregion

        #region public methods
        /// <summary>
        /// IncludeSubdirectories, the buffer size and the notify filter apply only when the
        /// folder's watcher is created, and later calls for the same folder ignore them. A repeated
        /// call with the same client and folder only adds links that are missing. The client is
        /// still recorded in clients when the folder does not exist and no watcher is made.
        /// </summary>
        public void Register(IFileSystemWatcherEx client, string folderPath,bool IncludeSubdirectories,int internalBufferSize,NotifyFilters notifyFilter)
        {
            // On a new folder a watcher is created only if the directory exists.
            if (!watchers.Contains(folderPath))
            {
                if (Directory.Exists(folderPath))
                {
                    FileSystemWatcherEx watcher = new FileSystemWatcherEx();
                    watcher.Path = folderPath;
                    watcher.IncludeSubdirectories = IncludeSubdirectories;
                    watcher.NotifyFilter = notifyFilter;
                    watcher.InternalBufferSize=internalBufferSize;

                    watcher.Changed +=new FileSystemEventHandler(watcher_Changed);
                    watcher.Created += new FileSystemEventHandler(watcher_Created);
                    watcher.Deleted += new FileSystemEventHandler(watcher_Deleted);
                    watcher.Renamed += new RenamedEventHandler(watcher_Renamed);
                    watcher.Error += new System.IO.ErrorEventHandler(watcher_Error);

                    DoubleLinkedList watcherClients = new DoubleLinkedList();
                    // The "watcher" entry must stay first, because the handlers and UnRegister
                    // reach the watcher through GetEnumerator() and treat every later entry as a
                    // client.
                    watcherClients.Add("watcher", watcher);
                    watcherClients.Add(client, null);
                    watchers.Add(folderPath, watcherClients);
                    // Events are enabled only after the entry is stored in watchers, since the
                    // handlers look the sender's Path up there.
                    watcher.EnableRaisingEvents = true;
                }
                else watchers.Remove(folderPath);
            }
            else
            {
                DoubleLinkedListItem watcherPresence =watchers[folderPath];
                DoubleLinkedList watchersList = (DoubleLinkedList)watcherPresence.Value; 
                //register client
                if (!watchersList.Contains(client))
                    watchersList.Add(client, client);
            }
            
            //register watcher:
            if (!clients.Contains(client))
            {
                DoubleLinkedList watchersList = new DoubleLinkedList();
                watchersList.Add(folderPath, null);
                clients.Add(client, watchersList);
            }
            else
            {
                //register client
                DoubleLinkedListItem clientPresence = clients[client];
                DoubleLinkedList watchersList = (DoubleLinkedList)clientPresence.Value;
                if (!watchersList.Contains(folderPath)) watchersList.Add(folderPath, null);
            }
        }

        /// <summary>
        /// Watches subdirectories, passes 32 as the buffer size and asks for every NotifyFilters
        /// flag listed.
        /// </summary>
        public void Register(IFileSystemWatcherEx client, string folderPath)
        {
            Register(client,
                    folderPath,
                    true,
                    32,
                    NotifyFilters.FileName |
                    NotifyFilters.DirectoryName |
                    NotifyFilters.Attributes |
                    NotifyFilters.Size |
                    NotifyFilters.LastWrite |
                    NotifyFilters.LastAccess |
                    NotifyFilters.CreationTime |
                    NotifyFilters.Security
                    );
        }

        /// <summary>
        /// Throws NullReferenceException if the client was never registered. A folder that did not
        /// exist when it was registered has no watcher to stop.
        /// </summary>
        public void UnRegister(IFileSystemWatcherEx client,string folderPath)
        {
            //remove client watcher
            DoubleLinkedListItem clientPresence = clients[client];
            DoubleLinkedList watchersList = (DoubleLinkedList)clientPresence.Value;
            watchersList.Remove(folderPath);
            // Removing a client's last folder drops the client entirely, so Clients counts only
            // clients that still have at least one folder.
            if (watchersList.Count == 0) clients.Remove(client);

            //remove watcher
            DoubleLinkedListItem watcherPresence = watchers[folderPath];
            // Reached for a folder that was never watched, such as one missing at registration;
            // the client side has already been cleaned by this point.
            if (watcherPresence == null) return;
            watchersList = (DoubleLinkedList)watcherPresence.Value;
            watchersList.Remove(client);
            // Count 1 means only the "watcher" entry is left, so the watcher is stopped and the
            // folder dropped.
            if (watchersList.Count == 1)
            {
                // The first entry is the "watcher" one, so its Value is the FileSystemWatcherEx.
                FileSystemWatcherEx watcher = (FileSystemWatcherEx)watchersList.GetEnumerator().Value;
                watcher.EnableRaisingEvents = false;
                // Unsubscribing with a newly built delegate works because delegates compare equal
                // when their target and method match.
                watcher.Changed -= new FileSystemEventHandler(watcher_Changed);
                watcher.Created -= new FileSystemEventHandler(watcher_Created);
                watcher.Deleted -= new FileSystemEventHandler(watcher_Deleted);
                watcher.Renamed -= new RenamedEventHandler(watcher_Renamed);
                watcher.Error -= new System.IO.ErrorEventHandler(watcher_Error);
                watchers.Remove(folderPath);
            }
        }

        /// <summary>
        /// Leaves filters untouched, so a later Register keeps the same extension list.
        /// </summary>
        public void UnRegisterAll()
        {
            // Client bookkeeping is discarded before the watchers are stopped.
            clients = new DoubleLinkedList();

            // Reads only the first entry of each folder's list, which is its watcher.
            for (DoubleLinkedListItem item = watchers.GetEnumerator(); item != null; item = item.Next)
            {
                DoubleLinkedList watchersList = (DoubleLinkedList)item.Value;
                FileSystemWatcherEx watcher = (FileSystemWatcherEx)watchersList.GetEnumerator().Value;
                watcher.EnableRaisingEvents = false;
                watcher.Changed -= new FileSystemEventHandler(watcher_Changed);
                watcher.Created -= new FileSystemEventHandler(watcher_Created);
                watcher.Deleted -= new FileSystemEventHandler(watcher_Deleted);
                watcher.Renamed -= new RenamedEventHandler(watcher_Renamed);
                watcher.Error -= new System.IO.ErrorEventHandler(watcher_Error);
            }
            // After this, Watchers and Clients both read 0.
            watchers = new DoubleLinkedList();
        }

        public void AddFilter(string filter)
        {
            // Duplicates are skipped, so a single RemoveFilter call removes a filter completely.
            if (!filters.Contains(filter))filters.Add(filter);
        }
        public void RemoveFilter(string filter)
        {
            filters.Remove(filter);   
        }

        /// <summary>
        /// Returns null for a client with no entry, otherwise the client's folder paths in list
        /// order.
        /// </summary>
        public string[] getFileSystemWatchedFolder(IFileSystemWatcherEx client)
        {
            string[] result=null;
            DoubleLinkedListItem item=null;
            
            if(clients.Contains(client))
                item=clients[client];

            if(item!=null)
            {
                DoubleLinkedList folders = (DoubleLinkedList)item.Value;
                result = new string[folders.Count];
                DoubleLinkedListItem id = folders.GetEnumerator();
                int i = 0;
                for (; id != null; id = id.Next)
                {
                    result[i] = (string)id.Key;
                    i++;
                }
            }
            return result;
        }

        /// <summary>
        /// Counts watched folders, not clients per folder.
        /// </summary>
        public int Watchers { get { return watchers.Count; } }
        public int Clients { get { return clients.Count; } }

        //used internally because file move create unwanted operation
        public bool isFileSupported(string filePath)
        {
            // Example: "a/song.mp3" gives ".mp3", which matches a ".mp3" filter. CompareTo is
            // case-sensitive, so ".MP3" does not match it. A path with no extension gives "" and
            // matches only an empty filter.
            foreach (string ext in filters)
                if (Path.GetExtension(filePath).CompareTo(ext) == 0)
                {
                    return true;
                }
            // With no filters at all, every path is rejected here.
            return false;
        }
        #endregion

        #region private methods
        /// <summary>
        /// FileSystemWatcher raises its events on thread-pool threads, so each client callback runs
        /// on such a thread and not on the thread that called Register.
        /// </summary>
        private void watcher_Changed(object sender, FileSystemEventArgs e)
        {
            if (isFileSupported(e.FullPath))
            {
                // The watcher is found by its Path, which must equal the registered folderPath
                // string exactly.
                DoubleLinkedListItem watcherPresence = watchers[((FileSystemWatcher)sender).Path];
                DoubleLinkedList watchersList = (DoubleLinkedList)watcherPresence.Value;

                DoubleLinkedListItem item = watchersList.GetEnumerator();
                // Skips the "watcher" entry so that only clients are called.
                item = item.Next;
                for (; item != null; item = item.Next)
                {
                    ((IFileSystemWatcherEx)item.Key).onFileSystemChanged(e.FullPath);
                }
            }
        }
        private void watcher_Created(object sender, FileSystemEventArgs e)
        {
            if (isFileSupported(e.FullPath))
            {
                // Waits until the new file can be opened for reading and its length stays the same
                // for 250 ms, so clients get a finished file (under Mono a file being written can
                // already be opened). It retries with no limit, blocking this event thread while
                // another process holds or writes the file, and stops once the file is gone.
                if (File.Exists(e.FullPath))
                {
                    FileStream stream = null;
                    bool fileReady = false;
                    while (!fileReady && File.Exists(e.FullPath))
                    {
                        try
                        {
                            stream = File.Open(e.FullPath, FileMode.Open, FileAccess.Read);
                            long length = stream.Length;
                            Thread.Sleep(250);
                            // Example: a copy that grows from 1 MB to 2 MB during the sleep gives
                            // unequal lengths, so the loop opens the file again and measures once
                            // more.
                            fileReady = stream.Length == length;
                        }
                        catch (IOException)
                        {
                            Thread.Sleep(250);
                        }
                        finally
                        {
                            // The stream is closed on every pass, so each retry reopens the file
                            // and reads a fresh length.
                            if (stream != null)
                                stream.Close();
                        }
                    }
                }

                // Clients are notified even when the created path no longer exists as a file.
                DoubleLinkedListItem watcherPresence = watchers[((FileSystemWatcher)sender).Path];
                DoubleLinkedList watchersList = (DoubleLinkedList)watcherPresence.Value;

                DoubleLinkedListItem item = watchersList.GetEnumerator();
                item = item.Next;
                for (; item != null; item = item.Next)
                {
                    ((IFileSystemWatcherEx)item.Key).onFileSystemCreated(e.FullPath);
                }
            }
        }
        private void watcher_Deleted(object sender, FileSystemEventArgs e)
        {
            if (isFileSupported(e.FullPath))
            {
                DoubleLinkedListItem watcherPresence = watchers[((FileSystemWatcher)sender).Path];
                DoubleLinkedList watchersList = (DoubleLinkedList)watcherPresence.Value;

                DoubleLinkedListItem item = watchersList.GetEnumerator();
                item = item.Next;
                for (; item != null; item = item.Next)
                {
                    ((IFileSystemWatcherEx)item.Key).onFileSystemDeleted(e.FullPath);
                }
            }
        }
        private void watcher_Renamed(object sender, RenamedEventArgs e)
        {
            // Only the new path is checked. With a ".mp3" filter, renaming "a.tmp" to "a.mp3" is
            // passed on, while renaming "a.mp3" to "a.tmp" is dropped.
            if (isFileSupported(e.FullPath))
            {
                DoubleLinkedListItem watcherPresence = watchers[((FileSystemWatcher)sender).Path];
                DoubleLinkedList watchersList = (DoubleLinkedList)watcherPresence.Value;

                DoubleLinkedListItem item = watchersList.GetEnumerator();
                item = item.Next;
                for (; item != null; item = item.Next)
                {
                    ((IFileSystemWatcherEx)item.Key).onFileSystemRenamed(e.OldFullPath, e.FullPath);
                }
            }
        }
        /// <summary>
        /// Error is passed on to every client of the folder, with no extension filter.
        /// </summary>
        private void watcher_Error(object sender, ErrorEventArgs e)
        {
            DoubleLinkedListItem watcherPresence = watchers[((FileSystemWatcher)sender).Path];
            DoubleLinkedList watchersList = (DoubleLinkedList)watcherPresence.Value;

            DoubleLinkedListItem item = watchersList.GetEnumerator();
            item = item.Next;
            for (; item != null; item = item.Next)
            {
                ((IFileSystemWatcherEx)item.Key).onFileSystemError(e);
            }
        }
        #endregion
    }
}
