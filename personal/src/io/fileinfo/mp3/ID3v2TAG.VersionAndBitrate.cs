using System;

namespace personal.io.fileinfo.mp3 {
    /// <summary>
    /// Holds the tag text fields together with size data that the reader copies in.
    /// </summary>
    public partial class ID3v2TAG: IMP3Tag {
        private int versionA;
        private int versionB;
        private Int32 bitrate;

		#region ID3v2 Properties
		/// <summary>
		/// default major version of ID3v2 tag
		/// </summary>
        public int VersionA {
            get {
				// A negative stored version is reported as 0.
				if (versionA < 0) {
					return 0;
				}
                return versionA;
            }
            set {
                versionA = value;
            }
        }
		/// <summary>
		/// default minor version of ID3v2 tag
		/// </summary>
        public int VersionB {
            get {
				if (versionB < 0) {
					return 0;
				}
                return versionB;
            }
            set {
                versionB = value;
            }
        }
		#endregion

		/// <summary>
		/// an indication of the bit rate of MP3 file.
		/// </summary>
		public Int32 Bitrate {
            get {
                return bitrate;
            }
            set {
                bitrate = value;
            }
        }
    }
}
