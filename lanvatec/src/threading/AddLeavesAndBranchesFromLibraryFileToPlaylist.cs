/*
 * Reads a playlist file on a worker thread and adds the songs it lists that exist on disk to a
 * target playlist branch of the media library tree. The tree's monitor is held for the whole run,
 * so other code locking MediaLibrary.Tree waits until parsing ends. Only the ".m3u" extension, in
 * exact lower case, is parsed; for any other extension the file is opened but nothing is added. A
 * song already in the library reuses its leaf, while a new one gets an MP3Item, ID3 tags for .mp3
 * files, a duration and, where given, a display name. Leaves go to addLeaf in batches of 50, and
 * the remainder is added once the file ends.
 */
using System;
using System.IO;
using System.Collections;
using personal.collections.tree;
using lanvatec.io.fileinfo.mp3;
using lanvatec.player.mp3;
using lanvatec.util;
using lanvatec.collections.tree;
using lanvatec.windows.forms;

using lanvatec.windows.forms.treelistview;
namespace lanvatec.threading
{
	/// <summary>
	/// Summary description for AddLeavesAndBranchesToBranchFromLibraryFile
	/// </summary>
	public class AddLeavesAndBranchesFromLibraryFileToPlaylist : AThread {		
		private string _libraryFileExtensionToParse = null;
		private string _libraryFileFromWitchToGetLeavesAndBranches = null;
		private Branch _targetPlaylist = null;
		private int NUMBER_OF_ITEMS_IN_BATCH = 50;
		public AddLeavesAndBranchesFromLibraryFileToPlaylist(string libraryFileFromWitchToGetLeavesAndBranches, Branch targetPlaylist, string threadName) : base(threadName) {
			_libraryFileExtensionToParse = Path.GetExtension(libraryFileFromWitchToGetLeavesAndBranches);
			_libraryFileFromWitchToGetLeavesAndBranches = libraryFileFromWitchToGetLeavesAndBranches;
			_targetPlaylist = targetPlaylist;
		}
		protected override void performThreadAction() {
			System.Threading.Monitor.Enter(MediaLibrary.Tree);
			try {
						
				Leaf l;
			
				ArrayList itemsToAdd = new ArrayList();
			
				// The check is inside the try, so the finally block still releases the lock when
				// it throws.
				if(_libraryFileExtensionToParse == null || _libraryFileFromWitchToGetLeavesAndBranches == null || _targetPlaylist == null) {
					throw new Exception("One of the parameters is missing, parsing can't be initiated.");
				}					
				using(TextReader sr = new StreamReader(_libraryFileFromWitchToGetLeavesAndBranches)) {
					//Playlist is a M3U format
					if(_libraryFileExtensionToParse == ".m3u") {				
						string line;
						int notfound = 0;
						// Each song is a path line, relative to the playlist's folder or not. In an
						// extended playlist "#EXTINF:length,title" comes before it; other lines
						// starting with "#", such as the "#EXTM3U" header, are comments.
						while ((line = sr.ReadLine())!= null) {
							// "-1" marks that no #EXTINF duration came before this path.
							string[] m3uComponents = new string[] {"-1"};
							string n = line;
							if(line.StartsWith("#EXTINF:")) {
								// Splitting into at most two parts keeps commas inside the title:
								// "#EXTINF:215,Artist, Song" gives "215" and "Artist, Song".
								m3uComponents = (line.Substring(8)).Split(new char[] {','}, 2);
								// The path line after #EXTINF is read here, so the loop's next
								// read starts at the following entry; null means the file ended.
								n = sr.ReadLine();
							} else if(line.StartsWith("#")) {
								continue;
							}
							if(n != null) {
								// Path.Combine returns the second path unchanged when it is
								// absolute, so relative and absolute entries both resolve.
								n = Path.Combine(Path.GetDirectoryName(_libraryFileFromWitchToGetLeavesAndBranches), n);
							}
							if(File.Exists(n)) {
								l = MediaLibrary.Tree.getLeaf(n);		
								if(l == null) {
									MP3Item mp3l = new MP3Item(n);
									l = new Leaf(n,mp3l);
									if(mp3l.fileExtension.ToLower().Equals(".mp3")) {
										ID3TAGOperationWrapper.getInstance().readID3v1TAG(mp3l);
										ID3TAGOperationWrapper.getInstance().readID3v2TAG(mp3l);
										mp3l.id3 = new personal.io.fileinfo.mp3.ID3TAG(mp3l.id3v1,mp3l.id3v2);
									}						
									// The #EXTINF length is used when present; otherwise the
									// player is asked for the file's duration.
									if(m3uComponents[0] != "-1") {													
										mp3l.duration = System.Double.Parse(m3uComponents[0]);
									} else {
										mp3l.duration = MP3PlayerWrapper.getInstance().getDuration(mp3l.filePath);
									}
									if(m3uComponents.Length > 1) {
										mp3l.name = m3uComponents[1];
									}
								}						
								itemsToAdd.Add(l);
								// With 120 found songs, addLeaf is called at 50 and at 100, and
								// the call after the loop adds the last 20.
								if(itemsToAdd.Count == NUMBER_OF_ITEMS_IN_BATCH) {
									MediaLibrary.Tree.addLeaf(itemsToAdd,_targetPlaylist);
									itemsToAdd.Clear();
								}
							} else {
								notfound++;
							}
						}
					}
				}
				// This also runs when the list is empty, for example when no listed file exists.
				MediaLibrary.Tree.addLeaf(itemsToAdd,_targetPlaylist);
			} finally {
				System.Threading.Monitor.Exit(MediaLibrary.Tree);
			}
		}
	}
}
