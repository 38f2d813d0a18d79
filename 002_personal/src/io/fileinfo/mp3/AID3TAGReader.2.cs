using System;
using System.IO;

namespace personal.io.fileinfo.mp3 {
    public abstract partial class AID3TAGReader {
        public AID3TAGReader() {
        }
        /// <summary>
        /// Returns null when the file cannot be opened, so callers must check for null. The share
        /// mode lets other readers open the file at the same time.
        /// </summary>
        public FileStream GetMp3FileStream(string filePath) {
            try {
                return File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception) {
                return null;
            }
        }
    }
}
