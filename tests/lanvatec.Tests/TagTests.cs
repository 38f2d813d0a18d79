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
			string song = Songs.Mp3(Path.Combine(Songs.Folder(), "tagged.mp3"), 2, "V2 Artist", "V2 Title", "V2 Album", "V1 Artist");
			MP3Item mp3 = new MP3Item(song);

			ID3TAGOperationWrapper.getInstance().readID3v1TAG(mp3);
			ID3TAGOperationWrapper.getInstance().readID3v2TAG(mp3);

			Assert.Equal("V1 Artist", mp3.id3v1.Artist);
			Assert.Equal("V2 Artist", mp3.id3.Artist);
			Assert.Equal("V2 Title", mp3.id3.Title);
			Assert.Equal("V2 Album", mp3.id3.Album);
			Assert.Equal("1999", mp3.id3.Year);
			Assert.InRange(MP3PlayerWrapper.getInstance().getDuration(song), 1.9, 2.1);
		}

		[Fact]
		public void FileWithoutTagsHasNeither()
		{
			string song = Songs.Mp3(Path.Combine(Songs.Folder(), "plain.mp3"), 1, null, null, null, null);
			MP3Item mp3 = new MP3Item(song);

			ID3TAGOperationWrapper.getInstance().readID3v1TAG(mp3);
			ID3TAGOperationWrapper.getInstance().readID3v2TAG(mp3);

			Assert.Null(mp3.id3v2);
			Assert.Null(mp3.id3.Artist);
		}

		[Fact]
		public void UnreadableFileHasNoDuration()
		{
			string path = Path.Combine(Songs.Folder(), "noise.mp3");
			File.WriteAllText(path, "not a song");

			Assert.Equal(0, MP3PlayerWrapper.getInstance().getDuration(path));
			Assert.InRange(MP3PlayerWrapper.getInstance().getDuration(Songs.Wav(Path.Combine(Songs.Folder(), "a.wav"), 1.5)), 1.49, 1.51);
		}
	}
}
