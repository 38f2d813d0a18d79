/*
 * Tests the ID3 tag reader and the player's duration lookup against songs written on the fly. The
 * songs are one with both tag versions, hand-built ID3v2 tags (a long frame, an extended header
 * and version 2.2), one with no tags, and a file that is not audio. Tags are read through the
 * shared ID3TAGOperationWrapper into an MP3Item: id3v1 and id3v2 hold each tag, and id3 gets the
 * v2 values with v1 filling what v2 lacks.
 */
using System.IO;
using lanvatec.collections.tree;
using lanvatec.io.fileinfo.mp3;
using lanvatec.player.mp3;
using Xunit;

namespace lanvatec.Tests
{
	[Collection("program")]
	public class TagTests
	{
		[Fact]
		public void Id3v2WinsOverId3v1AndV1FillsTheRest()
		{
			// Two seconds give round(88200 / 1152) = 77 frames. The v2 tag has no year, so the
			// expected year can only come from the v1 tag.
			string song = Songs.Mp3(Path.Combine(Songs.Folder(), "tagged.mp3"), 2, "V2 Artist", "V2 Title", "V2 Album", "V1 Artist");
			MP3Item mp3 = new MP3Item(song);

			ID3TAGOperationWrapper.getInstance().readID3v1TAG(mp3);
			ID3TAGOperationWrapper.getInstance().readID3v2TAG(mp3);

			Assert.Equal("V1 Artist", mp3.id3v1.Artist);
			// Songs.Mp3 puts byte 17 in the v1 tag's last position, and GenreID holds it as
			// decimal text.
			Assert.Equal("17", mp3.id3v1.GenreID);
			Assert.Equal("V2 Artist", mp3.id3.Artist);
			Assert.Equal("V2 Title", mp3.id3.Title);
			Assert.Equal("V2 Album", mp3.id3.Album);
			Assert.Equal("1999", mp3.id3.Year);
			// 77 frames of 1152 samples at 44100 Hz last about 2.011 seconds.
			Assert.InRange(MP3PlayerWrapper.getInstance().getDuration(song), 1.9, 2.1);
		}

		/// <summary>
		/// A tag whose frames fill its size, with a frame over 127 bytes; one with an extended
		/// header; a version 2.2 tag.
		/// </summary>
		[Fact]
		public void Id3v2FramesAreReadWithoutPaddingPastAnExtendedHeaderAndInVersion22()
		{
			// With the encoding byte, 200 characters give a frame size of 201, over 127, so a
			// reader that took the size as syncsafe would get it wrong.
			string longTitle = new string('T', 200);
			// A 2.3 extended header: a 4-byte size of 6, then six zero bytes, ten bytes in all.
			byte[] extendedHeader = { 0, 0, 0, 6, 0, 0, 0, 0, 0, 0 };

			// No padding follows, so the frames end exactly where the tag size says.
			Assert.Equal(longTitle, Title(3, 0, new byte[0], Frame("TIT2", 4, longTitle)));
			// 0x40 is the extended-header bit in the tag header's flags byte.
			Assert.Equal("Title", Title(3, 0x40, extendedHeader, Frame("TIT2", 4, "Title")));
			// Version 2.2 frames have three-letter IDs, three size bytes and no flag bytes.
			Assert.Equal(longTitle, Title(2, 0, new byte[0], Frame("TT2", 3, longTitle)));
		}

		/// <summary>
		/// A frame of the given ID, its size in the last sizeBytes bytes of a plain big-endian
		/// integer (4 for 2.3, followed by two flag bytes; 3 for 2.2), then ISO-8859-1 text.
		/// </summary>
		private static byte[] Frame(string id, int sizeBytes, string text)
		{
			MemoryStream frame = new MemoryStream();
			// The size counts the encoding byte plus the text.
			int size = text.Length + 1;
			frame.Write(System.Text.Encoding.ASCII.GetBytes(id), 0, id.Length);
			// Big-endian: for 4 bytes and size 201 this writes 0, 0, 0, 201.
			for (int i = sizeBytes - 1; i >= 0; i--)
				frame.WriteByte((byte) (size >> (8 * i)));
			if (sizeBytes == 4)
				frame.Write(new byte[2], 0, 2);
			// Encoding byte 0 marks ISO-8859-1 text.
			frame.WriteByte(0);
			frame.Write(System.Text.Encoding.ASCII.GetBytes(text), 0, text.Length);
			return frame.ToArray();
		}

		private static string Title(byte version, byte flags, byte[] extendedHeader, byte[] frames)
		{
			// A tagless one-second song supplies the audio that follows the hand-made tag.
			string path = Songs.Mp3(Path.Combine(Songs.Folder(), "song.mp3"), 1, null, null, null, null);
			byte[] audio = File.ReadAllBytes(path);
			// The tag size excludes the 10-byte header, so here it is the extended header plus the
			// frames.
			int size = extendedHeader.Length + frames.Length;
			using (FileStream stream = File.Create(path))
			{
				// The size is syncsafe, seven bits per byte: the 211-byte long-title 2.3 frame
				// gives 0, 0, 1, 83.
				stream.Write(new byte[] { (byte) 'I', (byte) 'D', (byte) '3', version, 0, flags,
					(byte) ((size >> 21) & 0x7F), (byte) ((size >> 14) & 0x7F), (byte) ((size >> 7) & 0x7F), (byte) (size & 0x7F) }, 0, 10);
				stream.Write(extendedHeader, 0, extendedHeader.Length);
				stream.Write(frames, 0, frames.Length);
				stream.Write(audio, 0, audio.Length);
			}
			MP3Item mp3 = new MP3Item(path);
			ID3TAGOperationWrapper.getInstance().readID3v2TAG(mp3);
			return mp3.id3.Title;
		}

		[Fact]
		public void FileWithoutTagsHasNeither()
		{
			string song = Songs.Mp3(Path.Combine(Songs.Folder(), "plain.mp3"), 1, null, null, null, null);
			MP3Item mp3 = new MP3Item(song);

			ID3TAGOperationWrapper.getInstance().readID3v1TAG(mp3);
			ID3TAGOperationWrapper.getInstance().readID3v2TAG(mp3);

			// With neither tag present, id3v2 stays null and the merged id3 has no artist.
			Assert.Null(mp3.id3v2);
			Assert.Null(mp3.id3.Artist);
		}

		[Fact]
		public void UnreadableFileHasNoDuration()
		{
			string path = Path.Combine(Songs.Folder(), "noise.mp3");
			// The file holds no audio frames, and getDuration is expected to report 0 rather than
			// throw.
			File.WriteAllText(path, "not a song");

			Assert.Equal(0, MP3PlayerWrapper.getInstance().getDuration(path));
			// An 8 kHz mono 16-bit WAV of 1.5 seconds checks that duration also works for input
			// that is not MP3.
			Assert.InRange(MP3PlayerWrapper.getInstance().getDuration(Songs.Wav(Path.Combine(Songs.Folder(), "a.wav"), 1.5)), 1.49, 1.51);
		}
	}
}
