using System;
using System.IO;
using System.Text;
using lanvatec.player.mp3;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace lanvatec.Tests
{
	/// <summary>
	/// One collection for every test: the program's singletons are shared, and the player's timer
	/// thread is stopped once at the end so the test host can exit.
	/// </summary>
	[CollectionDefinition("program")]
	public class ProgramCollection : ICollectionFixture<ProgramCollection>, IDisposable
	{
		public void Dispose()
		{
			MP3PlayerWrapper.getInstance().UnloadPlayer();
		}
	}

	/// <summary>
	/// Writes small songs into a folder of their own: MP3 (silent MPEG-1 layer III frames, with
	/// optional ID3v2.3 and ID3v1 tags) and WAV.
	/// </summary>
	public static class Songs
	{
		public static string Folder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "lanvatec-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// 128 kbit/s, 44.1 kHz: 417-byte frames of 1152 samples, about 38 a second.
		/// </summary>
		public static string Mp3(string path, double seconds, string artist, string title, string album, string v1Artist)
		{
			using (FileStream stream = File.Create(path))
			{
				if (artist != null)
				{
					MemoryStream frames = new MemoryStream();
					textFrame(frames, "TPE1", artist);
					textFrame(frames, "TIT2", title);
					textFrame(frames, "TALB", album);
					// Taggers leave padding after the frames.
					frames.Write(new byte[32], 0, 32);
					int size = (int) frames.Length;
					stream.Write(new byte[] { (byte) 'I', (byte) 'D', (byte) '3', 3, 0, 0,
						(byte) ((size >> 21) & 0x7F), (byte) ((size >> 14) & 0x7F), (byte) ((size >> 7) & 0x7F), (byte) (size & 0x7F) }, 0, 10);
					frames.WriteTo(stream);
				}
				byte[] frame = new byte[417];
				frame[0] = 0xFF; frame[1] = 0xFB; frame[2] = 0x90; frame[3] = 0xC4;
				int count = (int) Math.Round(seconds * 44100 / 1152);
				for (int i = 0; i < count; i++)
					stream.Write(frame, 0, frame.Length);
				if (v1Artist != null)
				{
					byte[] tag = new byte[128];
					Encoding.ASCII.GetBytes("TAG").CopyTo(tag, 0);
					Encoding.ASCII.GetBytes("V1 Title").CopyTo(tag, 3);
					Encoding.ASCII.GetBytes(v1Artist).CopyTo(tag, 33);
					Encoding.ASCII.GetBytes("V1 Album").CopyTo(tag, 63);
					Encoding.ASCII.GetBytes("1999").CopyTo(tag, 93);
					tag[127] = 17;
					stream.Write(tag, 0, tag.Length);
				}
			}
			return path;
		}

		public static string Wav(string path, double seconds)
		{
			int dataSize = (int) (seconds * 8000) * 2;
			using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
			{
				writer.Write(Encoding.ASCII.GetBytes("RIFF")); writer.Write(36 + dataSize);
				writer.Write(Encoding.ASCII.GetBytes("WAVEfmt ")); writer.Write(16);
				writer.Write((short) 1); writer.Write((short) 1); writer.Write(8000); writer.Write(16000);
				writer.Write((short) 2); writer.Write((short) 16);
				writer.Write(Encoding.ASCII.GetBytes("data")); writer.Write(dataSize);
				writer.Write(new byte[dataSize]);
			}
			return path;
		}

		private static void textFrame(Stream stream, string id, string text)
		{
			byte[] content = Encoding.GetEncoding("iso-8859-1").GetBytes(text);
			int size = content.Length + 1;
			byte[] header = Encoding.ASCII.GetBytes(id);
			stream.Write(header, 0, 4);
			stream.Write(new byte[] { (byte) (size >> 24), (byte) (size >> 16), (byte) (size >> 8), (byte) size, 0, 0, 0 }, 0, 7);
			stream.Write(content, 0, content.Length);
		}
	}
}
