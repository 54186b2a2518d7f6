using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FormSystem
{
    /// <summary>
    /// Template of the program's Windows Forms screens: a 25-pixel title strip at the top, the
    /// settings and language tables the screen is given, and the texts of the current language.
    /// </summary>
    public class frmTemp : ComponentParts.IFormManageCompose
    {
        protected Dictionary<string, string> dicConfig = new Dictionary<string, string>();
        protected Dictionary<string, Hashtable> dicLanguages = new Dictionary<string, Hashtable>();
        protected Dictionary<string, Hashtable> dicFormLanguages = new Dictionary<string, Hashtable>();

        private readonly Label lblTitle;

        public frmTemp()
        {
            lblTitle = new Label
            {
                Name = "lblTitle",
                Dock = DockStyle.Top,
                Height = 25,
                TextAlign = ContentAlignment.MiddleLeft,
                BackColor = Color.SteelBlue,
                ForeColor = Color.White,
                Padding = new Padding(6, 0, 0, 0)
            };
            Controls.Add(lblTitle);
        }

        /// <summary>The language the screen shows: the Language setting, else the program's.</summary>
        protected string CurrentLanguage
        {
            get { return dicConfig != null && dicConfig.ContainsKey("Language") ? dicConfig["Language"] : Common.Mtd.Language; }
        }

        /// <summary>Centres the screen and keeps it inside the working area of the screen it opens on.</summary>
        protected void SetFormSize()
        {
            StartPosition = FormStartPosition.CenterScreen;
            Rectangle area = Screen.FromControl(this).WorkingArea;
            Size = new Size(System.Math.Min(Width, area.Width), System.Math.Min(Height, area.Height));
        }

        /// <summary>
        /// Shows the title in the strip and gives the screen's controls the texts of the current
        /// language (dicFormLanguages: form name → control name → text).
        /// </summary>
        protected void setForm()
        {
            ApplyTexts(dicFormLanguages);
            lblTitle.Text = Text;
        }

        /// <summary>
        /// Sizes the texts of <paramref name="control"/> and everything on it for the screen: the
        /// designed 9-point font grows with screens taller than 768 pixels.
        /// </summary>
        protected void FontSizeChange(Control control)
        {
            float size = 9F * System.Math.Max(1F, Screen.FromControl(control).Bounds.Height / 768F);
            control.Font = new Font(control.Font.FontFamily, size, control.Font.Style);
            foreach (Control child in control.Controls) FontSizeChange(child);
        }

        /// <summary>The text of a word code in the current language, or the default text.</summary>
        protected string LanguageTips(string languageCode, string defaultText)
        {
            Hashtable table;
            if (!string.IsNullOrWhiteSpace(languageCode) && dicLanguages != null && CurrentLanguage != null
                && dicLanguages.TryGetValue(CurrentLanguage, out table) && table != null && table[languageCode] != null)
            {
                return table[languageCode].ToString();
            }
            return defaultText;
        }
    }
}
