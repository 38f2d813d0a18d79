using System;
using System.Text;
using System.IO;
using System.Collections;

/// <summary>
/// Read ID3 information from MP3 ID3v2 tag
/// <remarks>Based on ID3v2.3.0 and ID3v2.4.0 documentation</remarks>
/// </summary>

namespace personal.io.fileinfo.mp3 {
    /// <summary>
    /// Reads an ID3v2 tag from the start of a file. Versions 2.2, 2.3 and 2.4 are accepted, and any
    /// failure gives null instead of an exception.
    /// </summary>
    public class ID3v2TAGReader: AID3TAGReader {
        /// <summary>
        /// Structure of Header
        /// </summary>
        private class Header {
            // indexes for flags
            public const int unsyncronizedFlag = 7;
            public const int compressionFlag = 6;
            /// <summary>
            /// Holds the same bit index as compressionFlag. Which one the flag byte means depends
            /// on the major version, and the reader tests it only when the version is not 2.
            /// </summary>
            public const int extendedHeaderFlag = 6;
            public const int experimentalFlag = 5;
            public const int footerFlag = 4;

            public string identifier;
            public int majorVersion;
            public int minorVersion;
            public bool[] flags;
            /// <summary>
            /// This is the decoded sync-safe size from header bytes 6 to 9, so it is at most 2^28 -
            /// 1.
            /// </summary>
            public int size;
        }

        /// <summary>
        /// Structure of Extenden Header
        /// </summary>
        private class ExtendedHeader {
            /// <summary>
            /// This is the sync-safe size read from the first four bytes after the 10-byte header.
            /// </summary>
            public int size;
        }

        /// <summary>
        /// Structure of Frame
        /// </summary>
        private class Frame {
            public string frameName;
            public byte[] frameContent;

            public Frame(string frameName, byte[] frameContent) {
                this.frameName = frameName;
                this.frameContent = frameContent;
            }
        }

        /// <summary>
        /// Shared state that each step below overwrites. One reader instance must not be used from
        /// two threads at once.
        /// </summary>
        private Encoding encoding;
        /// <summary>
        /// Default constructor
        /// </summary>
        public ID3v2TAGReader() {
        }

        /// <summary>
        /// Get ID3v2 Tag from MP3 audio file.
        /// <remarks>All String values are trimmed</remarks>
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns>Return null if no tag found or has problem to get the tag</returns>
        public ID3v2TAG getID3v2Tag(string filePath) {
            // This can be null if the file cannot be opened. The header read then throws inside
            // its own catch, so the method returns null.
            FileStream MP3FileStream = GetMp3FileStream(filePath);    // Open a mp3 file stream from file path for header, extended header and frames information extracting

            ID3v2TAG tag = new ID3v2TAG();
            try {
                Header header = null;	// Header of tag
                ExtendedHeader extendedHeader = null;	// Extended Header of tag (if exists)

                // Getting header information
                header = GetHeaderInformation(MP3FileStream);
                // if there is no (valid) header information so mp3 audio file does not include any valid information about id3v2
                if (header == null) {
                    return null;
                }

                // This stores the whole tag size from the header, not only the padding.
                tag.paddingSize = header.size;

                // Getting extended header information
                if(header.majorVersion!=2 && header.flags[Header.extendedHeaderFlag]) {
                    extendedHeader = GetExtendedHeaderInformation(MP3FileStream);
                    // A 2.3 extended header's size leaves out its own four size bytes; a 2.4 one
                    // counts them.
                    if (extendedHeader != null && header.majorVersion == 3) {
                        extendedHeader.size += 4;
                    }
                }

                // Getting the frame section (Body) information
                // all information after header and extended header are frames
                // frames are started at after "10 bytes header" and after "extended header"
                // frames are ended before 'padding' if exist, but if padding exists
                // in order to read padding, have a look at size of heder

                int frameBodySectionStartIndex = 10;   // starting index of framebody
                // The header's size leaves out the header and any footer, so a size of 1000 gives
                // 1000 bytes of frames and padding. Any extended header size is subtracted below.
                int frameBodySectionLength = header.size;    // Size of frame body

                // Extended Header ?
                if (extendedHeader != null) {
                    frameBodySectionLength -= extendedHeader.size;
                    frameBodySectionStartIndex += extendedHeader.size;
                }

                // Stays null for any other major version, so the result is an empty tag and not
                // null.
                ArrayList frames = null;
                switch (header.majorVersion) {
                    case 2:
                        // The start index is passed but never used. Reading continues from the
                        // current stream position, which the header read left just after itself.
                        frames = GetFramesInformation_v22(MP3FileStream, frameBodySectionStartIndex, frameBodySectionLength);   // ID3v2.2
                        break;
                    case 3:
                        frames = GetFramesInformation_v23_v24(MP3FileStream, frameBodySectionStartIndex, frameBodySectionLength, false);   // ID3v2.3
                        break;
                    case 4:
                        frames = GetFramesInformation_v23_v24(MP3FileStream, frameBodySectionStartIndex, frameBodySectionLength, true);   // ID3v2.4
                        break;
                }

                // OK! now we have frame list
                // but next we have to parse them to fill our mp3 ID3v2 structure

                if (frames != null) {
                    foreach (Frame frame in frames) {
                        // if we can understand encoding so build the content
                        // otherwise we all only ignore the frame and continue
                        if (frame.frameContent.Length != 0) {
                            // The first content byte is treated as the text-encoding marker.
                            // Frames with an encoding that GetFrameEncoding does not handle are
                            // skipped.
                            encoding = GetFrameEncoding(frame.frameContent[0]);
                        }
                        else {
                            encoding = null;
                        }
                        if (encoding != null) {
                            switch (frame.frameName) {
                                case "TAL":		// (value is Album/Movie/Show title)
                                case "TALB":
                                    tag.Album = encoding.GetString(frame.frameContent, 1, frame.frameContent.Length - 1).Trim();
                                    break;
                                case "TP1":		// (value is  Lead performer(s)/Soloist(s))
                                case "TPE1":
                                    tag.Artist = encoding.GetString(frame.frameContent, 1, frame.frameContent.Length - 1).Trim();
                                    break;
                                case "COM":     // (Value is Comments)
                                case "COMM":
                                    // The value is read from offset 4 onward, so a frame of 4
                                    // bytes or fewer leaves Comment unset.
                                    if ((frame.frameContent.Length - 4) > 0) {
                                        tag.Comment = encoding.GetString(frame.frameContent, 4, frame.frameContent.Length - 4).Trim();
                                    }
                                    break;
                                case "TCM":		// (value is Composer)
                                case "TCOM":
                                    tag.Composer = encoding.GetString(frame.frameContent, 1, frame.frameContent.Length - 1).Trim();
                                    break;
                                case "TCR":     // (value is Copyright message)
                                case "TCOP":
                                    tag.Copyright = encoding.GetString(frame.frameContent, 1, frame.frameContent.Length - 1).Trim();
                                    break;
                                case "TEN":     // (value is Encoded by)
                                case "TENC":
                                    tag.EncodedBy = encoding.GetString(frame.frameContent, 1, frame.frameContent.Length - 1).Trim();
                                    break;
                                case "TCO":		// (value is Content type)
                                case "TCON":
                                    tag.Genre = encoding.GetString(frame.frameContent, 1, frame.frameContent.Length - 1).Trim();
                                    break;
                                case "TOA":     // (value is Original artist(s)/performer(s))
                                case "TOPE":
                                    tag.OriginalArtist = encoding.GetString(frame.frameContent, 1, frame.frameContent.Length - 1).Trim();
                                    break;
                                case "TT2":     // (value is Title/Songname/Content description)
                                case "TIT2":
                                    tag.Title = encoding.GetString(frame.frameContent, 1, frame.frameContent.Length - 1).Trim();
                                    break;
                                case "TRK":     // (value is Track number/Position in set)
                                case "TRCK":
                                    tag.TrackNumber = encoding.GetString(frame.frameContent, 1, frame.frameContent.Length - 1).Trim();
                                    break;
                                case "WXX":     // (value is URL)
                                case "WXXX":
                                    tag.URL = encoding.GetString(frame.frameContent, 1, frame.frameContent.Length - 1).Trim();
                                    break;
                                case "TYE":		// (value is Year)
                                case "TYER":
                                case "TDRC":	// The 'Recording time' frame is a timestamp describing when the audio was recorded.
                                    tag.Year = encoding.GetString(frame.frameContent, 1, frame.frameContent.Length - 1).Trim();
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception) {
                // Any parse failure throws away every field already filled in, so the caller gets
                // null.
                tag = null;
            }
            finally {
                if (MP3FileStream != null) {
                    // close the stream
                    MP3FileStream.Close();
                }
            }
            return tag;
        }

        /// <summary>
        /// Get header section information from MP3 audio file type stream
        /// </summary>
        /// <param name="MP3FileStream">An Audio/MPEG file stream</param>
        /// <returns></returns>
        private Header GetHeaderInformation(FileStream MP3FileStream) {
            try {
                // The tag encoding is needed to compare the three identifier bytes with "ID3".
                encoding = GetTagEncoding();
                Header header = new Header();
                MP3FileStream.Position = 0;		// header is located at beginning of mp3 file stream
                byte[] headerBuffer = new byte[10];	// headerBuffer store complete bytes of header section of ID3v2 <tag>
                MP3FileStream.Read(headerBuffer, 0, 10);		// read the header of ID3v2 <tag>
                header.identifier = encoding.GetString(headerBuffer, 0, 3);		// document states the first 3 bytes of ID3v2 is always 'ID3'
                // For a non-ID3 file the version stays 0, so the range check below rejects it.
                if(header.identifier=="ID3") {	// if first 3 bytes are some junk, so things are wrong't
					header.majorVersion = headerBuffer[3];	// version should be like '02', or '03' or '04'
					header.minorVersion = headerBuffer[4];	// revision number like '00','01' which version 2.x never uses any revision number
	                header.flags = ByteToBitsConverter(headerBuffer[5]);	// bits of flags
		            header.size = BytesToSynchSafeInteger(headerBuffer[6], headerBuffer[7], headerBuffer[8], headerBuffer[9]);	// 4 bytes of sync-safe integer
				}

				// A size of -1 means one of the four size bytes had bit 7 set, so the size is not
				// sync-safe.
				if ((header.identifier == "ID3") && (header.majorVersion >= 2 && header.majorVersion <= 4) && (header.minorVersion != 255) && (header.size != -1)) {
                    return header;  // return ID3v2 header information
                }
                else {
                    return null;
                }
            }
            catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// Get extended header section information from MP3 audio file type stream
        /// </summary>
        /// <param name="MP3FileStream">An Audio/MPEG file stream</param>
        /// <returns></returns>
        private ExtendedHeader GetExtendedHeaderInformation(FileStream MP3FileStream) {
            try {
                ExtendedHeader extendedHeader = new ExtendedHeader();

                // default for every version of id3V2
                MP3FileStream.Position = 10;		// Extended Header is located after ID3V2 Header
                byte[] headerBuffer = new byte[4];	// headerBuffer store complete bytes of Extended Header section of ID3v2 <tag>
                MP3FileStream.Read(headerBuffer, 0, 4);		// read the header of ID3v2 <tag>

                // Each byte carries 7 bits, as in the main header. If any byte has bit 7 set the
                // result is -1, and the extended header is then treated as absent.
                extendedHeader.size = BytesToSynchSafeInteger(headerBuffer[0], headerBuffer[1], headerBuffer[2], headerBuffer[3]);

                if (extendedHeader.size != -1) {
                    return extendedHeader;
                }
                else {
                    return null;
                }
            }
            catch (Exception) {
                return null;
            }
        }
        
        /// <summary>
        /// Get frames section information from MP3 audio file type stream for id3v2.2 tags
        /// </summary>
        /// <param name="MP3FileStream">An Audio/MPEG file stream</param>
        /// <param name="startIndex">starting index of frame section information</param>
        /// <param name="length">Length of frame section in bytes</param>
        /// <returns></returns>
        private ArrayList GetFramesInformation_v22(FileStream MP3FileStream, int startIndex, int length) {
            try {
                ArrayList frames = new ArrayList();
                encoding = GetTagEncoding();

                // The length is clamped to the bytes left in the file. A header that claims more
                // than the file holds gets a short read, not an oversized buffer.
                long available = MP3FileStream.Length - MP3FileStream.Position;
                if (length > available) {
                    length = (int)Math.Max(0, available);
                }

                byte[] frameBuffer = new byte[length];
                MP3FileStream.Read(frameBuffer, 0, length);
                try {
                    int i = 0;
                    while (i != length) {
                        if (length - i >= 3) {	// 3 is minimum space required for string part of frame Id
                            // A 2.2 frame header is 6 bytes: a 3-byte ID and then a 3-byte size.
                            string frameId = encoding.GetString(frameBuffer, i, 3);
                            // An ID of all zero bytes marks the start of padding, which ends the
                            // scan.
                            if ((frameId[0] != 0) || (frameId[1] != 0) || (frameId[2] != 0)) {
                                // The size is a plain 3-byte big-endian integer.
                                int frameSize = (frameBuffer[i + 3] << 16) | (frameBuffer[i + 4] << 8) | frameBuffer[i + 5];
                                // If a frame would run past the buffer, the whole list is
                                // rejected, not cut short.
                                if (frameSize < 0 || frameSize > length - (i + 6)) {
                                    return null;
                                }
                                byte[] frameContent = new byte[frameSize];
                                for (int j = (i + 6); j < ((i + 6) + frameSize); j++) {
                                    frameContent[j - (i + 6)] = frameBuffer[j];
                                }

                                // adding frame to the list
                                // but only when content of frame accurs, otherwise no need to that frame
                                if (frameContent.Length != 0) {
                                    frames.Add(new Frame(frameId, frameContent));
                                }
                                i += (6 + frameSize);
                            }
                            else {
                                i = length;
                            }
                        }
                        else {
                            i = length;
                        }
                    }
                }
                catch (Exception) {
                    return null; // if error accured while parsing no results available
                }
                return frames;
            }
            catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// Get frames section information from MP3 audio file type stream for id3v2.3 & id3v2.4 tags
        /// </summary>
        /// <param name="MP3FileStream">An Audio/MPEG file stream</param>
        /// <param name="startIndex">starting index of frame section information</param>
        /// <param name="length">Length of frame section in bytes</param>
        /// <param name="synchSafeSizes">True for 2.4, whose frame sizes are sync-safe; 2.3 sizes are plain integers</param>
        /// <returns></returns>
        private ArrayList GetFramesInformation_v23_v24(FileStream MP3FileStream, int startIndex, int length, bool synchSafeSizes) {
            try {
                ArrayList frames = new ArrayList();
                encoding = GetTagEncoding();
                // The frames start after the header and any extended header.
                MP3FileStream.Position = startIndex;

                long available = MP3FileStream.Length - MP3FileStream.Position;
                if (length > available) {
                    length = (int)Math.Max(0, available);
                }

                byte[] frameBuffer = new byte[length];
                MP3FileStream.Read(frameBuffer, 0, length);
                try {
                    int i = 0;
                    while (i != length) {
                        if (length - i >= 4) {	// 4 is minimum space required for string part of frame Id
                            string frameId = encoding.GetString(frameBuffer, i, 4);
                            if ((frameId[0] != 0) || (frameId[1] != 0) || (frameId[2] != 0) || (frameId[3] != 0)) {
                                // Sync-safe in 2.4, a plain big-endian integer in 2.3.
                                int frameSize = synchSafeSizes
                                    ? BytesToSynchSafeInteger(frameBuffer[i + 4], frameBuffer[i + 5], frameBuffer[i + 6], frameBuffer[i + 7])
                                    : (frameBuffer[i + 4] << 24) | (frameBuffer[i + 5] << 16) | (frameBuffer[i + 6] << 8) | frameBuffer[i + 7];
                                // frame flags is not used yet here
                                if (frameSize < 0 || frameSize > length - (i + 10)) {
                                    return null;
                                }
                                byte[] frameContent = new byte[frameSize];
                                for (int j = (i + 10); j < ((i + 10) + frameSize); j++) {
                                    frameContent[j - (i + 10)] = frameBuffer[j];
                                }
                                // adding frame to the list
                                // but only when content of frame accurs, otherwise no need to that frame
                                if (frameContent.Length != 0) {
                                    frames.Add(new Frame(frameId, frameContent));
                                }
                                i += (10 + frameSize);  // 10 bytes is frame ID, Size & Flags
                            }
                            else {
                                i = length;
                            }
                        }
                        else {
                            i = length;
                        }
                    }
                }
                catch (Exception) {
                    return null; // if error accured while parsing no results available
                }
                return frames;
            }
            catch (Exception) {
                return null;
            }
        }
       
        /// <summary>
        /// It converts 1 byte to array of bool value
        /// <remarks>[0] is start with value 1</remarks>
        /// <remarks>False means NO (OFF, 0) and True means Yes (ON,1)</remarks>
        /// <remarks>[7],[6],[5],[4],[3],[2],[1],[0]</remarks>
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        private bool[] ByteToBitsConverter(byte b) {
            // Index 0 is the lowest bit. Example: 0x50 (80) gives true at indexes 6 and 4.
            bool[] bits = new bool[8];
            bits[7] = Convert.ToBoolean(b / 128);
            if (bits[7]) {
                b -= 128;
            }
            bits[6] = Convert.ToBoolean(b / 64);
            if (bits[6]) {
                b -= 64;
            }
            bits[5] = Convert.ToBoolean(b / 32);
            if (bits[5]) {
                b -= 32;
            }
            bits[4] = Convert.ToBoolean(b / 16);
            if (bits[4]) {
                b -= 16;
            }
            bits[3] = Convert.ToBoolean(b / 8);
            if (bits[3]) {
                b -= 8;
            }
            bits[2] = Convert.ToBoolean(b / 4);
            if (bits[2]) {
                b -= 4;
            }
            bits[1] = Convert.ToBoolean(b / 2);
            if (bits[1]) {
                b -= 2;
            }
            bits[0] = Convert.ToBoolean(b);
            return bits;
        }
        
        /// <summary>
        /// Convert each byte of a sync-safe number to complete integer value
        /// </summary>
        /// <param name="b1"></param>
        /// <param name="b2"></param>
        /// <param name="b3"></param>
        /// <param name="b4"></param>
        /// <returns>returns -1 if something wrong in converting</returns>
        private int BytesToSynchSafeInteger(byte b1, byte b2, byte b3, byte b4) {
            // Example: bytes 00 00 02 01 give 2*128 + 1 = 257.
            int integer = 0;
            // for sync-safe number, the bit(7) in each byte have to be ZERO
            if ((b1 < 128) && (b2 < 128) && (b3 < 128) && (b4 < 128)) {
                integer = b1;
                integer = (integer * 128) + b2;
                integer = (integer * 128) + b3;
                integer = (integer * 128) + b4;
            }
            else {
                return -1;
            }
            return integer;
        }
    }
}
