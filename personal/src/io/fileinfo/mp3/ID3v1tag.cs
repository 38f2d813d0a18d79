/*
 * Holds the six ID3v1 text fields as strings, with the genre kept in GenreID.
 */
using System;

namespace personal.io.fileinfo.mp3
{
    [Serializable]
    public class ID3v1TAG
    {
        public string Title;
        public string Artist;
        public string Album;
        public string Year;
        public string Comment;
        public string GenreID;
    }
}
