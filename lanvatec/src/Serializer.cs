/*
 * Writes three kinds of saved state to files with BinaryFormatter: the option settings as
 * alternating name and value entries, the player's volume and balance, and the media library tree
 * together with the file watcher manager. Each public method takes a path and does nothing when it
 * is null. Otherwise it recreates the file with FileMode.Create, so an older file is truncated,
 * and catches and discards any exception. Each method also calls GC.Collect in its finally block,
 * so a collection runs whether writing succeeded or not. The methods share no state and can be
 * called in any order.
 */
namespace lanvatec
{
	using System;
	using System.IO;
	using System.Windows.Forms;
	using System.Runtime.Serialization.Formatters.Binary;


	using lanvatec.player;
	using lanvatec.player.mp3;

	using lanvatec.collections.tree;
	using lanvatec.util;

	using personal.io.filesystemwatcher;
	using personal.collections.tree;


	public class Serializer
	{
		#region serialization functions
		public static void serializeOptions(string filePath)
		{
			if(filePath == null)
				return;

			try
			{
				using(System.IO.Stream serializationFile = System.IO.File.Open(filePath, System.IO.FileMode.Create))
				{
		
					System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new BinaryFormatter();

					// The leading 12 equals the number of name and value pairs written below it.
					binaryFormatter.Serialize(serializationFile, 12);

					// Each setting is written as its name string followed by its value, so the
					// stream alternates string, value, string, value.
					binaryFormatter.Serialize(serializationFile, "SHOW_LANVATEC_SONG_IN_MESSENGER");
					binaryFormatter.Serialize(serializationFile, Common.OPTIONS_CURRENT.SHOW_LANVATEC_SONG_IN_MESSENGER);

					binaryFormatter.Serialize(serializationFile, "PLAY_SONG_AT_STARTUP");
					binaryFormatter.Serialize(serializationFile, Common.OPTIONS_CURRENT.PLAY_SONG_AT_STARTUP);

					binaryFormatter.Serialize(serializationFile, "SHOW_NUMBER_OF_SONGS_IN_PLAYLIST");
					binaryFormatter.Serialize(serializationFile, Common.OPTIONS_CURRENT.SHOW_NUMBER_OF_SONGS_IN_PLAYLIST);

					binaryFormatter.Serialize(serializationFile, "TREEVIEW_WIDTH");
					binaryFormatter.Serialize(serializationFile, Common.OPTIONS_CURRENT.TREEVIEW_WIDTH);

					binaryFormatter.Serialize(serializationFile, "SOFTWARE_WIDTH");
					binaryFormatter.Serialize(serializationFile, Common.OPTIONS_CURRENT.SOFTWARE_WIDTH);

					binaryFormatter.Serialize(serializationFile, "SOFTWARE_HEIGHT");
					binaryFormatter.Serialize(serializationFile, Common.OPTIONS_CURRENT.SOFTWARE_HEIGHT);

					binaryFormatter.Serialize(serializationFile, "SOFTWARE_WINDOW_STATE");
					binaryFormatter.Serialize(serializationFile, Common.OPTIONS_CURRENT.SOFTWARE_WINDOW_STATE);

					binaryFormatter.Serialize(serializationFile, "SOFTWARE_LEFT");
					binaryFormatter.Serialize(serializationFile, Common.OPTIONS_CURRENT.SOFTWARE_LEFT);

					binaryFormatter.Serialize(serializationFile, "SOFTWARE_TOP");
					binaryFormatter.Serialize(serializationFile, Common.OPTIONS_CURRENT.SOFTWARE_TOP);

					binaryFormatter.Serialize(serializationFile, "OBTAIN_ALBUM_IMAGE_FROM_WEB");
					binaryFormatter.Serialize(serializationFile, Common.OPTIONS_CURRENT.OBTAIN_ALBUM_IMAGE_FROM_WEB);

					binaryFormatter.Serialize(serializationFile, "LISTVIEW_COLUMNS_WIDTH");
					// Unlike the entries above, the column widths and the last used node come from
					// Common directly, not from Common.OPTIONS_CURRENT.
					binaryFormatter.Serialize(serializationFile, Common.LISTVIEW_COLUMNS_WIDTH);

					binaryFormatter.Serialize(serializationFile, "LAST_USED_NODE");
					binaryFormatter.Serialize(serializationFile, Common.LAST_USED_NODE);

					serializationFile.Flush();
					serializationFile.Close();
				}
			}
			catch(Exception)
			{
			}
			finally
			{
				// Force Garbage Collection
				System.GC.Collect();
			}
		}

		public static void serializePlayerState(string filePath)
		{
			if(filePath == null)
				return;

			try
			{
				using(System.IO.Stream serializationFile = System.IO.File.Open(filePath, System.IO.FileMode.Create))
				{
		
					System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new BinaryFormatter();

					// Only two values are written, with no names or count, so their order (volume
					// first, then balance) is all that tells them apart.
					binaryFormatter.Serialize(serializationFile, MP3PlayerWrapper.getInstance().Volume);
					binaryFormatter.Serialize(serializationFile, MP3PlayerWrapper.getInstance().Balance);

					serializationFile.Flush();
					serializationFile.Close();
				}
			}
			catch(Exception)
			{
			}
			finally
			{
				// Force Garbage Collection
				System.GC.Collect();
			}
		}


		public static void serializeMediaLibrary(string filePath)
		{
			if(filePath == null)
				return;

			// With no tree there is nothing to save, and an existing file at filePath is left
			// untouched because it has not been opened yet.
			if(MediaLibrary.Tree == null)
				return;

			try
			{
				using(System.IO.Stream serializationFile = System.IO.File.Open(filePath, System.IO.FileMode.Create))
				{
		
					System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new BinaryFormatter();

					// Passing both objects in one array serializes them as one object graph, so an
					// object reachable from both is stored once and shared references are kept.
					object[] objects = {MediaLibrary.Tree, FileSystemWatcherManager.Instance};

					binaryFormatter.Serialize(serializationFile, objects);

					serializationFile.Flush();
					serializationFile.Close();
				}
			}
			catch(Exception)
			{
			}
			finally
			{
				// Force Garbage Collection
				System.GC.Collect();
			}
		}

		#endregion		
	}
}
