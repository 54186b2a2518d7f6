/*
 * Two dialogs built on MenuRoleForm that check passwords against the hash D_UserRole reads,
 * leaving the actual matching to UserRights. The login dialog fills its user list on Load and
 * refuses empty input before any database call. It then fetches the hash, and only after the
 * rights tree has also loaded does it write the name into the shared login dictionary and send
 * ("Login", rights) to its callback. The change-password dialog needs a logged-in name, lets
 * UserRights.ChangeRefusal pick a refusal code, and saves only when none comes back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using MenuRole.Class;

namespace MenuRole.Forms
{
    /// <summary>
    /// Login (start-up and MI0106): pick a valid user, give the password; the user's name goes to
    /// dicLoginUser and the menu entries his groups may use come back with "Login".
    /// </summary>
    public class frm_LoginComboBox : MenuRoleForm
    {
        private readonly Action<object[]> callback;
        private readonly ComboBox cbUser;
        private readonly TextBox txtPassword;

        public frm_LoginComboBox(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, string> dicLoginUser, Action<object[]> callback)
            : base(dicConfig, dicLanguages, dicLoginUser, "frm_LoginComboBox", "登录")
        {
            this.callback = callback;
            cbUser = Row("用户", new ComboBox { Name = "cbUser", DropDownStyle = ComboBoxStyle.DropDownList });
            txtPassword = Row("密码", new TextBox { Name = "txtPassword", UseSystemPasswordChar = true });
            Button btnLogin = new Button { Name = "btnLogin", Text = "登录" };
            btnLogin.Click += (s, e) => Login();
            Buttons(btnLogin);
            AcceptButton = btnLogin;
            // A failed query is reported by Try and leaves the list empty, so no user can be
            // picked.
            Load += (s, e) => Try(() => cbUser.Items.AddRange(Data.GetUsers().AsEnumerable().Select(r => (object)r.Field<string>("UserName")).ToArray()));
        }

        private void Login()
        {
            string user = cbUser.SelectedItem as string, password = txtPassword.Text;
            // An empty choice or password is refused before the database is asked.
            string refusal = UserRights.LoginRefusal(user, password, string.Empty);
            // The first check passes an empty hash, so only these two codes are acted on here; any
            // other result is ignored and decided again below with the real hash.
            if (refusal == "A0041" || refusal == "A0042")
            {
                Message(refusal, refusal == "A0041" ? "请选择用户" : "请输入密码");
                return;
            }
            string hash = null;
            List<ComponentParts.MenuParamModel> rights = null;
            // A database failure stops here after Try's message, and the typed password is kept.
            if (!Try(() => hash = Data.GetPasswordHash(user))) return;
            refusal = UserRights.LoginRefusal(user, password, hash);
            if (refusal != null)
            {
                // Every refusal after the hash is known gets the same fallback text, whatever its
                // code.
                Message(refusal, "密码错误");
                txtPassword.Clear();
                return;
            }
            if (!Try(() => rights = Rights(user))) return;
            // Set only after the rights have loaded, so a failure leaves no half-done login. The
            // dictionary is the caller's own unless null was passed to the base constructor.
            dicLoginUser["UserName"] = user;
            callback?.Invoke(new object[] { "Login", rights });
            Close();
        }
    }

    /// <summary>Changes the logged-in user's password (MI0501) after checking the old one and the repeat.</summary>
    public class frm_UserChangePassword : MenuRoleForm
    {
        private readonly TextBox txtOld, txtNew, txtRepeat;

        public frm_UserChangePassword(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, string> dicLoginUser)
            : base(dicConfig, dicLanguages, dicLoginUser, "frm_UserChangePassword", "修改密码")
        {
            txtOld = Row("原密码", new TextBox { Name = "txtOld", UseSystemPasswordChar = true });
            txtNew = Row("新密码", new TextBox { Name = "txtNew", UseSystemPasswordChar = true });
            txtRepeat = Row("确认新密码", new TextBox { Name = "txtRepeat", UseSystemPasswordChar = true });
            Button btnSave = new Button { Name = "btnSave", Text = "保存" };
            btnSave.Click += (s, e) => Save();
            Buttons(btnSave);
        }

        private void Save()
        {
            string user = LoginUser;
            // No name in dicLoginUser means nobody is logged in, and nothing is read.
            if (string.IsNullOrEmpty(user))
            {
                Message("A0074", "请先登录");
                return;
            }
            string hash = null;
            if (!Try(() => hash = Data.GetPasswordHash(user))) return;
            string refusal = UserRights.ChangeRefusal(txtOld.Text, hash, txtNew.Text, txtRepeat.Text);
            if (refusal != null)
            {
                // A0044 and A0073 have their own fallbacks; any other code gets the third.
                Message(refusal, refusal == "A0044" ? "原密码错误" : refusal == "A0073" ? "新密码不能为空" : "两次输入的新密码不一致");
                return;
            }
            // The dialog closes only on success, so the entries stay for another try.
            if (Try(() => Data.SetPassword(user, txtNew.Text)))
            {
                Message("A0047", "执行成功");
                Close();
            }
        }
    }
}
