/*
 * Copies every appSettings key and value of the program's configuration file into a fresh
 * dictionary on each call, so changes to the returned dictionary never touch the configuration.
 */
using System.Collections.Generic;
using System.Configuration;
using ComponentParts;

namespace MenuRole.Config
{
    /// <summary>The program's settings: every appSettings entry of its .config file.</summary>
    public class ConfigSetting : IAppSettingCompose
    {
        public Dictionary<string, string> GetAppSettings()
        {
            Dictionary<string, string> settings = new Dictionary<string, string>();
            foreach (string key in ConfigurationManager.AppSettings.AllKeys) settings[key] = ConfigurationManager.AppSettings[key];
            return settings;
        }
    }
}
