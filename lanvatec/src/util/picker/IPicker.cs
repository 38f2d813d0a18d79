using lanvatec.collections.tree;

namespace lanvatec.util.picker {

	/// <summary>
	/// Interface for a music picker that has a queue inside
	/// </summary>
	public interface IPicker {
		/// <summary>
		/// Checks if the picker has a next MP3
		/// </summary>
		bool hasNext();

		/// <summary>
		/// Checks if the picker has a previous MP3
		/// </summary>
		bool hasPrevious();

		/// <summary>
		/// Gets the next MP3 item inside the queue.
		/// Note that calling this function alters the behavior of the picker.
		/// </summary>
		MP3Item next();

		/// <summary>
		/// Gets the previous MP3 item inside the queue.
		/// Note that calling this function alters the behavior of the picker.
		/// </summary>
		MP3Item previous();

		/// <summary>
		/// Adds a MP3 into the queue to be considered for picking
		/// </summary>
		void addItem(MP3Item mp3);

		/// <summary>
		/// Removes a MP3 from the queue
		/// </summary>
		void removeItem(MP3Item mp3);

		/// <summary>
		/// Clears the queue
		/// </summary>
		void clear();
	}
}
