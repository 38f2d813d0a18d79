namespace personal.io.fileinfo.mp3
{
	/// <summary>
	/// Summary description for ID3v1TAGWriter.
	/// </summary>
	public class ID3v1TAGWriter
	{
		/// <summary>
		/// Holds no state and writes nothing.
		/// </summary>
		public ID3v1TAGWriter()
		{
		}
	}
}
