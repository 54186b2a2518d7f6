using System.Data;
using System.IO;
using System.Xml;

namespace AutoScale.DAL.AWS
{
    /// <summary>
    /// The word bank kept in an XML file: elements carrying WordCode, LanguageCode and
    /// LanguageText (as attributes or child elements), e.g.
    /// &lt;Words&gt;&lt;Word WordCode="F001" LanguageCode="zh-CN" LanguageText="配方"/&gt;&lt;/Words&gt;.
    /// </summary>
    public class D_WordBank_XML
    {
        public D_WordBank_XML()
        {
        }

        /// <summary>The file holds the words; the connection is not needed.</summary>
        public D_WordBank_XML(string connStr, string dbIp)
        {
        }

        /// <summary>
        /// Reads the file into <paramref name="dt"/> (columns WordCode, LanguageCode, LanguageText),
        /// making the table when it is null. A missing file leaves the table empty.
        /// </summary>
        public void _ReadXmlToDtMultiWordBank(string filePath, ref DataTable dt)
        {
            if (dt == null) dt = new DataTable("MultiLanguageWordBank");
            foreach (string column in new[] { "WordCode", "LanguageCode", "LanguageText" })
            {
                if (!dt.Columns.Contains(column)) dt.Columns.Add(column, typeof(string));
            }
            if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath)) return;

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(filePath);
            foreach (XmlElement word in doc.GetElementsByTagName("*"))
            {
                string wordCode = Value(word, "WordCode");
                if (wordCode == null || word.Name == "WordCode") continue;
                dt.Rows.Add(wordCode, Value(word, "LanguageCode"), Value(word, "LanguageText"));
            }
        }

        private static string Value(XmlElement word, string name)
        {
            if (word.HasAttribute(name)) return word.GetAttribute(name);
            XmlNode child = word[name];
            return child == null ? null : child.InnerText;
        }
    }
}
