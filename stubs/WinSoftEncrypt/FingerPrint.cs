// STAND-IN for the maker's machine-fingerprint library: it returns this machine's own id, read
// from the operating system, so the dongle exemption list matches only the machines it names.
using System;
using System.IO;

namespace AutoScale.CommonClass.Mtd
{
    public static class FingerPrint
    {
        public static string GetUUID()
        {
            foreach (string path in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
            {
                if (File.Exists(path))
                {
                    string id = File.ReadAllText(path).Trim();
                    Guid guid;
                    return Guid.TryParse(id, out guid) ? guid.ToString().ToUpperInvariant() : id.ToUpperInvariant();
                }
            }
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                using (var key = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64)
                    .OpenSubKey(@"SOFTWARE\Microsoft\Cryptography"))
                {
                    object guid = key?.GetValue("MachineGuid");
                    if (guid != null) return guid.ToString().ToUpperInvariant();
                }
            }
            return Environment.MachineName.ToUpperInvariant();
        }
    }
}
