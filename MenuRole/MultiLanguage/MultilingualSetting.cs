using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ComponentParts;

namespace MenuRole.MultiLanguage
{
    /// <summary>Which applications' screen texts to load.</summary>
    public enum AppsType
    {
        ALL
    }

    /// <summary>
    /// The program's texts, from Languages.xml beside the program: GetMultilingual gives every
    /// language's word texts (language → word code → text); Action gives the screens' control texts
    /// in the language chosen now (form → control → text).
    /// </summary>
    public class MultilingualSetting : IActionCompose
    {
        public static string LanguageFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages.xml");

        private static XElement Root()
        {
            return File.Exists(LanguageFile) ? XDocument.Load(LanguageFile).Root : new XElement("Languages");
        }

        private static IEnumerable<string> Languages(XElement e)
        {
            return e.Attributes().Select(a => a.Name.LocalName).Where(n => n != "Code" && n != "Name");
        }

        public Dictionary<string, Hashtable> GetMultilingual()
        {
            Dictionary<string, Hashtable> words = new Dictionary<string, Hashtable>();
            foreach (XElement word in Root().Elements("Word"))
            {
                foreach (string language in Languages(word))
                {
                    if (!words.ContainsKey(language)) words[language] = new Hashtable();
                    words[language][(string)word.Attribute("Code")] = (string)word.Attribute(language);
                }
            }
            return words;
        }

        /// <summary>The control texts of every screen in the language chosen now (at start the Language setting's).</summary>
        public object Action(params object[] args)
        {
            return FormTexts(Common.Mtd.Language ?? ConfigurationManager.AppSettings["Language"] ?? "zh-CN");
        }

        /// <summary>The control texts of every screen in <paramref name="language"/>.</summary>
        public static Dictionary<string, Hashtable> FormTexts(string language)
        {
            Dictionary<string, Hashtable> forms = new Dictionary<string, Hashtable>();
            foreach (XElement form in Root().Elements("Form"))
            {
                Hashtable controls = new Hashtable();
                foreach (XElement control in form.Elements("Control"))
                {
                    string text = (string)control.Attribute(language);
                    if (text != null) controls[(string)control.Attribute("Name")] = text;
                }
                forms[(string)form.Attribute("Name")] = controls;
            }
            return forms;
        }
    }
}
