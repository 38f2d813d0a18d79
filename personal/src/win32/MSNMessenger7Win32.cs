using System;
using System.Runtime.InteropServices;

namespace personal.win32
{
	/// <summary>
	/// Summary description for MSNMessenger7Win32.
	/// </summary>
	public class MSNMessenger7Win32
	{
		/// <summary>
		/// Window message number used by SendMessage to pass a COPYDATASTRUCT to another process.
		/// </summary>
		private const short WM_COPYDATA = 74;

		[DllImport("user32", EntryPoint="SendMessageA")]
		private static extern int SendMessage(int Hwnd, int wMsg, int wParam, IntPtr lParam);

		[DllImport("user32", EntryPoint="FindWindowExA")]
		private static extern int FindWindowEx(int hWnd1, int hWnd2, string lpsz1, string lpsz2);

		private static MSNMessenger7Win32 instance;

		/// <summary>
		/// Layout passed with WM_COPYDATA: a caller-defined tag, the byte length, and a pointer to
		/// the payload.
		/// </summary>
		private struct COPYDATASTRUCT 
		{
			public int dwData;
			public int cbData;
			public IntPtr lpData;
		} 

		private COPYDATASTRUCT data;

		private MSNMessenger7Win32()
		{
			
		}

		public static MSNMessenger7Win32 getInstance()
		{
			if (instance == null)
			{
				instance = new MSNMessenger7Win32();
			}
			return instance;
		}
 
		/// <summary>
		/// Pins the object and returns its address; the object stays in place until the caller
		/// frees the handle, after the address has been used.
		/// </summary>
		private IntPtr VarPtr(Object e, out System.Runtime.InteropServices.GCHandle GC)
		{
			GC = System.Runtime.InteropServices.GCHandle.Alloc(e, System.Runtime.InteropServices.GCHandleType.Pinned);        
			return GC.AddrOfPinnedObject();
		}

		/// <summary>
		/// Builds the "now playing" payload from fields separated by \0 markers: category, enabled
		/// flag, a format placeholder, the text, then terminators. Verbatim strings keep each \0 as
		/// two literal characters, not as nulls.
		/// </summary>
		public void SendMSNMessage(bool enable, string category, string message) 
		{ 
			string strMarshaled; 
			int hOldWindow;
			          
			strMarshaled = @"\0"; 
			strMarshaled = strMarshaled + category + @"\0"; 
			strMarshaled = strMarshaled + (enable ? "1" : "0") + @"\0"; //0 --> Desactivat - 1 --> activat                       
			strMarshaled = strMarshaled+ @"{0}\0"; //Tipus missatge 
			strMarshaled = strMarshaled + message + @"\0"; //Missatge a transmetre                         
			strMarshaled = strMarshaled + @"\0\0\0" + "\0"; //Fi del missatge 

			hOldWindow=0;

			GCHandle text, copy;
			data.dwData = 0x547;                              
			data.lpData = this.VarPtr(strMarshaled, out text);                              
			// Byte count for UTF-16 text, two bytes per char, counting the literal marker
			// characters too.
			data.cbData = strMarshaled.Length * 2;              

			//Busquem el missatgerMSN      
			hOldWindow = FindWindowEx(0, hOldWindow, "MsnMsgrUIManager", null);              

			//Si per algun motiu tenim el missatger obert, enviem l'event.      
			if (hOldWindow > 0) 
			{                  
				SendMessage(hOldWindow, WM_COPYDATA, 0, this.VarPtr(data, out copy));              
				copy.Free();
			}          
			text.Free();
		}

	}
}
