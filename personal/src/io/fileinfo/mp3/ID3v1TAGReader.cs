using System;
using System.Text;
using System.IO;
using personal.io.fileinfo.mp3;

namespace personal.io.fileinfo.mp3
{
	/// <summary>
	/// Summary description for ID3v1TAGReader.
	/// </summary>
	public class ID3v1TAGReader : AID3TAGReader
	{
		#region Methods

		public ID3v1TAGReader()
		{
		}

		/// <summary>
		/// Returns null when the file is missing or shorter than 128 bytes, or when the last 128
		/// bytes do not start with "TAG". A null stream surfaces here as NullReferenceException and
		/// is caught below.
		/// </summary>
		public ID3v1TAG getID3v1Tag(string filePath)
		{
			FileStream mp3FileStream = GetMp3FileStream(filePath);

			Encoding FrameEncoding = GetFrameEncoding(0);

			ID3v1TAG id3v1tag = new ID3v1TAG();

			// The ID3v1 block is always the final 128 bytes of the file.
			byte[] bytesTagV1 = new byte[128];
		
			try
			{
				// Seek to the position
				// in the stream where 
				// the V1.x ID3 TAG begins.
				mp3FileStream.Position = mp3FileStream.Length - 128;

				// Read 128 bytes from the mp3 file into
				// the byte array.
				mp3FileStream.Read(bytesTagV1, 0, 128);
				
				// Convert 0x00 bytes to spaces.
				for (int index = 0; index < 127; ++index)
				{
					// Zero bytes become spaces so that Trim removes the padding at the ends of the
					// fixed-width fields. The genre byte is a number and keeps its value.
					bytesTagV1[index] = CheckForZeroBytes(bytesTagV1[index]);
				}

				// Check for ID3 TAG V1.x and create string
				// memebers.
				if (FrameEncoding.GetString(bytesTagV1, 0, 3) == "TAG")
				{
					// Process TAG V1.1 data.
					id3v1tag.Title = FrameEncoding.GetString(bytesTagV1, 3, 30).Trim();
					// Fixed field offsets: Title 3 to 32, Artist 33 to 62, Album 63 to 92, Year 93
					// to 96, Comment 97 to 125, Genre 127. Byte 126 is skipped.
					id3v1tag.Artist = FrameEncoding.GetString(bytesTagV1, 33, 30).Trim();
					id3v1tag.Album = FrameEncoding.GetString(bytesTagV1, 63, 30).Trim();
					id3v1tag.Year = FrameEncoding.GetString(bytesTagV1, 93, 4).Trim();
					id3v1tag.Comment = FrameEncoding.GetString(bytesTagV1, 97, 29).Trim();
					// Genre is the number in byte 127, kept as its decimal string.
					id3v1tag.GenreID = bytesTagV1[127].ToString();
				}
				else
				{
					//Hi ha hagut un error.
					id3v1tag = null;
				}
			}
			catch(ArgumentOutOfRangeException)
			{
				id3v1tag = null;
			}
			catch(NullReferenceException)
			{
				id3v1tag = null;
			}
			finally
			{
				if (mp3FileStream != null)
					mp3FileStream.Close();
			}

			return id3v1tag;
		}

		private byte CheckForZeroBytes(byte ByteToCheck)
		{
			UTF8Encoding UTF8EncObj = new UTF8Encoding();

			// Get byte value of a space character.
			byte[] bytesSpace = UTF8EncObj.GetBytes(" ");

			if (ByteToCheck == 0)
			{
				return bytesSpace[0];
			}
			else
			{
				return ByteToCheck;
			}
		}


		#endregion Methods
	}
}
