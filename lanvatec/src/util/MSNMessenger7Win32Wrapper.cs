/*
 * Sets or clears the "Music" personal message in the messenger through a Win32 integration
 * singleton.
 */
using lanvatec.collections.tree;
using WindowsMessengerIntegration = personal.win32.MSNMessenger7Win32;

namespace lanvatec.util
{
	/// <summary>
	/// Summary description for MSNMessenger7Win32Wrapper.
	/// </summary>
	public class MSNMessenger7Win32Wrapper
	{
		public MSNMessenger7Win32Wrapper() {}
		public static void sendClearMessage() {
			WindowsMessengerIntegration.getInstance().SendMSNMessage(false,"Music","");
		}
		public static void sendMessage(MP3Item mp3) {
			// Only sends when the option is on; when it is off nothing is sent, not even a clear.
			if(Common.OPTIONS_CURRENT.SHOW_LANVATEC_SONG_IN_MESSENGER) {
				// Without both an artist and a title in the tag, the item's name is shown instead;
				// either way the short version name follows in brackets, as in "Artist - Title
				// (X)".
				if(mp3.id3 == null || mp3.id3.Artist == null || mp3.id3.Artist == "" || mp3.id3.Title == null || mp3.id3.Title == "") {
					WindowsMessengerIntegration.getInstance().SendMSNMessage(true,"Music",mp3.name + " (" + Common.VERSION_SHORT_NAME + ")");
				} else {
					WindowsMessengerIntegration.getInstance().SendMSNMessage(true,"Music",mp3.id3.Artist + " - " + mp3.id3.Title + " (" + Common.VERSION_SHORT_NAME + ")");					
				}
			}
		}		
	}
}
