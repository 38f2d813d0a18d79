using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace personal.win32 {
    /// <summary>
    /// Wrapper of Mp3LibInfo.dll file to get ID3v1 tags
    /// </summary>
    public class Mp3LibInfo {
        /// <summary>
        /// Open the Tag information table
        /// </summary>
        /// <returns></returns>
        [DllImport("mp3libinfo.dll")]
        public static extern int MDinfoOpenTable();
        
        /// <summary>
        /// close the Tag information table
        /// </summary>
        /// <param name="infotable">Tag information table</param>
        /// <returns></returns>
        [DllImport("mp3libinfo.dll")]
        public static extern int MDinfoCloseTable(int infotable);
        
        /// <summary>
        /// get the tag value
        /// </summary>
        /// <param name="mp3FileFullPath">full path of mp3 file</param>
        /// <param name="TagType">Type of reading tag</param>
        /// <param name="infotable">Tag information table</param>
        /// <returns></returns>
        [DllImport("mp3libinfo.dll")]
        public static extern string MDinfoGetTag(string mp3FileFullPath, int TagType, int infotable);

        /// <summary>
        /// set the Tag Value
        /// </summary>
        /// <param name="mp3FileFullPath">full path of mp3 file</param>
        /// <param name="TagType">Type of writing tag</param>
        /// <param name="TagValue">Value of tag</param>
        /// <param name="infotable">Tag information table</param>
        /// <returns></returns>
        [DllImport("mp3libinfo.dll")]
        public static extern string MDinfoPutTag(string mp3FileFullPath, int TagType, string TagValue, int infotable);

    }
}
