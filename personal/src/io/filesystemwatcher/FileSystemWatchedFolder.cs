/*
 * Identifies a watched folder by its absolute path, which is resolved once in the constructor.
 * Ordering, hashing and ToString all use that path.
 */
using System;
using personal.collections.hashtables;
using System.IO;

namespace personal.io.filesystemwatcher
{
	/// <summary>
	/// Summary description for FileSystemWatchedFolder.
	/// </summary>
	[Serializable]
	public class FileSystemWatchedFolder : ILinkedListKeyItem, IComparable
	{
		#region variables

		private string folderPath;

		#endregion

		#region constructeurs

		public FileSystemWatchedFolder(string folderPath)
		{
			this.folderPath = Path.GetFullPath(folderPath);
		}

		#endregion

		#region access

		public string FolderPath
		{
			get {return folderPath;}
		}

		#endregion

		#region Comparaison et interfaces

		/// <summary>
		/// Compares against the other object's ToString, which for another folder is its full path;
		/// a null argument throws.
		/// </summary>
		public int CompareTo(object obj) 
		{
			// on vérifie que les chemins ne sont pas identiques
			return folderPath.CompareTo(obj.ToString());
		}

		public override int GetHashCode()
		{
			return folderPath.GetHashCode();
		}

		public override string ToString()
		{
			return folderPath;
		}

		#endregion
	}
}
