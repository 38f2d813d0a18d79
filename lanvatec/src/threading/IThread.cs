namespace lanvatec.threading {

	/// <summary>
	/// Interface to a thread that gets/creates images.
	/// </summary>
	public interface IThread {
		/// <summary>
		/// Starts the thread, runs its process.
		/// </summary>
		void start();
	}
}
