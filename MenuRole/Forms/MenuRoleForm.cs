/*
 * Base class for the user and rights dialogs: it keeps the settings, language tables and login
 * dictionary passed in, stacks controls from top to bottom, looks up message texts and runs
 * database work through Try. Subclasses set ClientSize first and then call Row and Buttons in
 * display order, because each call reads the current width and the running top position. Data and
 * Rights build a new D_UserRole on every use, so no database object outlives a single call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MenuRole.Class;

namespace MenuRole.Forms
{
    /// <summary>Base of the user and rights screens: their settings, texts (their controls' in the Language setting's language), and a simple stacked layout.</summary>
    public class MenuRoleForm : ComponentParts.IFormManageCompose
    {
        protected Dictionary<string, string> dicConfig;
        protected Dictionary<string, Hashtable> dicLanguages;
        protected Dictionary<string, string> dicLoginUser;
        /// <summary>
        /// Y position of the next row; Row and Buttons only ever advance it.
        /// </summary>
        private int top = 12;

        public MenuRoleForm()
        {
        }

        protected MenuRoleForm(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, string> dicLoginUser, string name, string title)
        {
            // Null dictionaries become empty ones, so the lookups below need no null checks; a
            // null login dictionary is then not shared with the caller.
            this.dicConfig = dicConfig ?? new Dictionary<string, string>();
            this.dicLanguages = dicLanguages ?? new Dictionary<string, Hashtable>();
            this.dicLoginUser = dicLoginUser ?? new Dictionary<string, string>();
            Name = name;
            Text = title;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            ShowIcon = false;
            ClientSize = new Size(420, 260);
            Load += (s, e) =>
            {
                string language;
                // Texts are applied only when a non-null Language setting exists.
                if (this.dicConfig.TryGetValue("Language", out language) && language != null) ApplyTexts(MultiLanguage.MultilingualSetting.FormTexts(language));
            };
        }

        protected D_UserRole Data
        {
            get { return new D_UserRole(dicConfig); }
        }

        protected string LoginUser
        {
            get { string user; return dicLoginUser.TryGetValue("UserName", out user) ? user : null; }
        }

        /// <summary>The text of a word code in the current language, or the fallback.</summary>
        protected string Words(string code, string fallback)
        {
            string language;
            Hashtable table;
            // A missing setting, table or code, or a null at any step, gives the fallback.
            if (dicConfig.TryGetValue("Language", out language) && language != null && dicLanguages.TryGetValue(language, out table) && table != null && table[code] != null)
                return table[code].ToString();
            return fallback;
        }

        protected void Message(string code, string fallback)
        {
            MessageBox.Show(this, Words(code, fallback), Text);
        }

        /// <summary>Adds a labelled control on the next row of the form.</summary>
        protected T Row<T>(string label, T control, int height = 23) where T : Control
        {
            // The label sits 4 pixels lower so it lines up with the control's text.
            if (label != null) Controls.Add(new Label { Text = label, Location = new Point(12, top + 4), AutoSize = true });
            control.Location = new Point(label == null ? 12 : 120, top);
            // With ClientSize 420 wide, a labelled control is 288 wide at x 120, and an unlabelled
            // one spans 396 from x 12.
            control.Size = new Size(label == null ? ClientSize.Width - 24 : ClientSize.Width - 132, height);
            Controls.Add(control);
            // Example: a default row at top 12 leaves top at 43 for the next one.
            top += height + 8;
            return control;
        }

        /// <summary>Adds a row of buttons.</summary>
        protected void Buttons(params Button[] buttons)
        {
            int left = 12;
            foreach (Button button in buttons)
            {
                button.Location = new Point(left, top);
                button.Size = new Size(90, 27);
                Controls.Add(button);
                // Buttons are 90 wide with an 8-pixel gap, and the row uses 27 plus 8 pixels of
                // height.
                left += 98;
            }
            top += 35;
        }

        /// <summary>Runs a data job; a failure (no database) is logged and shown.</summary>
        protected bool Try(Action job)
        {
            try
            {
                job();
                return true;
            }
            catch (Exception ex)
            {
                // Every exception is caught, logged as a DB error and shown; callers stop when
                // this returns false.
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.DB);
                MessageBox.Show(this, ex.Message, Text);
                return false;
            }
        }

        /// <summary>The logged-in user's rights, as the menu tree they allow.</summary>
        protected List<ComponentParts.MenuParamModel> Rights(string userName)
        {
            // Filtering the menu tree down to the user's rights list is done by
            // UserRights.Allowed.
            return UserRights.Allowed(MenuRole.Menu.MenuData.Load(), Data.GetUserRights(userName));
        }
    }
}
