/*
 * Builds a MEF container from the part folders or assemblies listed for one menu type, then
 * registers the program's shared objects under fixed contract names so every part importing one of
 * those names gets the same instance. Each subclass fixes the type (1 forms, 2 classes, 3
 * windows). The base constructor runs first, so Container exists before a subclass adds its own
 * export or reads exports. The class-part subclass lists its IActionCompose exports right away,
 * together with their metadata.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using ComponentParts;

namespace AutoScale.ComposeParts
{
    /// <summary>
    /// Loads the parts of the menu's part paths with MEF (every assembly in the folders of the
    /// entries whose MenuPath is set), handing them the program's shared objects by contract name.
    /// </summary>
    public abstract class AddInParts
    {
        /// <summary>
        /// Created once in the base constructor; subclasses only add exports to it or read exports
        /// from it after that.
        /// </summary>
        protected readonly CompositionContainer Container;

        protected AddInParts(List<KeyValuePair<string, int>> partPathList, int type, Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages,
            Dictionary<string, Hashtable> dicFormLanguages, Dictionary<string, string> dicLoginUser, List<MenuParamModel> authList, Action<object[]> callback, DictionaryEx<string, Hashtable> dicGlobalEvent)
        {
            AggregateCatalog catalog = new AggregateCatalog();
            // A null list counts as empty, and entries of another type or with blank paths are
            // skipped. Distinct keeps a folder listed twice from being cataloged twice, which
            // would export every part in it twice. Example: [("Parts",1),("Parts",1),("Win",3)]
            // with type 1 yields one catalog, for "Parts".
            foreach (string path in (partPathList ?? new List<KeyValuePair<string, int>>()).Where(p => p.Value == type && !string.IsNullOrWhiteSpace(p.Key)).Select(p => p.Key).Distinct())
            {
                // Relative paths resolve against the application's base directory, not the current
                // directory: "Parts" becomes BaseDirectory\Parts.
                string folder = Path.IsPathRooted(path) ? path : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
                // A folder takes every assembly in it and a file takes that one assembly; a path
                // that is neither is skipped without error.
                if (Directory.Exists(folder)) catalog.Catalogs.Add(new DirectoryCatalog(folder));
                else if (File.Exists(folder)) catalog.Catalogs.Add(new AssemblyCatalog(folder));
            }
            Container = new CompositionContainer(catalog);
            // These names are matched exactly as strings, so a part must import under the same
            // name to receive the object.
            Container.ComposeExportedValue("SystemConfig", dicConfig);
            Container.ComposeExportedValue("Languages", dicLanguages);
            Container.ComposeExportedValue("FormLanguages", dicFormLanguages);
            Container.ComposeExportedValue("LoginUser", dicLoginUser);
            Container.ComposeExportedValue("AuthList", authList);
            Container.ComposeExportedValue("Callback", callback);
            Container.ComposeExportedValue("GlobalEvent", dicGlobalEvent);
        }
    }

    /// <summary>The Windows Forms parts (menu Type 1).</summary>
    public class AddInFormParts : AddInParts
    {
        public AddInFormParts(List<KeyValuePair<string, int>> partPathList, Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages,
            Dictionary<string, string> dicLoginUser, List<MenuParamModel> authList, Action<object[]> callback, DictionaryEx<string, Hashtable> dicGlobalEvent, Func<object> getExpiryDateDog)
            : base(partPathList, 1, dicConfig, dicLanguages, dicFormLanguages, dicLoginUser, authList, callback, dicGlobalEvent)
        {
            // Exported as a function rather than a value, so a part calls it to read the value at
            // the time of use.
            Container.ComposeExportedValue("ExpiryDateDog", getExpiryDateDog);
        }
    }

    /// <summary>The WPF window parts (menu Type 3).</summary>
    public class AddInWindowParts : AddInParts
    {
        public AddInWindowParts(List<KeyValuePair<string, int>> partPathList, Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages,
            Dictionary<string, string> dicLoginUser, List<MenuParamModel> authList, Action<object[]> callback, DictionaryEx<string, Hashtable> dicGlobalEvent)
            : base(partPathList, 3, dicConfig, dicLanguages, dicFormLanguages, dicLoginUser, authList, callback, dicGlobalEvent)
        {
        }
    }

    /// <summary>The class parts (menu Type 2), named by their "name" metadata (a menu number or several).</summary>
    public class AddInClassParts : AddInParts
    {
        public AddInClassParts(List<KeyValuePair<string, int>> partPathList, Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages,
            Dictionary<string, string> dicLoginUser, List<MenuParamModel> authList, Action<object[]> callback, DictionaryEx<string, Hashtable> dicGlobalEvent)
            : base(partPathList, 2, dicConfig, dicLanguages, dicFormLanguages, dicLoginUser, authList, callback, dicGlobalEvent)
        {
            // Read once here. The Lazy wrappers create a part only when its Value is read, and
            // each metadata dictionary holds the part's "name".
            ext_ConfigPartLists = Container.GetExports<IActionCompose, IDictionary<string, object>>().ToList();
        }

        /// <summary>
        /// Only the constructor assigns it, so parts added to the folders later are not seen by
        /// this instance.
        /// </summary>
        public IEnumerable<Lazy<IActionCompose, IDictionary<string, object>>> ext_ConfigPartLists { get; private set; }
    }
}
