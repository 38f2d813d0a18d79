/*
 * Round-trips the library, the options and the player state through Serializer and Deserializer
 * files in a fresh folder. Each test changes the live values between saving and loading, so its
 * assertions can only pass on what was read back.
 */
using System.IO;
using lanvatec.collections.tree;
using lanvatec.player.mp3;
using lanvatec.util.picker;
using personal.collections.tree;
using Xunit;

namespace lanvatec.Tests
{
	[Collection("program")]
	public class LibraryFileTests
	{
		[Fact]
		public void LibraryWithSubPlaylistAndSongIsSavedAndOpenedAgain()
		{
			string folder = Songs.Folder();
			string song = Songs.Mp3(Path.Combine(folder, "a.mp3"), 1, "Artist", "Title", "Album", null);
			MediaLibrary.Tree.clear();
			Playlist rock = new Playlist("Rock");
			MediaLibrary.Tree.addBranch(rock, MediaLibrary.Tree.getRoot());
			MP3Item mp3 = new MP3Item(song);
			// A play count of 3 shows that the item's fields are saved, not just the song's path.
			mp3.playCount = 3;
			MediaLibrary.Tree.addLeaf(new Leaf[] { new Leaf(song, mp3) }, rock);
			string path = Path.Combine(folder, "Library.mlb");

			Serializer.serializeMediaLibrary(path);
			MediaLibrary.Tree.clear();
			// The picker is unhooked from the tree while the file is read back and hooked again
			// afterwards.
			PickerManager.getInstance().picker.unhook();
			Deserializer.deserializeMediaLibrary(path);
			PickerManager.getInstance().picker.hook();

			Branch root = MediaLibrary.Tree.getRoot();
			Assert.Equal("Library", root.Name);
			System.Collections.IEnumerator branches = root.getBranches();
			Assert.True(branches.MoveNext());
			Branch loaded = (Branch) branches.Current;
			Assert.Equal("Rock", loaded.Name);
			Assert.Equal(1, MediaLibrary.Tree.getLeavesCount(loaded));
			// getLeaf by path returns the loaded leaf, whose item carries the saved play count.
			Assert.Equal(3, ((MP3Item) MediaLibrary.Tree.getLeaf(song).Content).playCount);
		}

		[Fact]
		public void OptionsAndPlayerStateAreSavedAndReadBack()
		{
			string folder = Songs.Folder();
			// Each value set here differs from the ones put in place before loading.
			Common.OPTIONS_CURRENT.TREEVIEW_WIDTH = 234;
			Common.OPTIONS_CURRENT.SOFTWARE_WINDOW_STATE = Common.Options.SOFTWARE_WINDOW_STATE_MAXIMIZED;
			Common.OPTIONS_CURRENT.PLAY_SONG_AT_STARTUP = true;
			Common.LAST_USED_NODE = new int[] { 0, 2 };
			Common.LISTVIEW_COLUMNS_WIDTH = new System.Collections.Hashtable();
			Common.DEFAULT_PLAYER_SETTINGS = Path.Combine(folder, "Player.plc");
			MP3PlayerWrapper.getInstance().Volume = 250;
			MP3PlayerWrapper.getInstance().Balance = 700;

			Serializer.serializeOptions(Path.Combine(folder, "Options.opt"));
			Serializer.serializePlayerState(Common.DEFAULT_PLAYER_SETTINGS);
			// LAST_USED_NODE, the volume and the balance are reset, so only the files can bring
			// back the values asserted below.
			Common.LAST_USED_NODE = null;
			MP3PlayerWrapper.getInstance().Volume = 500;
			MP3PlayerWrapper.getInstance().Balance = 500;
			Deserializer.deserializeOptions(Path.Combine(folder, "Options.opt"));
			Deserializer.deserializePlayerState(Common.DEFAULT_PLAYER_SETTINGS);

			Assert.Equal(234, Common.OPTIONS_LOADED.TREEVIEW_WIDTH);
			Assert.Equal(Common.Options.SOFTWARE_WINDOW_STATE_MAXIMIZED, Common.OPTIONS_LOADED.SOFTWARE_WINDOW_STATE);
			Assert.True(Common.OPTIONS_LOADED.PLAY_SONG_AT_STARTUP);
			Assert.Equal(new int[] { 0, 2 }, Common.LAST_USED_NODE);
			// Volume and balance are accepted within 5 of 250 and 700 rather than exactly.
			Assert.InRange(MP3PlayerWrapper.getInstance().Volume, 245, 255);
			Assert.InRange(MP3PlayerWrapper.getInstance().Balance, 695, 705);
			// Both option sets are turned off again because the tests in the "program" collection
			// share this static state.
			Common.OPTIONS_CURRENT.PLAY_SONG_AT_STARTUP = false;
			Common.OPTIONS_LOADED.PLAY_SONG_AT_STARTUP = false;
		}
	}
}
