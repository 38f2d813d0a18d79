/*
 * Builds the library view the way the main form does, then checks the nodes and the list rows it
 * shows. These cover the Library node and its playlists, the generated Queued, Recently Added,
 * Recently Played and Top 25 nodes, and how saved preferences change node names. Songs are written
 * as tagged MP3 files, added to the shared MediaLibrary tree and fetched back by path. Each test
 * clears the shared tree first and calls Close on its view, so the generated nodes stop reacting
 * to the picker and player once the form is gone.
 */
using System.IO;
using System.Windows.Forms;
using lanvatec.collections.tree;
using lanvatec.io.fileinfo.mp3;
using lanvatec.util.picker;
using lanvatec.windows.forms.treelistview;
using personal.collections.tree;
using Xunit;

namespace lanvatec.Tests
{
	[Collection("program")]
	public class TreeListViewTests
	{
		/// <summary>
		/// The tree as frmMain builds it: Library's node, its playlists, then the generated ones.
		/// </summary>
		internal static TreeListView Library(Form form)
		{
			TreeListView view = new TreeListView();
			view.Dock = DockStyle.Fill;
			form.Controls.Add(view);
			form.Show();
			// Node 0 wraps the tree's root, and its child nodes are the playlists under it.
			view.treeView.Nodes.Add(new PlaylistTreeNode(view, 0, MediaLibrary.Tree.getRoot()));
			view.treeView.SelectedNode = view.treeView.Nodes[0];
			MediaLibrary.Tree.fakeCreation(true, false);
			view.CreateGeneratedPlaylists();
			return view;
		}

		/// <summary>
		/// Unhooks the generated nodes from the player and the picker, as frmMain's next
		/// CreateGeneratedPlaylists would, so a closed view gets no more events.
		/// </summary>
		internal static void Close(TreeListView view)
		{
			// Only generated nodes are unhooked; the Library node is left as it is.
			foreach (System.Windows.Forms.TreeNode node in view.treeView.Nodes)
				if (node is AGeneratedTreeNode)
					((AGeneratedTreeNode) node).unhook();
		}

		internal static Leaf Song(string folder, string name, Branch playlist)
		{
			return Song(folder, name, playlist, 5);
		}

		internal static Leaf Song(string folder, string name, Branch playlist, double seconds)
		{
			string path = Songs.Mp3(Path.Combine(folder, name + ".mp3"), seconds, "Artist " + name, "Title " + name, "Album", null);
			MP3Item mp3 = new MP3Item(path);
			// The duration is set from the requested length, not measured from the file.
			mp3.duration = seconds;
			ID3TAGOperationWrapper.getInstance().readID3v1TAG(mp3);
			ID3TAGOperationWrapper.getInstance().readID3v2TAG(mp3);
			Leaf leaf = new Leaf(path, mp3);
			MediaLibrary.Tree.addLeaf(new Leaf[] { leaf }, playlist);
			// The leaf is fetched again by path, so the caller gets whatever the tree holds for
			// it.
			return MediaLibrary.Tree.getLeaf(path);
		}

		[Fact]
		public void PlaylistListsItsSongsAndItsSubPlaylistsAndGeneratedNodesFollow()
		{
			string folder = Songs.Folder();
			MediaLibrary.Tree.clear();
			Playlist rock = new Playlist("Rock");
			MediaLibrary.Tree.addBranch(rock, MediaLibrary.Tree.getRoot());
			// Song a sits directly under the root and song b sits in Rock.
			Leaf first = Song(folder, "a", MediaLibrary.Tree.getRoot());
			Song(folder, "b", rock);
			using (Form form = new Form())
			{
				TreeListView view = Library(form);
				string[] names = new string[view.treeView.Nodes.Count];
				for (int i = 0; i < names.Length; i++)
					names[i] = view.treeView.Nodes[i].Text;
				// Library counts both songs, including the one in Rock. Rock is a child node, so
				// the top level holds only Library and the four generated nodes.
				Assert.Equal(new string[] { "Library (2)", "Queued", "Recently Added", "Recently Played", "Top 25" }, names);
				view.treeView.SelectedNode = view.treeView.Nodes[0];
				// Library also lists songs from nested playlists, so it shows 2 rows where Rock
				// alone shows 1.
				Assert.Equal(2, view.listView.Items.Count);
				Assert.Equal(Common.LISTVIEW_SHOWN_COLUMNS.Length, view.listView.Columns.Count);
				Assert.Equal("Name", view.listView.Columns[0].Text);
				Assert.Equal("Artist", view.listView.Columns[1].Text);

				view.treeView.SelectedNode = view.treeView.Nodes[0].Nodes[0];
				Assert.Single(view.listView.Items);

				view.treeView.SelectedNode = view.treeView.Nodes[1];
				Assert.Empty(view.listView.Items);
				// Queueing while Queued is selected refills the list at once, and the seventh
				// column reads (1).
				PickerManager.getInstance().queue((MP3Item) first.Content);
				Assert.Single(view.listView.Items);
				Assert.Equal("(1)", view.listView.Items[0].SubItems[6].Text);
				// The picker is shared, so the song is taken off the queue before the test ends.
				PickerManager.getInstance().unqueue((MP3Item) first.Content);
				Assert.Empty(view.listView.Items);

				view.treeView.SelectedNode = view.treeView.Nodes[2];
				Assert.Equal(2, view.listView.Items.Count);

				// Building the generated nodes again replaces them instead of adding a second set,
				// so the count stays at 5.
				view.CreateGeneratedPlaylists();
				Assert.Equal(5, view.treeView.Nodes.Count);
				Close(view);
			}
		}
	
		[Fact]
		public void PreferencesSaveAppliesAndWritesTheCheckBoxesAndTheTreeNamesFollow()
		{
			MediaLibrary.Tree.clear();
			// Saving writes to a fresh temporary file instead of the default path.
			Common.DEFAULT_OPTIONS = Path.Combine(Songs.Folder(), "Options.opt");
			// As the program holds them once its options were saved at an exit.
			Common.LISTVIEW_COLUMNS_WIDTH = new System.Collections.Hashtable();
			Common.LAST_USED_NODE = new int[] { 0 };
			Common.OPTIONS_CURRENT.SHOW_NUMBER_OF_SONGS_IN_PLAYLIST = true;
			Common.OPTIONS_CURRENT.PLAY_SONG_AT_STARTUP = false;
			using (Form form = new Form())
			using (frmOptions options = new frmOptions())
			{
				TreeListView view = Library(form);
				// Select all is clicked before the count box is unchecked, so PLAY_SONG_AT_STARTUP
				// ends true while counts are off.
				options.Show();
				((Button) options.Controls.Find("butSelectAll", false)[0]).PerformClick();
				((CheckBox) options.Controls.Find("cbShowNumberOfSongsInPlaylist", false)[0]).Checked = false;
				((Button) options.Controls.Find("butSave", false)[0]).PerformClick();

				Assert.True(Common.OPTIONS_CURRENT.PLAY_SONG_AT_STARTUP);
				Assert.False(Common.OPTIONS_CURRENT.SHOW_NUMBER_OF_SONGS_IN_PLAYLIST);
				// Names are refreshed by hand; with counts off, Library loses its bracketed
				// number.
				view.updateTreeViewNames();
				Assert.Equal("Library", view.treeView.Nodes[0].Text);
				Close(view);
			}
			// Reading the file back into OPTIONS_LOADED checks that Save wrote the checkbox states
			// and did not only apply them.
			Deserializer.deserializeOptions(Common.DEFAULT_OPTIONS);
			Assert.True(Common.OPTIONS_LOADED.PLAY_SONG_AT_STARTUP);
			Assert.False(Common.OPTIONS_LOADED.SHOW_NUMBER_OF_SONGS_IN_PLAYLIST);
			// Both option sets go back to counts shown and no autoplay, so later tests are not
			// affected.
			Common.OPTIONS_CURRENT.SHOW_NUMBER_OF_SONGS_IN_PLAYLIST = Common.OPTIONS_LOADED.SHOW_NUMBER_OF_SONGS_IN_PLAYLIST = true;
			Common.OPTIONS_CURRENT.PLAY_SONG_AT_STARTUP = Common.OPTIONS_LOADED.PLAY_SONG_AT_STARTUP = false;
		}
	}
}
