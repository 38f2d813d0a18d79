/*
 * Drives the library through its control, its background operations, the picker, the player, the
 * folder watcher and the clean-up form, then checks the tree, the list and the song items.
 * Background operations hand their results to the form, so the tests wait through WaitFor, which
 * pumps messages until a condition holds and the tree's lock is free. Each test starts from
 * MediaLibrary.Tree.clear(), and the Collection attribute keeps these tests from running alongside
 * the other classes that share the same singletons.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using lanvatec.collections.tree;
using lanvatec.io.filelister;
using lanvatec.player.mp3;
using lanvatec.threading;
using lanvatec.util.picker;
using lanvatec.windows.forms.playercontrol;
using lanvatec.windows.forms.treelistview;
using personal.collections.tree;
using ListViewItem = lanvatec.windows.forms.treelistview.ListViewItem;
using Xunit;

namespace lanvatec.Tests
{
	[Collection("program")]
	public class LibraryTests
	{
		/// <summary>
		/// Waits for the library's threads, letting the form run what they hand to it.
		/// </summary>
		internal static void WaitFor(Func<bool> done)
		{
			// The condition is polled every 20 ms for up to 15 seconds, with pending messages
			// handled between checks.
			DateTime end = DateTime.Now.AddSeconds(15);
			while (!done() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			// A thread holds the tree until it has raised all its events; a form closed before
			// then would make it fail and keep the tree locked.
			Assert.True(Monitor.TryEnter(MediaLibrary.Tree, 15000));
			Monitor.Exit(MediaLibrary.Tree);
			// After the lock is released, messages are pumped once more so events raised just
			// before the release are handled before the final check.
			Application.DoEvents();
			Assert.True(done());
		}

		/// <summary>
		/// Finds a menu item by its text instead of its index, and throws ArgumentException with
		/// that text when no item matches.
		/// </summary>
		private static MenuItem Item(Menu menu, string text)
		{
			foreach (MenuItem item in menu.MenuItems)
				if (item.Text == text)
					return item;
			throw new ArgumentException(text);
		}

		private static Playlist Add(string name, Branch parent)
		{
			Playlist playlist = new Playlist(name);
			MediaLibrary.Tree.addBranch(playlist, parent);
			return playlist;
		}

		private static MP3Item Mp3(Leaf leaf)
		{
			return (MP3Item) leaf.Content;
		}

		[Fact]
		public void FilesFolderAndM3uAreAddedWithTagsAndLength()
		{
			string folder = Songs.Folder();
			string a = Songs.Mp3(Path.Combine(folder, "a.mp3"), 2, "Artist A", "Title A", "Album", null);
			string wav = Songs.Wav(Path.Combine(folder, "b.wav"), 1);
			Directory.CreateDirectory(Path.Combine(folder, "sub"));
			string c = Songs.Mp3(Path.Combine(folder, "sub", "c.mp3"), 3, null, null, null, "Artist C");
			string m3u = Path.Combine(folder, "list.m3u");
			File.WriteAllText(m3u, "#EXTM3U\n#EXTINF:2,Song A\n" + a + "\n#EXTINF:-1,Song C\n" + c + "\n");
			// A plain playlist: paths relative to its folder, one length without a title.
			string plain = Path.Combine(folder, "plain.m3u");
			// The plain playlist lists b.wav, sub/c.mp3 and a.mp3, so importedPlain ends with 3
			// songs.
			File.WriteAllText(plain, "b.wav\n" + Path.Combine("sub", "c.mp3") + "\n#EXTINF:2\na.mp3\n");
			MediaLibrary.Tree.clear();
			Playlist fromFolder = Add("Folder", MediaLibrary.Tree.getRoot());
			Playlist imported = Add("Imported", MediaLibrary.Tree.getRoot());
			Playlist importedPlain = Add("Plain", MediaLibrary.Tree.getRoot());
			using (Form form = new Form())
			{
				TreeListView view = TreeListViewTests.Library(form);
				// Library is selected so the list shows the root's songs, which the first wait
				// counts.
				view.treeView.SelectedNode = view.treeView.Nodes[0];

				new AddLeavesFromFileToPlaylist(new ArrayList(new string[] { a, wav }), MediaLibrary.Tree.getRoot(), "Add files").start();
				WaitFor(() => view.listView.Items.Count == 2);
				// The folder holds a.mp3, b.wav and sub/c.mp3, so fromFolder ends with 3 songs.
				new AddLeavesFromFileToPlaylist(FileLister.getFolderfiles(folder, Common.SUPPORTED_FILE_TYPES_EXTENSIONS_WITH_ASTERIX, true), fromFolder, "Add folder").start();
				WaitFor(() => MediaLibrary.Tree.getLeavesCount(fromFolder) == 3);
				new AddLeavesAndBranchesFromLibraryFileToPlaylist(m3u, imported, "Import").start();
				WaitFor(() => MediaLibrary.Tree.getLeavesCount(imported) == 2);
				new AddLeavesAndBranchesFromLibraryFileToPlaylist(plain, importedPlain, "Import plain").start();
				WaitFor(() => MediaLibrary.Tree.getLeavesCount(importedPlain) == 3);

				// Library ends with 3 songs, not one per add: a, b.wav and c are each added once,
				// and the later adds and imports reuse the same leaves.
				WaitFor(() => view.listView.Items.Count == 3 && view.treeView.Nodes[0].Text == "Library (3)");
				MP3Item song = Mp3(MediaLibrary.Tree.getLeaf(a));
				Assert.Equal("Artist A", song.id3.Artist);
				// Each length must be within 0.1 s of what the file was made with: 2 s for a, 1 s
				// for b.wav and 3 s for c.
				Assert.InRange(song.duration, 1.9, 2.1);
				Assert.InRange(Mp3(MediaLibrary.Tree.getLeaf(wav)).duration, 0.99, 1.01);
				MP3Item fromM3u = Mp3(MediaLibrary.Tree.getLeaf(c));
				Assert.Equal("Artist C", fromM3u.id3.Artist);
				Assert.InRange(fromM3u.duration, 2.9, 3.1);
				// Column 1 of a song's row shows its artist.
				Assert.Equal("Artist A", ListViewItemFactory.getInstance().getItem(MediaLibrary.Tree.getLeaf(a)).SubItems[1].Text);
				TreeListViewTests.Close(view);
			}
		}

		[Fact]
		public void PlaylistIsMadeRenamedAndDeletedFromTheTreeMenu()
		{
			MediaLibrary.Tree.clear();
			using (Form form = new Form())
			{
				TreeListView view = TreeListViewTests.Library(form);
				view.treeView.SelectedNode = view.treeView.Nodes[0];

				// The new playlist is selected with its editor open, and EndEdit(true) cancels the
				// edit so the default name stays.
				Item(view.treeViewContextMenu, "New Playlist").PerformClick();
				PlaylistTreeNode node = (PlaylistTreeNode) view.treeView.SelectedNode;
				Assert.Equal("New Playlist", node.branch.Name);
				Assert.Same(view.treeView.Nodes[0], node.Parent);
				node.EndEdit(true);

				Item(view.treeViewContextMenu, "Rename").PerformClick();
				// The text goes into any TextBox child of the tree, which is the editor while an
				// edit is open; EndEdit(false) then commits it through treeView_AfterLabelEdit.
				foreach (Control control in view.treeView.Controls)
					if (control is TextBox)
						control.Text = "Jazz";
				node.EndEdit(false);
				Assert.Equal("Jazz", node.branch.Name);
				Assert.Equal("Jazz (0)", node.Text);

				// Deleting detaches the branch and selects its parent, Library.
				Item(view.treeViewContextMenu, "Delete").PerformClick();
				Assert.Null(node.branch.getParent());
				Assert.Equal(0, MediaLibrary.Tree.getBranchesCount());
				Assert.Empty(view.treeView.Nodes[0].Nodes);
				Assert.Same(view.treeView.Nodes[0], view.treeView.SelectedNode);
				TreeListViewTests.Close(view);
			}
		}

		[Fact]
		public void QueueComesFirstThenRandomFromCheckedPlaylistsAndPreviousWalksBack()
		{
			string folder = Songs.Folder();
			MediaLibrary.Tree.clear();
			Branch root = MediaLibrary.Tree.getRoot();
			Leaf a = TreeListViewTests.Song(folder, "a", root);
			Leaf b = TreeListViewTests.Song(folder, "b", root);
			Playlist off = Add("Off", root);
			Leaf c = TreeListViewTests.Song(folder, "c", off);
			MediaLibrary.Tree.deactivateBranch(off);
			PickerManager picker = PickerManager.getInstance();

			// Queue numbers are positions: b is queued first and a second, so a holds 2. Each next
			// plays the head of the queue and moves a forward, from 2 to 1 to 0.
			picker.queue(Mp3(b));
			picker.queue(Mp3(a));
			Assert.Equal(2, Mp3(a).queue);
			picker.next();
			Assert.Same(Mp3(b), MP3PlayerWrapper.getInstance().Current);
			Assert.Equal(1, Mp3(a).queue);
			picker.next();
			Assert.Same(Mp3(a), MP3PlayerWrapper.getInstance().Current);
			Assert.Equal(0, Mp3(a).queue);
			// c is queued and unqueued again, and its playlist is inactive, so 20 random picks
			// must never choose it.
			picker.queue(Mp3(c));
			picker.unqueue(Mp3(c));
			for (int i = 0; i < 20; i++)
			{
				picker.next();
				Assert.NotSame(Mp3(c), MP3PlayerWrapper.getInstance().Current);
			}
			MediaLibrary.Tree.activateBranch(off);
			bool cPlayed = false;
			// Once Off is active again, c is one of 3 possible picks, so it gets up to 40 tries to
			// be played.
			for (int i = 0; i < 40 && !cPlayed; i++)
			{
				picker.next();
				cPlayed = MP3PlayerWrapper.getInstance().Current == Mp3(c);
			}
			Assert.True(cPlayed);

			// previous returns to the song played before b, which is a.
			picker.next(Mp3(a));
			picker.next(Mp3(b));
			picker.previous();
			Assert.Same(Mp3(a), MP3PlayerWrapper.getInstance().Current);
			MP3PlayerWrapper.getInstance().Stop();

			// File > New clears the library: the picker answers each clear once, however many
			// came before.
			QueueChanges changes = new QueueChanges();
			picker.picker.hookToQueue(changes);
			MediaLibrary.Tree.clear();
			// The count is reset after the first clear, so only the second clear is counted.
			changes.count = 0;
			MediaLibrary.Tree.clear();
			picker.picker.unhookFromQueue(changes);
			Assert.Equal(1, changes.count);
		}

		/// <summary>
		/// Counts the queue-change notifications the picker sends.
		/// </summary>
		private class QueueChanges : IPickerUserListener
		{
			public int count;

			public void onQueueChanged(IList leaves)
			{
				count++;
			}
		}

		[Fact]
		public void PlaylistCheckedUnderAnUncheckedOneStaysInactiveWithItsChildren()
		{
			MediaLibrary.Tree.clear();
			Playlist rock = Add("Rock", MediaLibrary.Tree.getRoot());
			Playlist hard = Add("Hard", rock);
			Playlist heavy = Add("Heavy", hard);
			// With both Rock and Hard inactive, activating Hard alone leaves Heavy inactive
			// because Rock is still off. Activating Rock then makes Heavy active.
			MediaLibrary.Tree.deactivateBranch(rock);
			MediaLibrary.Tree.deactivateBranch(hard);

			MediaLibrary.Tree.activateBranch(hard);
			Assert.False(heavy.isActive());
			MediaLibrary.Tree.activateBranch(rock);
			Assert.True(heavy.isActive());

			Leaf song = TreeListViewTests.Song(Songs.Folder(), "a", heavy);
			// Heavy moves from Hard to directly under Rock, and its song still has an active
			// parent.
			MediaLibrary.Tree.moveBranch(heavy, hard, rock);
			Assert.Same(rock, heavy.getParent());
			Assert.True(song.hasActiveParent());
		}

		[Fact]
		public void EndedSongCountsOnceThenTheNextStartsAndMissingSongIsSkipped()
		{
			string folder = Songs.Folder();
			MediaLibrary.Tree.clear();
			Branch root = MediaLibrary.Tree.getRoot();
			Leaf shortSong = TreeListViewTests.Song(folder, "short", root, 0.3);
			Leaf gone = TreeListViewTests.Song(folder, "gone", root);
			Playlist later = Add("Later", root);
			Leaf longSong = TreeListViewTests.Song(folder, "long", later);
			MediaLibrary.Tree.deactivateBranch(later);
			// The missing song is marked STATE_MISSING and skipped. Longer is inactive, so the
			// only other song the picker can choose is the short one.
			File.Delete(Mp3(gone).filePath);
			using (Form form = new Form())
			{
				SeekEx seek = new SeekEx();
				form.Controls.Add(seek);
				form.Show();
				MP3PlayerWrapper.getInstance().registerPlayerListener(seek);
				try
				{
					PickerManager.getInstance().next(Mp3(gone));
					Assert.Equal(MP3Item.STATE_MISSING, Mp3(gone).state);
					Assert.Same(Mp3(shortSong), MP3PlayerWrapper.getInstance().Current);
					// The long song is queued, so it plays next even though its playlist is
					// inactive.
					PickerManager.getInstance().queue(Mp3(longSong));

					// A busy form: the song ends while the form handles nothing.
					Thread.Sleep(700);
					WaitFor(() => Mp3(shortSong).playCount == 1);
					Assert.InRange((DateTime.Now - Mp3(shortSong).lastPlayedDate).TotalSeconds, 0, 5);
					// Pumping for another 500 ms would show a second count of the same ending, or
					// a count given to the next song.
					DateTime end = DateTime.Now.AddMilliseconds(500);
					while (DateTime.Now < end)
						Application.DoEvents();
					Assert.Same(Mp3(longSong), MP3PlayerWrapper.getInstance().Current);
					Assert.Equal(1, Mp3(shortSong).playCount);
					Assert.Equal(0, Mp3(longSong).playCount);
				}
				finally
				{
					MP3PlayerWrapper.getInstance().unregisterPlayerListener(seek);
					MP3PlayerWrapper.getInstance().Stop();
				}
			}
		}

		[Fact]
		public void WatchedFolderBringsCreatedFilesInAndDeletedOnesOut()
		{
			string folder = Songs.Folder();
			// The song is built first and then copied into the watched folder, so its arrival
			// there is what the watcher sees.
			string outside = Songs.Mp3(Path.Combine(Songs.Folder(), "new.mp3"), 1, "Watched Artist", "New", "Album", null);
			MediaLibrary.Tree.clear();
			Playlist watched = Add("Watched", MediaLibrary.Tree.getRoot());
			personal.io.filesystemwatcher.FileSystemWatcherManager.Instance.AddFilter(".mp3");
			personal.io.filesystemwatcher.FileSystemWatcherManager.Instance.Register(watched, folder, true, 32,
				NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite);
			try
			{
				string copy = Path.Combine(folder, "new.mp3");
				byte[] song = File.ReadAllBytes(outside);
				using (FileStream stream = File.Create(copy))
				{
					// A copy that takes a while: the song is read once it is whole.
					stream.Write(song, 0, 100);
					stream.Flush();
					Thread.Sleep(100);
					stream.Write(song, 100, song.Length - 100);
				}
				WaitFor(() => MediaLibrary.Tree.getLeavesCount(watched) == 1);
				MP3Item created = Mp3(MediaLibrary.Tree.getLeaf(copy));
				Assert.Equal("Watched Artist", created.id3.Artist);
				Assert.InRange(created.duration, 0.9, 1.1);
				File.Delete(copy);
				WaitFor(() => MediaLibrary.Tree.getLeavesCount(watched) == 0);

				// A watched folder that was gone when it was registered can be removed.
				string gone = Path.Combine(folder, "gone");
				// A folder that did not exist when it was registered can still be unregistered,
				// leaving only the real folder watched.
				personal.io.filesystemwatcher.FileSystemWatcherManager.Instance.Register(watched, gone);
				personal.io.filesystemwatcher.FileSystemWatcherManager.Instance.UnRegister(watched, gone);
				Assert.Equal(new string[] { folder }, personal.io.filesystemwatcher.FileSystemWatcherManager.Instance.getFileSystemWatchedFolder(watched));
			}
			finally
			{
				// The real folder is unregistered even when an assertion fails.
				personal.io.filesystemwatcher.FileSystemWatcherManager.Instance.UnRegister(watched, folder);
			}
		}

		[Fact]
		public void RemovedSongLeavesThePlaylistAndItsSubPlaylists()
		{
			string folder = Songs.Folder();
			MediaLibrary.Tree.clear();
			Branch root = MediaLibrary.Tree.getRoot();
			Playlist rock = Add("Rock", root);
			Playlist hard = Add("Hard", rock);
			// Song a is in Rock, Hard and Library, and b is only in Rock, so the list for Rock
			// starts with 2 rows.
			Leaf a = TreeListViewTests.Song(folder, "a", rock);
			MediaLibrary.Tree.addLeaf(new Leaf[] { a }, hard);
			MediaLibrary.Tree.addLeaf(new Leaf[] { a }, root);
			TreeListViewTests.Song(folder, "b", rock);
			using (Form form = new Form())
			{
				TreeListView view = TreeListViewTests.Library(form);
				view.treeView.SelectedNode = view.treeView.Nodes[0].Nodes[0];
				Assert.Equal(2, view.listView.Items.Count);

				// Removing a from Rock also takes it out of Hard, while Library keeps it.
				new RemoveLeavesFromItemsFromPlaylist(new ArrayList(new object[] { ListViewItemFactory.getInstance().getItem(a) }), rock, "Remove").start();
				WaitFor(() => view.listView.Items.Count == 1);
				Assert.False(rock.hasLeaf(a));
				Assert.False(hard.hasLeaf(a));
				Assert.True(root.hasLeaf(a));
				TreeListViewTests.Close(view);
			}
		}

		[Fact]
		public void CopiedSongStaysAndMovedSongLeavesItsPlaylistAndSubPlaylists()
		{
			string folder = Songs.Folder();
			MediaLibrary.Tree.clear();
			Branch root = MediaLibrary.Tree.getRoot();
			Playlist rock = Add("Rock", root);
			Playlist hard = Add("Hard", rock);
			Playlist jazz = Add("Jazz", root);
			Leaf a = TreeListViewTests.Song(folder, "a", rock);
			Leaf b = TreeListViewTests.Song(folder, "b", rock);
			MediaLibrary.Tree.addLeaf(new Leaf[] { b }, hard);

			// A copy leaves a in Rock, whereas moving b out of Rock also removes it from Hard.
			new AddLeavesFromItemsToPlaylist(new ArrayList(new object[] { ListViewItemFactory.getInstance().getItem(a) }), jazz, "Copy").start();
			WaitFor(() => jazz.hasLeaf(a));
			Assert.True(rock.hasLeaf(a));
			new MoveLeavesFromItemsToPlaylist(new ArrayList(new object[] { ListViewItemFactory.getInstance().getItem(b) }), rock, jazz, "Move").start();

			Assert.True(jazz.hasLeaf(b));
			Assert.False(rock.hasLeaf(b));
			Assert.False(hard.hasLeaf(b));
		}

		[Fact]
		public void CleanLibraryRemovesSongsWhoseFileIsGone()
		{
			string folder = Songs.Folder();
			MediaLibrary.Tree.clear();
			Branch root = MediaLibrary.Tree.getRoot();
			Playlist rock = Add("Rock", root);
			// The missing song is in both Library and Rock, and cleaning leaves only the kept song
			// in the whole library.
			Leaf kept = TreeListViewTests.Song(folder, "kept", rock);
			Leaf gone = TreeListViewTests.Song(folder, "gone", root);
			MediaLibrary.Tree.addLeaf(new Leaf[] { gone }, rock);
			File.Delete(Mp3(gone).filePath);
			using (frmCleanLibrary clean = new frmCleanLibrary())
			{
				clean.Show();
				((Button) clean.Controls.Find("butStart", false)[0]).PerformClick();
				WaitFor(() => MediaLibrary.Tree.getLeavesCount() == 1);
			}
			Assert.Same(kept, MediaLibrary.Tree.getLeaf(Mp3(kept).filePath));
			Assert.False(root.hasLeaf(gone));
			Assert.False(rock.hasLeaf(gone));
		}

		[Fact]
		public void SongDeletedFromDiskLeavesLibraryAndItsPlaylists()
		{
			string folder = Songs.Folder();
			MediaLibrary.Tree.clear();
			Branch root = MediaLibrary.Tree.getRoot();
			Playlist rock = Add("Rock", root);
			// Song a is in Library and Rock. Deleting it from disk removes the file, its place in
			// Rock and its leaf, and Library drops to "Library (1)".
			Leaf a = TreeListViewTests.Song(folder, "a", root);
			MediaLibrary.Tree.addLeaf(new Leaf[] { a }, rock);
			TreeListViewTests.Song(folder, "b", root);
			using (Form form = new Form())
			{
				TreeListView view = TreeListViewTests.Library(form);
				view.treeView.SelectedNode = view.treeView.Nodes[0];
				Assert.Equal(2, view.listView.Items.Count);

				new RemoveLeavesFromItemsFromDisk(new ArrayList(new object[] { ListViewItemFactory.getInstance().getItem(a) }), "Delete").start();
				WaitFor(() => view.listView.Items.Count == 1 && view.treeView.Nodes[0].Text == "Library (1)");
				Assert.False(File.Exists(Mp3(a).filePath));
				Assert.False(rock.hasLeaf(a));
				Assert.Null(MediaLibrary.Tree.getLeaf(Mp3(a).filePath));
				TreeListViewTests.Close(view);
			}
		}

		[Fact]
		public void SortPutsBlanksLastBothWays()
		{
			string folder = Songs.Folder();
			MediaLibrary.Tree.clear();
			Branch root = MediaLibrary.Tree.getRoot();
			ListViewItem b = ListViewItemFactory.getInstance().getItem(TreeListViewTests.Song(folder, "b", root));
			ListViewItem a = ListViewItemFactory.getInstance().getItem(TreeListViewTests.Song(folder, "a", root));
			// This song is made with no tag values, so its column 1 is blank.
			string blankPath = Songs.Mp3(Path.Combine(folder, "blank.mp3"), 1, null, null, null, null);
			Leaf blankLeaf = new Leaf(blankPath, new MP3Item(blankPath));
			MediaLibrary.Tree.addLeaf(new Leaf[] { blankLeaf }, root);
			ListViewItem blank = ListViewItemFactory.getInstance().getItem(blankLeaf);
			ListViewItem[] items = { blank, b, a };

			// Ascending puts a before b and descending puts b before a, while the blank song stays
			// last both ways.
			Array.Sort(items, new ListViewItemComparer(1, SortOrder.Ascending));
			Assert.Equal(new ListViewItem[] { a, b, blank }, items);
			Array.Sort(items, new ListViewItemComparer(1, SortOrder.Descending));
			Assert.Equal(new ListViewItem[] { b, a, blank }, items);
			// Equal values compare equal: a blank with itself, two songs out of the queue (column 6).
			Assert.Equal(0, new ListViewItemComparer(1, SortOrder.Ascending).Compare(blank, blank));
			Assert.Equal(0, new ListViewItemComparer(6, SortOrder.Ascending).Compare(a, b));
		}
	}
}
