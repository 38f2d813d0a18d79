/*
 * Holds ID3v2 frame contents as strings in a Hashtable keyed by four-character frame identifiers.
 * Each named property is a shortcut that reads or writes one frame through GetFrameData and
 * SetFrameData, so the properties and direct frame access share the same storage. Only one string
 * is kept per identifier, and a missing frame reads as null.
 */
using System;
using System.Collections;

namespace personal.io.fileinfo.mp3
{
    [Serializable]
    public partial class ID3v2TAG
    {
        #region propreties
        public string Album { get { return GetFrameData(ID3v2TAG.AlbumTag); } set { SetFrameData(ID3v2TAG.AlbumTag, value); } }
        public string Artist { get { return GetFrameData(ID3v2TAG.ArtistTag); } set { SetFrameData(ID3v2TAG.ArtistTag, value); } }
        public string Comment { get { return GetFrameData(ID3v2TAG.CommentTag); } set { SetFrameData(ID3v2TAG.CommentTag, value); } }
        public string Composer { get { return GetFrameData(ID3v2TAG.ComposerTag); } set { SetFrameData(ID3v2TAG.ComposerTag, value); } }
        public string Copyright { get { return GetFrameData(ID3v2TAG.CopyrightTag); } set { SetFrameData(ID3v2TAG.CopyrightTag, value); } }
        public string EncodedBy { get { return GetFrameData(ID3v2TAG.EncodedByTag); } set { SetFrameData(ID3v2TAG.EncodedByTag, value); } }
        public string Genre { get { return GetFrameData(ID3v2TAG.GenreTag); } set { SetFrameData(ID3v2TAG.GenreTag, value); } }
        public string Lyrics { get { return GetFrameData(ID3v2TAG.LyricsTag); } set { SetFrameData(ID3v2TAG.LyricsTag, value); } }
        public string OriginalArtist { get { return GetFrameData(ID3v2TAG.OriginalArtistTag); } set { SetFrameData(ID3v2TAG.OriginalArtistTag, value); } }
        public string Title {get{return GetFrameData(ID3v2TAG.TitleTag);}set{ SetFrameData(ID3v2TAG.TitleTag, value);}}
        public string TrackNumber { get { return GetFrameData(ID3v2TAG.TrackNumberTag); } set { SetFrameData(ID3v2TAG.TrackNumberTag, value); } }
        public string URL { get { return GetFrameData(ID3v2TAG.URLTag); } set { SetFrameData(ID3v2TAG.URLTag, value); } }
        public string Year { get { return GetFrameData(ID3v2TAG.YearTag); } set { SetFrameData(ID3v2TAG.YearTag, value); } }
        public int paddingSize;
        #endregion

        #region private members

        /// <summary>
        /// Keys are frame identifiers such as TPE1 and values are the frame text; a stored null
        /// reads the same as a missing frame.
        /// </summary>
        private Hashtable frames = new Hashtable();

        /// <summary>
        /// Standard ID3v2 frame identifiers: TPE1 lead artist, TIT2 title, TALB album, TDRC
        /// recording time, COMM comment, TCON content type, USLT unsynchronised lyrics, WXXX
        /// user-defined URL.
        /// </summary>
        private const string ArtistTag = "TPE1";
        private const string TitleTag = "TIT2";
        private const string AlbumTag = "TALB";
        private const string YearTag = "TDRC";
        private const string CommentTag = "COMM";
        private const string GenreTag = "TCON";
        private const string ComposerTag = "TCOM";
        private const string CopyrightTag = "TCOP";
        private const string EncodedByTag = "TENC";
        private const string LyricsTag = "USLT";
        private const string OriginalArtistTag = "TOPE";
        private const string TrackNumberTag = "TRCK";
        private const string URLTag = "WXXX";

        #endregion

        #region public methods

        public string GetFrameData(string Tag)
        {
            if (frames != null)
                if (frames.ContainsKey(Tag))
                    return (string)frames[Tag];
                else
                    return null;
            else
                return null;
        }

        /// <summary>
        /// Replaces the value when the frame already exists and adds it otherwise, so each
        /// identifier appears at most once; null data is stored as is.
        /// </summary>
        public void SetFrameData(string Tag, string data)
        {
            if (frames != null)
            {
                if (frames.ContainsKey(Tag))
                    frames[Tag] = data;
                else
                    frames.Add(Tag, data);
            }
        }

        #endregion

    }
}
