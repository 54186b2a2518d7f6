using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SystemSettings
{
    /// <summary>
    /// Template of the system screens: a 25-pixel title strip, the settings, the logged-in user,
    /// the language tables, and the texts of the current language.
    /// </summary>
    public class FrmTemp : ComponentParts.IFormManageCompose
    {
        protected Dictionary<string, string> _systemConfig = new Dictionary<string, string>();
        protected Dictionary<string, string> _loginUser = new Dictionary<string, string>();
        protected Dictionary<string, Hashtable> _languageDic = new Dictionary<string, Hashtable>();
        private readonly Label lblTitle;

        public FrmTemp()
        {
            lblTitle = new Label { Name = "lblTitle", Dock = DockStyle.Top, Height = 25, TextAlign = ContentAlignment.MiddleLeft, BackColor = Color.SteelBlue, ForeColor = Color.White };
            Controls.Add(lblTitle);
        }

        /// <summary>A screen handed the program's settings, user and language tables (a null keeps the empty one).</summary>
        protected FrmTemp(Dictionary<string, string> dicConfig, Dictionary<string, string> dicLoginUser, Dictionary<string, Hashtable> dicLanguages)
            : this()
        {
            _systemConfig = dicConfig ?? _systemConfig;
            _loginUser = dicLoginUser ?? _loginUser;
            _languageDic = dicLanguages ?? _languageDic;
        }

        /// <summary>Centres the screen and keeps it inside the working area.</summary>
        protected void SetFormSize()
        {
            StartPosition = FormStartPosition.CenterScreen;
            Rectangle area = Screen.FromControl(this).WorkingArea;
            Size = new Size(Math.Min(Width, area.Width), Math.Min(Height, area.Height));
        }

        /// <summary>Load-time set-up: the title in the strip.</summary>
        protected void fromInitialize()
        {
            lblTitle.Text = Text;
        }

        /// <summary>The text of a word code in the current language, or the fallback.</summary>
        protected string GetFrmMappingCtrlName(string wordCode, string fallback)
        {
            string language;
            Hashtable table;
            if (_systemConfig != null && _systemConfig.TryGetValue("Language", out language) && language != null
                && _languageDic != null && _languageDic.TryGetValue(language, out table) && table != null && table[wordCode] != null)
                return table[wordCode].ToString();
            return fallback;
        }
    }

    /// <summary>
    /// "Please wait": shows itself while <c>work</c> runs on a worker thread and closes when it is
    /// done; the constructor returns after the work, passing on its failure.
    /// </summary>
    public class frmWaitingBox : Form
    {
        public frmWaitingBox(EventHandler<EventArgs> work)
        {
            Text = "";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(260, 60);
            Controls.Add(new Label { Text = "请稍候…", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            Exception failure = null;
            Shown += (s, e) => Task.Run(() =>
            {
                try { work(this, EventArgs.Empty); }
                catch (Exception ex) { failure = ex; }
            }).ContinueWith(t => BeginInvoke(new Action(Close)));
            ShowDialog();
            if (failure != null) throw failure;
        }
    }
}

namespace SystemSettings.CmpScrollbox { internal static class Namespace { } }
