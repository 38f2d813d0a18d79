/*
 * A playlist branch that keeps the shared MediaLibrary tree in step with file-system watcher
 * callbacks. Changes and renames rewrite the path of the matching MP3Item and call
 * sendContentWasChanged. Creations add leaves to this playlist, either for one file or for every
 * supported file under a folder. Deletions remove one leaf, or every leaf under a deleted folder.
 * In these handlers, a path that is not an existing file is treated as a folder. Watched folders
 * are fetched from FileSystemWatcherManager and registered one by one.
 */
using System;
using System.IO;
using System.Collections;

using personal.io;
using personal.io.filesystemwatcher;
using personal.collections.tree;
using personal.collections.hashtables;

using lanvatec.io.filelister;
using lanvatec.io.fileinfo.mp3;
using lanvatec.player.mp3;

namespace lanvatec.collections.tree
{
	[Serializable()]
	public class Playlist : Branch , IFileSystemWatcherEx, ILinkedListKeyItem, IComparable
	{
		#region CONSTRUCTOR
		public Playlist(string name) : base(name, Common.PARENT_ACTIVE_STATE_AFFECTS_CHILDREN)
		{
		}
		#endregion CONSTRUCTOR

		#region IFileSystemWatcherEx implementation
		public void registerFileSystemWatchedFolders() 
		{
			// Null means no folders are recorded for this playlist, so nothing is registered.
			string[] watchedFolders = FileSystemWatcherManager.Instance.getFileSystemWatchedFolder(this);
			if (watchedFolders == null) 
			{
				return;
			}

			foreach (string folder in watchedFolders) 
			{
				FileSystemWatcherManager.Instance.Register(this, folder);
			}
		}
		public void onFileSystemError(ErrorEventArgs e) 
		{			
		}
		public void onFileSystemChanged(string filePath) 
		{
			if (File.Exists(filePath)) 
			{
				// The lookup runs over the whole library tree, keyed by file path, not just this
				// playlist.
				Leaf leaf = MediaLibrary.Tree.getLeaf(filePath);
				if (leaf != null) 
				{
					MP3Item mp3 = (MP3Item)leaf.Content;
					mp3.filePath = (filePath);
					mp3.sendContentWasChanged();					
				}
			}
		}
		/// <summary>
		/// If the new path is a file, this is a file rename, and an unknown old path is handled as
		/// a newly created file. Otherwise it is a folder rename, and every leaf in or below the
		/// old folder gets its path rewritten.
		/// </summary>
		public void onFileSystemRenamed(string oldFilePath, string newFilePath) {
			if (File.Exists(newFilePath)) 
			{
				Leaf leaf = MediaLibrary.Tree.getLeaf(oldFilePath);
				if (leaf == null) 
				{
					this.onFileSystemCreated(newFilePath);
				} 
				else 
				{
					MP3Item mp3 = (MP3Item)leaf.Content;
					mp3.filePath = (newFilePath);
					mp3.sendContentWasChanged();					
				}
			} 
			else 
			{
				IEnumerator iterator = MediaLibrary.Tree.getLeaves();
				ArrayList globalList = new ArrayList();
				while (iterator.MoveNext())
				{
					Leaf currentLeaf = (Leaf)iterator.Current;
					// The separator keeps a sibling folder such as "d:\ab" out of a rename of "d:\a".
					if ((Path.GetDirectoryName(((MP3Item)currentLeaf.Content).getID()) + Path.DirectorySeparatorChar).StartsWith(oldFilePath.ToLower() + Path.DirectorySeparatorChar)) 
					{
						MP3Item mp3 = (MP3Item)currentLeaf.Content;
						// Keeps the path below the folder, e.g. new folder "d:\b" and "d:\a\s\x.mp3"
						// give "d:\b\s\x.mp3".
						mp3.filePath = newFilePath + mp3.filePath.Substring(oldFilePath.Length);

						// Items are collected so that every path is rewritten before any
						// sendContentWasChanged call is made.
						globalList.Add(mp3);
					}
				}

				foreach (MP3Item mp3 in globalList)
				{
					mp3.sendContentWasChanged();					
				}
			}
		}
		public void onFileSystemCreated(string filePath) {
			if (File.Exists(filePath)) 
			{
				MP3Item mp3Item = new MP3Item(filePath);
				// ID3 tags are read only for ".mp3", compared case-insensitively. Duration is
				// asked of the player for every file type.
				if (mp3Item.fileExtension.ToLower().Equals(".mp3")) 
				{
					ID3TAGOperationWrapper.getInstance().readID3v1TAG(mp3Item);
					ID3TAGOperationWrapper.getInstance().readID3v2TAG(mp3Item);
				}
				mp3Item.duration = MP3PlayerWrapper.getInstance().getDuration(filePath);
				Leaf mp3itemLeaf = new Leaf(filePath, mp3Item);
				MediaLibrary.Tree.addLeaf(mp3itemLeaf, this);
			} 
			else 
			{
				// The path is not a file, so it is listed as a folder with subfolders included.
				// Leaves added this way get no tag or duration reading.
				IList list = FileLister.getFolderfiles(filePath, Common.SUPPORTED_FILE_TYPES_EXTENSIONS_WITH_ASTERIX, true);

				foreach (string file in list) {
					Leaf mp3itemLeaf = new Leaf(file, new MP3Item(file));
					MediaLibrary.Tree.addLeaf(mp3itemLeaf, this);
				}
			}
		}
		public void onFileSystemDeleted(string filePath) {
			// An exact leaf match is tried first. If there is none, the path is treated as a
			// deleted folder and every leaf at or below it is removed.
			Leaf leaf = MediaLibrary.Tree.getLeaf(filePath);
			if (leaf != null) 
			{
				MediaLibrary.Tree.removeLeaf(leaf, this);
			} 
			else 
			{
				IEnumerator iterator = MediaLibrary.Tree.getLeaves();
				while (iterator.MoveNext())
				{
					leaf = (Leaf)iterator.Current;
					if ((Path.GetDirectoryName(((MP3Item)leaf.Content).getID()) + Path.DirectorySeparatorChar).StartsWith(filePath.ToLower() + Path.DirectorySeparatorChar)) 
					{
						MediaLibrary.Tree.removeLeaf(leaf, this);
					}
				}
			}
		}
		#endregion IFileSystemWatcherEx implementation

		#region ILinkedListKeyItem IMPLEMENTATION
		/// <summary>
		/// Hashes by name only, so two playlists with the same name hash alike.
		/// </summary>
		public new int GetHashCode() 
		{
			return base.Name.GetHashCode();
		}
		#endregion ILinkedListKeyItem IMPLEMENTATION

		#region IComparable IMPLEMENTATION
		/// <summary>
		/// This gives no ordering. It returns 0 only for the same instance and -1 for anything
		/// else, null included.
		/// </summary>
		public new int CompareTo(object obj)
		{
			if (this == obj)
			{
				return 0;
			}
			return -1;
		}
		#endregion IComparable IMPLEMENTATION
	}
}
