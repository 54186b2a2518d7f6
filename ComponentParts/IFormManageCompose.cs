using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ComponentParts
{
    /// <summary>
    /// Base of every Windows Forms screen the main window opens from its menu (the MEF contract
    /// of the form parts), and what they share: the texts of their controls in the language chosen.
    /// </summary>
    public class IFormManageCompose : Form
    {
        /// <summary>
        /// Gives the screen and its controls the texts of its form in <paramref name="formTexts"/>
        /// (form name → control name → text; the form's own name gives its title).
        /// </summary>
        protected void ApplyTexts(Dictionary<string, Hashtable> formTexts)
        {
            Hashtable texts;
            if (formTexts == null || !formTexts.TryGetValue(Name, out texts) || texts == null) return;
            if (texts[Name] != null) Text = texts[Name].ToString();
            foreach (DictionaryEntry entry in texts)
            {
                foreach (Control control in Controls.Find(entry.Key.ToString(), true))
                {
                    if (entry.Value != null) control.Text = entry.Value.ToString();
                }
            }
        }
    }
}
