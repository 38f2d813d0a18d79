using System.Collections;

namespace lanvatec.util.picker {

	/// <summary>
	/// Interface for listening to events that a queue picker creates.
	/// </summary>
	public interface IPickerUserListener {
		/// <summary>
		/// Occurs when the picker queue has changed.
		/// </summary>
		void onQueueChanged(IList leaves);
	}
}
