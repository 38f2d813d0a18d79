/*
 * Checks that playing a song makes AlbumEx fetch a cover through an image search. A Python script
 * serves PNG covers from a folder on a free loopback port and is set as the default web proxy, so
 * every request the grabber makes reaches it. Three songs with the same artist and album are
 * played in turn, and each must bring back the red cover.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using lanvatec.collections.tree;
using lanvatec.player.mp3;
using lanvatec.util.picker;
using lanvatec.windows.forms.playercontrol;
using personal.drawing;
using Xunit;

namespace lanvatec.Tests
{
	[Collection("program")]
	public class CoverTests
	{
		/// <summary>
		/// Writes an 8x8 PNG of a single colour named after a search key; the test later reads its
		/// centre pixel at (4, 4).
		/// </summary>
		private static void Cover(string folder, string name, Color color)
		{
			using (Bitmap bitmap = new Bitmap(8, 8))
			{
				using (Graphics graphics = Graphics.FromImage(bitmap))
					graphics.Clear(color);
				bitmap.Save(Path.Combine(folder, name + ".png"), ImageFormat.Png);
			}
		}

		/// <summary>
		/// The image search stand-in is the proxy: every request the grabber makes goes to it.
		/// </summary>
		[Fact]
		public void CoverOfEachSongComesFromTheSearchForArtistAndAlbum()
		{
			string covers = Songs.Folder();
			// The red cover's name is the song's artist "Tom &" and album "Jerry Hits" joined by a
			// space, while the blue one shares only the first word.
			Cover(covers, "Tom & Jerry Hits", Color.Red);
			Cover(covers, "Tom Zed", Color.Blue);
			// Binding port 0 lets the system choose a free port, and the listener is stopped so
			// the script can bind that port itself.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint) free.LocalEndpoint).Port;
			free.Stop();
			string stub = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/imagesearch/imagesearch.py"));
			// The script gets its own path, the covers folder and the port. The paths are quoted
			// in case they contain spaces.
			ProcessStartInfo start = new ProcessStartInfo("python3", "\"" + stub + "\" \"" + covers + "\" " + port);
			start.UseShellExecute = false;
			IWebProxy proxy = WebRequest.DefaultWebProxy;
			string folder = Songs.Folder();
			MediaLibrary.Tree.clear();
			using (Process search = Process.Start(start))
			using (Form form = new Form())
			{
				AlbumEx album = new AlbumEx();
				form.Controls.Add(album);
				form.Show();
				// Registering the album as a player listener makes song changes reach it; the
				// finally block unregisters it.
				MP3PlayerWrapper.getInstance().registerPlayerListener(album);
				try
				{
					WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
					// Each search asks for the page, the thumbnail and the original: a search that
					// kept its responses open would leave the next ones no free connection.
					for (int i = 0; i < 3; i++)
					{
						// The pool's image is cleared before each song, so WaitFor only succeeds
						// on the cover fetched for this song.
						DrawingPool.getInstance().setObject("Album_Image", null);
						string song = Songs.Mp3(Path.Combine(folder, i + ".mp3"), 5, "Tom &", "Title", "Jerry Hits", null);
						MP3Item mp3 = new MP3Item(song);
						// The ID3v2 tag is read before play, so the artist and album are known
						// when the search runs.
						lanvatec.io.fileinfo.mp3.ID3TAGOperationWrapper.getInstance().readID3v2TAG(mp3);
						PickerManager.getInstance().next(mp3);
						LibraryTests.WaitFor(() => DrawingPool.getInstance().getObject("Album_Image") != null);
						Assert.Equal(Color.Red.ToArgb(), ((Bitmap) DrawingPool.getInstance().getObject("Album_Image")).GetPixel(4, 4).ToArgb());
					}
				}
				finally
				{
					// The default proxy, the listener and the player are restored, and the search
					// process is killed, even when an assertion fails.
					WebRequest.DefaultWebProxy = proxy;
					MP3PlayerWrapper.getInstance().unregisterPlayerListener(album);
					MP3PlayerWrapper.getInstance().Stop();
					search.Kill();
				}
			}
		}
	}
}
