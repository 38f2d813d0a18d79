using System.Drawing;

namespace lanvatec.threading {

	/// <summary>
	/// Represents the method that will handle the event found by Getting/Creating image
	/// </summary>
	public delegate void onImageFound(GetImageFromQuery t, Image i, string query);
}
