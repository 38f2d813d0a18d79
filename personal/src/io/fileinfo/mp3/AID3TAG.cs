/*
 * Maps the ID3v2 text-encoding byte of a frame to a .NET Encoding for derived tag readers.
 */
using System.Text;

namespace personal.io.fileinfo.mp3
{
    public abstract class AID3TAG
    {
        private const byte ISO_8859_1 = 0;
        private const byte UTF_16_Unicode = 1;
        private const byte UTF_16BE_Unicode = 2;
        private const byte UTF_8 = 3;

        /// <summary>
        /// Any value above 3 returns null, so callers must check the result before decoding.
        /// </summary>
        protected System.Text.Encoding GetFrameEncoding(byte Encoding)
        {
            switch (Encoding)
            {
                case ISO_8859_1: return System.Text.Encoding.GetEncoding("iso-8859-1");
                case UTF_16_Unicode: return System.Text.Encoding.Unicode;
                case UTF_16BE_Unicode: return System.Text.Encoding.BigEndianUnicode;
                case UTF_8: return System.Text.Encoding.UTF8;
                default: return null;
            }
        }
        /// <summary>
        /// Always UTF-8, whatever the frame encodings are.
        /// </summary>
        public System.Text.Encoding GetTagEncoding()
        {
            return System.Text.Encoding.UTF8;
        }
    }
}
