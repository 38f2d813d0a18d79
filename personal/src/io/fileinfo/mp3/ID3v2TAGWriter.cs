/*
 * Holds only a parameterless constructor and has no writing members.
 */
namespace personal.io.fileinfo.mp3 {
    public class ID3v2TAGWriter {
        public ID3v2TAGWriter() {
        }
    }
}
