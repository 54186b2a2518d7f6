// STAND-IN for the maker's licence-exemption switch. It never exempts this machine.
namespace EncryptDogCancel
{
    public class EncryptDogCancel
    {
        /// <summary>True would skip the dongle check; this machine has no exemption.</summary>
        public bool ISEncrypt()
        {
            return false;
        }
    }
}
