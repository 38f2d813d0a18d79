using lanvatec.collections.tree;

namespace lanvatec.windows.forms.playercontrol {

	/// <summary>
	/// Represents a method that will handle the action of when a mp3 item goes into focus
	/// </summary>
	public delegate void requestMP3ItemFocus(MP3Item mp3);
}
