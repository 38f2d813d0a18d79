/*
 * Keeps one shared set of ID3v1 and ID3v2 tag readers and writers and uses them to refresh an
 * MP3Item's tags. Each read replaces one tag version from the item's file path, rebuilds the
 * combined id3 tag from both versions, then notifies the item that its content changed.
 */
using personal.io.fileinfo.mp3;
using lanvatec.collections.tree;


namespace lanvatec.io.fileinfo.mp3
{
	public class ID3TAGOperationWrapper
	{
		// Singleton
		private static ID3TAGOperationWrapper _instance;

		private ID3v1TAGReader id3v1Reader;
		private ID3v2TAGReader id3v2Reader;
		private ID3v1TAGWriter id3v1Writer;
		private ID3v2TAGWriter id3v2Writer;

		private ID3TAGOperationWrapper()
		{
			id3v1Reader = new ID3v1TAGReader();
			id3v2Reader = new ID3v2TAGReader();
			id3v1Writer = new ID3v1TAGWriter();
			id3v2Writer = new ID3v2TAGWriter();
		}

		/// <summary>
		/// Creates the shared instance on the first call; every later call returns that same
		/// object.
		/// </summary>
		public static ID3TAGOperationWrapper getInstance()
		{
			if (_instance == null)
			{
				_instance = new ID3TAGOperationWrapper();
			}
			return _instance;
		}

		public void readID3v1TAG(MP3Item mp3)
		{
			mp3.id3v1 = id3v1Reader.getID3v1Tag(mp3.filePath);
			// Rebuilt from both versions, so reading only v1 keeps whatever v2 tag is already on
			// the item, and the other way round.
			mp3.id3 = new ID3TAG(mp3.id3v1, mp3.id3v2);
			mp3.sendContentWasChanged();
		}

		public void readID3v2TAG(MP3Item mp3)
		{
			mp3.id3v2 = id3v2Reader.getID3v2Tag(mp3.filePath);
			mp3.id3 = new ID3TAG(mp3.id3v1, mp3.id3v2);
			mp3.sendContentWasChanged();
		}

		public void writeID3v1TAG(MP3Item mp3, ID3v1TAG newTag)
		{
		}

		public void writeID3v2TAG(MP3Item mp3, ID3v2TAG newTag)
		{
		}
	}
}
