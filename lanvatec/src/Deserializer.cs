/*
 * Reads three binary files written with BinaryFormatter and loads what they hold into shared
 * static state: option values into Common, volume and balance into the player singleton, and the
 * media library tree with the file-system watcher manager. Each method reads objects in the exact
 * order they were written. Any exception is swallowed, so a missing or malformed file leaves
 * earlier values in place, or, for the player state, falls back to defaults. Each method ends with
 * a forced garbage collection.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using lanvatec;
using lanvatec.collections.tree;

namespace lanvatec
{
	/// <summary>
	/// Summary description for Deserializer.
	/// </summary>
	public class Deserializer
	{
		public static void deserializeOptions(string filePath) {
			if(filePath == null)
				return;
			int n = 0;					
			try {				
				using(Stream stream = File.Open(filePath,FileMode.Open)) {
					BinaryFormatter bin = new BinaryFormatter();						
					// The first object is the pair count; for example 3 means six more objects
					// follow, a name and a value for each option.
					n = (int)bin.Deserialize(stream);
					for(int i = 0;i<n;i++) {
						string s = (string)bin.Deserialize(stream);
						// The value is always read, even for an unknown name, so the next name is
						// read from the right position.
						object o = bin.Deserialize(stream);
						// Each value is cast to the type its option expects; a failing cast jumps
						// to the catch, leaving earlier pairs applied and later ones unread.
						if(s.Equals("SHOW_LANVATEC_SONG_IN_MESSENGER")) {
							Common.OPTIONS_LOADED.SHOW_LANVATEC_SONG_IN_MESSENGER = (bool)o;
						} else if(s.Equals("PLAY_SONG_AT_STARTUP")) {
							Common.OPTIONS_LOADED.PLAY_SONG_AT_STARTUP = (bool)o;
						} else if(s.Equals("SHOW_NUMBER_OF_SONGS_IN_PLAYLIST")) {
							Common.OPTIONS_LOADED.SHOW_NUMBER_OF_SONGS_IN_PLAYLIST = (bool)o;
						} else if(s.Equals("OBTAIN_ALBUM_IMAGE_FROM_WEB")) {
							Common.OPTIONS_LOADED.OBTAIN_ALBUM_IMAGE_FROM_WEB = (bool)o;
						} else if(s.Equals("TREEVIEW_WIDTH")) {
							Common.OPTIONS_LOADED.TREEVIEW_WIDTH = (int)o;
						} else if(s.Equals("SOFTWARE_WIDTH")) {
							Common.OPTIONS_LOADED.SOFTWARE_WIDTH = (int)o;
						} else if(s.Equals("SOFTWARE_HEIGHT")) {
							Common.OPTIONS_LOADED.SOFTWARE_HEIGHT = (int)o;
						} else if(s.Equals("SOFTWARE_WINDOW_STATE")) {
							Common.OPTIONS_LOADED.SOFTWARE_WINDOW_STATE = (int)o;
						} else if(s.Equals("SOFTWARE_LEFT")) {
							Common.OPTIONS_LOADED.SOFTWARE_LEFT = (int)o;
						} else if(s.Equals("SOFTWARE_TOP")) {
							Common.OPTIONS_LOADED.SOFTWARE_TOP = (int)o;
						} else if(s.Equals("LISTVIEW_COLUMNS_WIDTH")) {
							Common.LISTVIEW_COLUMNS_WIDTH = (System.Collections.Hashtable)o;
						} else if(s.Equals("LAST_USED_NODE")) {
							Common.LAST_USED_NODE = (int[])o;
						}
					}				
					stream.Flush();				
					stream.Close();
				}
			} catch(Exception) {				
				return;
			} finally {
				GC.Collect();
			}
		}
		public static void deserializePlayerState(string filePath) {
			// 500 is used for both when the file can't be read; the finally block applies whatever
			// values result.
			int vol = 500;
			int bal = 500;
			try {
				using(Stream stream = File.Open(filePath,FileMode.Open)) {
					BinaryFormatter bin = new BinaryFormatter();						
					vol = (int)bin.Deserialize(stream);
					bal = (int)bin.Deserialize(stream);				
					stream.Flush();				
					stream.Close();
				}
			} catch(Exception) {		
				// Both are reset because vol may already have been read when reading bal fails.
				vol = 500;
				bal = 500;
			} finally {
				// This runs on success and failure alike, so the player is always given a volume
				// and a balance.
				player.mp3.MP3PlayerWrapper.getInstance().Volume = vol;
				player.mp3.MP3PlayerWrapper.getInstance().Balance = bal;
				GC.Collect();				
			}
		}
		public static void deserializeMediaLibrary(string filePath) {					
			if(filePath == null)
				return;
			try {
				using(Stream stream = File.Open(filePath,FileMode.Open)) {
					BinaryFormatter bin = new BinaryFormatter();						
					// The file holds one object array: index 0 is the library tree and index 1 the
					// watcher manager, and both replace the current static instances.
					object[] o = (object[])bin.Deserialize(stream);
					MediaLibrary.Tree = (personal.collections.tree.Tree)o[0];				
					personal.io.filesystemwatcher.FileSystemWatcherManager.Instance = (personal.io.filesystemwatcher.FileSystemWatcherManager)o[1];
					stream.Flush();				
					stream.Close();
				}
			} catch(Exception) {				
				return;
			} finally {
				GC.Collect();
			}
		}
	}
}
