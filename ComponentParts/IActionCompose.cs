using System.Collections;
using System.Collections.Generic;

namespace ComponentParts
{
    /// <summary>A part that does its work when the program calls it (the MEF contract of the class parts).</summary>
    public interface IActionCompose
    {
        /// <summary>Runs the part's command; args[0] is usually the menu number or command name.</summary>
        object Action(params object[] args);

        /// <summary>Language code → (word code → text).</summary>
        Dictionary<string, Hashtable> GetMultilingual();
    }

    /// <summary>A part that hands over the program's settings.</summary>
    public interface IAppSettingCompose
    {
        Dictionary<string, string> GetAppSettings();
    }
}
