using System;

namespace personal.io.fileinfo.mp3 {
    /// <summary>
    /// Holds the tag text fields together with size data that the reader copies in.
    /// </summary>
    public class ID3v2TAG: IMP3Tag {
        private int versionA;
        private int versionB;
        private string album;
        private string artist;
        private Int32 bitrate;
        private string comment;
        private string composer;
        private string copyright;
        private string encodedby;
        private string genre;
        private string orgartist;
        private int padding;
        private string title;
        private string tracknumber;
        private string url;
        private string year;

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
		/// Padding Size of ID3v2 tag
		/// </summary>
		/// <remarks><see cref="ID3v2TAGReader"/></remarks>
		public int paddingSize {
            get {
                return padding;
            }
            set {
                padding = value;
            }
        }
		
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

        #region IMP3Tag Members
        public String Album {
            get {
                return album;
            }
            set {
                album = value;
            }
        }

        public String Artist {
            get {
                return artist;
            }
            set {
                artist = value;
            }
        }
       
        public String Comment {
            get {
                return comment;
            }
            set {
                comment = value;
            }
        }

        public String Composer {
            get {
                return composer;
            }
            set {
                composer = value;
            }
        }
        
        public String Copyright {
            get {
                return copyright;
            }
            set {
                copyright = value;
            }
        }
        
        public String EncodedBy {
            get {
                return encodedby;
            }
            set {
                encodedby = value;
            }
        }
       
        public String Genre {
            get {
                return genre;
            }
            set {
                genre = value;
            }
        }
        
        public String OriginalArtist {
            get {
                return orgartist;
            }
            set {
                orgartist = value;
            }
        }
       
        public String Title {
            get {
                return title;
            }
            set {
                title = value;
            }
        }
       
        public String TrackNumber {
            get {
                return tracknumber;
            }
            set {
                tracknumber = value;
            }
        }
        
        public String URL {
            get {
                return url;
            }
            set {
                url = value;
            }
        }
        
        public String Year {
            get {
                return year;
            }
            set {
                year = value;
            }
        }
        #endregion
    }
}
