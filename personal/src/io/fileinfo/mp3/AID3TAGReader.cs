using System;
using System.IO;

namespace personal.io.fileinfo.mp3
{
	/// <summary>
	/// Summary description for AID3TAGReader.
	/// </summary>
	public abstract class AID3TAGReader : AID3TAG
	{
		public AID3TAGReader()
		{
		}

		/// <summary>
		/// Returns null when the file cannot be opened, after writing the reason to the console. A
		/// stream that cannot be read is still returned open, so callers must handle both null and
		/// unreadable streams.
		/// </summary>
		protected static FileStream GetMp3FileStream(string MP3FilePath)
		{
			FileStream fileStreamMp3 = null;

			// Try to open mp3 file.
			try
			{
				fileStreamMp3 = new FileStream(MP3FilePath, FileMode.Open, FileAccess.Read);
			}
			catch (UnauthorizedAccessException)
			{
				System.Console.WriteLine(
					"Can't open file '" + MP3FilePath +
					"'. Access restrictions or policies might be causing this problem.\n");
			}
			catch (IOException)
			{
				System.Console.WriteLine(
					"Can't open file '" + MP3FilePath + "'.\n");
			}
			catch (Exception)
			{
				System.Console.WriteLine(
					"An error occurred while trying to open file '" + 
					MP3FilePath + "'.\n");
			}

			// Check to see whether file stream could be opened.
			if (fileStreamMp3 != null)
			{
				// Check to see whether file stream can be read.
				if (fileStreamMp3.CanRead == true)
				{
					// Set position to beginning of file stream.
					fileStreamMp3.Position = 0;
				}
				else
				{
					// Write message that mp3 file could not be read.
					System.Console.WriteLine(
						"Can't read file '" + MP3FilePath +
						 "'.\n");
				}
			}

			// Return normal or exception return value.
			return fileStreamMp3;
		}
	}
}
