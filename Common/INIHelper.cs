/*
 * Reads and rewrites single key=value entries in an ini text file by scanning it line by line in
 * UTF-8. Both methods track the current section from trimmed "[name]" headers and compare section
 * and key names ignoring case. Write rewrites the whole file after each change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Common
{
    /// <summary>
    /// Reads and writes "key=value" entries under "[section]" headers of an .ini file.
    /// </summary>
    public static class INIHelper
    {
        /// <summary>The value, or "" when the file, section or key is missing.</summary>
        public static string Read(string section, string key, string iniPath)
        {
            if (!File.Exists(iniPath)) return string.Empty;
            string current = null;
            foreach (string raw in File.ReadAllLines(iniPath, Encoding.UTF8))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                // Requiring eq > 0 skips lines that have no '=' or start with one. Lines before
                // the first header never match a named section.
                int eq = line.IndexOf('=');
                if (eq > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    // Everything after the first '=' is the value, so "a=b=c" yields "b=c". The
                    // first matching line wins.
                    return line.Substring(eq + 1).Trim();
                }
            }
            return string.Empty;
        }

        /// <summary>Sets the key in its section, adding the section, the key or the file as needed.</summary>
        public static void Write(string section, string key, string value, string iniPath)
        {
            List<string> lines = File.Exists(iniPath) ? new List<string>(File.ReadAllLines(iniPath, Encoding.UTF8)) : new List<string>();
            string current = null;
            int sectionEnd = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                if (!string.Equals(current, section, StringComparison.OrdinalIgnoreCase)) continue;
                // Moves to just after the latest line seen in the section, blank lines included.
                // For "[A]","x=1","","[B]", writing y in A gives 3, so y lands after the blank
                // line and before [B].
                sectionEnd = i + 1;
                int eq = line.IndexOf('=');
                if (eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    // The line is rebuilt from the given key, so the old spacing and key case are
                    // lost.
                    lines[i] = key + "=" + value;
                    File.WriteAllLines(iniPath, lines.ToArray(), Encoding.UTF8);
                    return;
                }
            }
            if (sectionEnd < 0)
            {
                // Reached when the section has no lines of its own. The key goes straight after an
                // existing header, or a new header is appended at the end of the file.
                int header = lines.FindIndex(l => string.Equals(l.Trim(), "[" + section + "]", StringComparison.OrdinalIgnoreCase));
                if (header < 0)
                {
                    lines.Add("[" + section + "]");
                    sectionEnd = lines.Count;
                }
                else
                {
                    sectionEnd = header + 1;
                }
            }
            lines.Insert(sectionEnd, key + "=" + value);
            File.WriteAllLines(iniPath, lines.ToArray(), Encoding.UTF8);
        }
    }
}
