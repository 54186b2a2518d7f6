// STAND-IN for the fingerprint reader's SDK. The reader is a USB device these machines lack: no
// finger is ever read, so nothing can be enrolled and no finger ever matches.
namespace FingerReader
{
    public class FingerDevice
    {
        /// <summary>Whether a reader is attached; there is none.</summary>
        public bool IsConnected()
        {
            return false;
        }

        /// <summary>Reads a finger and returns its template; without a reader, null.</summary>
        public byte[] Enroll()
        {
            return null;
        }

        /// <summary>Whether the finger on the reader is the enrolled one; never.</summary>
        public bool Match(byte[] template)
        {
            return false;
        }
    }
}
