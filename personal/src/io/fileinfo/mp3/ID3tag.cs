/*
 * Merges an ID3v1 and an ID3v2 tag into one flat record of strings and exposes its fields by
 * position. For fields that both versions carry, the v2 value wins unless it is null, in which
 * case the v1 value is used; fields that only v2 carries come from v2 alone. When both tags are
 * null, every field stays null. GetTags and Length read the public fields through reflection, so
 * adding or removing a public field changes both the positions and the count.
 */
using System;
using System.Reflection;

namespace personal.io.fileinfo.mp3
{
    [Serializable]
    public class ID3TAG
    {
        #region propreties
        public string Artist;
        public string Title;
        public string Album;
        public string Year;
        public string Comment;
        public string Composer;
        public string Copyright;
        public string EncodedBy;
        public string Genre;
        public string Lyrics;
        public string OriginalArtist;
        public string TrackNumber;
        public string URL;
        private static int _Length=0;
        #endregion

        #region constructors
        public ID3TAG(ID3v1TAG v1,ID3v2TAG v2)
        {
            if (v2 != null)
            {
                if (v1 != null)
                {
                    Artist = v2.Artist != null ? v2.Artist : v1.Artist;
                    Title = v2.Title != null ? v2.Title : v1.Title;
                    Album = v2.Album != null ? v2.Album : v1.Album;
                    Year = v2.Year != null ? v2.Year : v1.Year;
                    Comment = v2.Comment != null ? v2.Comment : v1.Comment;
                    // The v1 genre is copied unchanged from GenreID.
                    Genre = v2.Genre != null ? v2.Genre : v1.GenreID;
                }
                else
                {//no v1 tag
                    Artist = v2.Artist;
                    Title = v2.Title;
                    Album = v2.Album;
                    Year = v2.Year;
                    Comment = v2.Comment;
                    Genre = v2.Genre;
                }
                Composer = v2.Composer;
                Copyright = v2.Copyright;
                EncodedBy = v2.EncodedBy;
                Lyrics = v2.Lyrics;
                OriginalArtist = v2.OriginalArtist;
                TrackNumber = v2.TrackNumber;
                URL = v2.URL;
            }
            else
            {//no v2 tag

                if (v1 != null)
                {
                    Artist = v1.Artist;
                    Title = v1.Title;
                    Album = v1.Album;
                    Year = v1.Year;
                    Comment = v1.Comment;
                    Genre = v1.GenreID;
                }
           }
        }
        #endregion


        #region static propreties
        public static int Length
        {
            get {
                // Zero marks the count as not yet computed; with the thirteen public instance
                // fields declared here, it becomes 13 on first access.
                if (_Length == 0)
                    _Length = typeof(ID3TAG).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Length;
                return _Length;
            }
        }
        #endregion
        
        #region methods
        /// <summary>
        /// Each index selects a field in the order GetFields returns; an index at or beyond the
        /// field count leaves that slot null, and a negative index throws.
        /// </summary>
        public string[] GetTags(int[] indices)
        {
            string[] Values = new string[indices.Length];
            FieldInfo[] fields = (this.GetType()).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);

            for (int i = 0; i < indices.Length; i++)
            {
                if (indices[i] < fields.Length)
                {
                    FieldInfo field = fields[indices[i]];
                    Values[i] = (string)field.GetValue(this);
                }
            }
            return Values;
        }
        #endregion
    }
}
