using System.Collections;

namespace lanvatec.util.picker {

	/// <summary>
	/// Represents a method that will handle a queue change occurance.
	/// </summary>
	public delegate void onQueueChanged(IList leaves);
}
