// STAND-IN for the fingerprint reader's SDK. The reader is a USB device these machines lack: no
// finger is ever read, so nothing can be enrolled.
namespace FingerReader
{
    public class FingerDevice
    {
        /// <summary>Reads a finger and returns its template; without a reader, null.</summary>
        public byte[] Enroll()
        {
            return null;
        }
    }
}
