using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace FrmTemp
{
    /// <summary>Which word code gives the text of a control on a form or user control.</summary>
    public class WordLangMappingModel
    {
        public string FormName { get; set; }
        public string ControlName { get; set; }
        public string WordCode { get; set; }
    }

    /// <summary>Applies the texts of a language to a form or user control.</summary>
    public class PublicFrmTemp
    {
        /// <summary>
        /// Gives every control (and grid column) that a mapping of <paramref name="ctl"/> names the
        /// text of its word code in <paramref name="language"/>; codes the language lacks are left.
        /// </summary>
        public void SetFormLanguage(Control ctl, string language, List<WordLangMappingModel> mappings, Dictionary<string, Hashtable> dicLanguages)
        {
            Hashtable words;
            if (ctl == null || mappings == null || dicLanguages == null || language == null
                || !dicLanguages.TryGetValue(language, out words) || words == null)
                return;
            foreach (WordLangMappingModel mapping in mappings.Where(m => m.FormName == ctl.Name && m.WordCode != null && words[m.WordCode] != null))
            {
                string text = words[mapping.WordCode].ToString();
                if (mapping.ControlName == ctl.Name) ctl.Text = text;
                foreach (Control control in ctl.Controls.Find(mapping.ControlName ?? string.Empty, true))
                    control.Text = text;
                foreach (DataGridView grid in All(ctl).OfType<DataGridView>())
                {
                    if (grid.Columns.Contains(mapping.ControlName)) grid.Columns[mapping.ControlName].HeaderText = text;
                }
            }
        }

        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child)) yield return grandChild;
            }
        }
    }
}
