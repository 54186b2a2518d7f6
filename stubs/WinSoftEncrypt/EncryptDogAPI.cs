// STAND-IN for the licence dongle's API (WinSoftEncrypt). The dongle is a USB device these
// machines lack, so this replacement finds no dongle: every login fails with an error status and
// returns no handle, and every call on a missing handle fails too. Nothing here can pass the check.
namespace WinSoftEncrypt
{
    public enum EncryptDogStatus
    {
        NO_ERROR = 0,
        UNKNOW_ERROR = 1
    }

    /// <summary>A session with one feature of the dongle.</summary>
    public class EncryptDogHandle
    {
        private readonly bool loggedIn;

        internal EncryptDogHandle(bool loggedIn)
        {
            this.loggedIn = loggedIn;
        }

        public bool IsLoggedIn()
        {
            return loggedIn;
        }
    }

    public class EncryptDogAPI
    {
        /// <summary>The handle of the current session, as the caller keeps it.</summary>
        public EncryptDogHandle EncryptDog { get; set; }

        /// <summary>The status of the last call.</summary>
        public EncryptDogStatus EncryptDogStatus { get; set; }

        /// <summary>Logs in to a feature. No dongle is attached, so this fails and returns null.</summary>
        public EncryptDogHandle Login(int featureId)
        {
            EncryptDogStatus = EncryptDogStatus.UNKNOW_ERROR;
            return null;
        }

        public string ReadDataFile(EncryptDogHandle handle, int fileId)
        {
            return Refuse(handle);
        }

        public string EncryptData(EncryptDogHandle handle, string data)
        {
            return Refuse(handle);
        }

        public string DecryptData(EncryptDogHandle handle, string data)
        {
            return Refuse(handle);
        }

        public string GetDogFeatureDate(EncryptDogHandle handle)
        {
            return Refuse(handle);
        }

        public string GetDogTime(EncryptDogHandle handle)
        {
            return Refuse(handle);
        }

        public void Logout(EncryptDogHandle handle)
        {
            if (handle == null || !handle.IsLoggedIn()) EncryptDogStatus = EncryptDogStatus.UNKNOW_ERROR;
            if (ReferenceEquals(handle, EncryptDog)) EncryptDog = null;
        }

        /// <summary>Without a logged-in session nothing can be read from the dongle.</summary>
        private string Refuse(EncryptDogHandle handle)
        {
            EncryptDogStatus = EncryptDogStatus.UNKNOW_ERROR;
            return string.Empty;
        }
    }
}
