namespace lanvatec.player.mp3 {

	/// <summary>
	/// Listener that will receive events from an
	/// mp3 player.
	/// </summary>
	public interface IMP3PlayerListener {
		/// <summary>
		/// Occurs when mp3 changes its position during playback
		/// </summary>
		/// <param name="fileName">Name of mp3 currently playing</param>
		/// <param name="position">Position that the playback head is at (in milliseconds)</param>
		/// <param name="duration">Duration of the mp3 file (in milliseconds)</param>
		void onTimeChanged(string fileName, double position, double duration);

		/// <summary>
		/// Occurs when the mp3 has finished playing.
		/// </summary>
		/// <param name="fileName">File name of the mp3 that has finished playing</param>
		void onEnded(string fileName);

		/// <summary>
		/// Occurs when the mp3 loaded has reached a readable state
		/// </summary>
		/// <param name="fileName">Name of mp3 that was loaded successfully</param>
		void onLoaded(string fileName);

		/// <summary>
		/// Occurs when a mp3 was not loaded successfully
		/// or could not be played
		/// </summary>
		/// <param name="fileName">Name of the mp3 file</param>
		/// <param name="error">Error message</param>
		void onError(string fileName, string error);
	}
}
