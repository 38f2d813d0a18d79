/*
 * Declares the twelve string fields an MP3 tag exposes for reading and writing. ID3v2TAGReader
 * fills each field from a matching frame.
 */
using System;

namespace personal.io.fileinfo.mp3 {
    public interface IMP3Tag {

        String Album{
            get;
            set;
        }
        
        String Artist{
            get;
            set;
        }

        /// <summary>
        /// The reader takes the comment text from the fourth byte of the frame onward and leaves it
        /// unset when nothing remains.
        /// </summary>
        String Comment{
            get;
            set;
        }

        String Composer{
            get;
            set;
        }

        String Copyright{
            get;
            set;
        }

        String EncodedBy {
            get;
            set;
        }
        
        String Genre {
            get;
            set;
        }
        
        String OriginalArtist {
            get;
            set;
        }
        
        String Title{
            get;
            set;
        }
        
        String TrackNumber {
            get;
            set;
        }
        
        String URL{
            get;
            set;
        }

        /// <summary>
        /// Also filled from the 2.4 recording time frame, so it may hold a full timestamp rather
        /// than just a year.
        /// </summary>
        String Year {
            get;
            set;
        }

    }
}
