/*
 * Management dialogs on MenuRoleForm for users, groups, memberships, group rights, fingerprints,
 * the initial Admin rights and the menu. Most fill a grid or list from D_UserRole on Load, copy
 * the selection into edit controls, and run each button's data call inside Try, refreshing or
 * confirming only when it returned true. Rights move as (MenuNo, RoleNo) pairs with an empty
 * RoleNo for a menu entry, so tree tags and database rows compare equal. The user and group
 * dialogs resend the logged-in user's rights on closing, and the menu dialog edits an in-memory
 * tree that is written only on Save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using ComponentParts;
using MenuRole.Class;
using MenuRole.Menu;

namespace MenuRole.Forms
{
    /// <summary>The users (MI051301): add, disable, delete, set a password. The logged-in user's rights are sent again on closing.</summary>
    public class frm_User : MenuRoleForm
    {
        private readonly DataGridView dgv;
        private readonly TextBox txtUser, txtPassword;
        private readonly CheckBox chkValid;

        public frm_User(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, string> dicLoginUser, Action<object[]> callback)
            : base(dicConfig, dicLanguages, dicLoginUser, "frm_User", "用户")
        {
            // Set before the rows below, because Row reads the width when it places each control.
            ClientSize = new System.Drawing.Size(420, 400);
            // With no label the grid spans the full width, and height 200 moves the next row to
            // top 220.
            dgv = Row(null, new DataGridView { Name = "dgv", ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect }, 200);
            txtUser = Row("用户", new TextBox { Name = "txtUser" });
            txtPassword = Row("密码", new TextBox { Name = "txtPassword", UseSystemPasswordChar = true });
            chkValid = Row("有效", new CheckBox { Name = "chkValid", Checked = true });
            Button btnSave = new Button { Name = "btnSave", Text = "保存" }, btnDelete = new Button { Name = "btnDelete", Text = "删除" };
            btnSave.Click += (s, e) =>
            {
                if (string.IsNullOrWhiteSpace(txtUser.Text)) { Message("A0075", "请输入用户"); return; }
                // SaveUser writes a password only for a new user, so a non-empty password is then
                // set through SetPassword, which also covers an existing user; an empty box skips
                // that step. The grid reloads only if every step succeeded.
                if (Try(() => Data.SaveUser(txtUser.Text.Trim(), chkValid.Checked, txtPassword.Text))
                    && (txtPassword.Text.Length == 0 || Try(() => Data.SetPassword(txtUser.Text.Trim(), txtPassword.Text))))
                    Reload();
            };
            // Deletes whatever name is in the box, together with its group mappings.
            btnDelete.Click += (s, e) => { if (Try(() => Data.DeleteUser(txtUser.Text.Trim()))) Reload(); };
            Buttons(btnSave, btnDelete);
            // Only the name is copied; the valid box and the password keep what was typed.
            dgv.SelectionChanged += (s, e) => { if (dgv.CurrentRow != null) txtUser.Text = Convert.ToString(dgv.CurrentRow.Cells["UserName"].Value); };
            Load += (s, e) => Reload();
            FormClosed += (s, e) =>
            {
                List<MenuParamModel> rights = null;
                // Sends ("Login", rights) again so the caller sees the rights after these edits.
                // It is skipped when nobody is logged in, when no callback was given, or when the
                // query fails.
                if (LoginUser != null && callback != null && Try(() => rights = Rights(LoginUser))) callback(new object[] { "Login", rights });
            };
        }

        private void Reload()
        {
            // Shows only the UserName column of the table GetUsers returns.
            Try(() => dgv.DataSource = Data.GetUsers().DefaultView.ToTable(false, "UserName"));
        }
    }

    /// <summary>The user groups (MI051302). The logged-in user's rights are sent again on closing.</summary>
    public class frm_UserGroup : MenuRoleForm
    {
        private readonly DataGridView dgv;
        private readonly TextBox txtGroupNo, txtGroupName;

        public frm_UserGroup(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, string> dicLoginUser, Action<object[]> callback)
            : base(dicConfig, dicLanguages, dicLoginUser, "frm_UserGroup", "用户组")
        {
            ClientSize = new System.Drawing.Size(420, 360);
            dgv = Row(null, new DataGridView { Name = "dgv", ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect }, 200);
            txtGroupNo = Row("组号", new TextBox { Name = "txtGroupNo" });
            txtGroupName = Row("组名", new TextBox { Name = "txtGroupName" });
            Button btnSave = new Button { Name = "btnSave", Text = "保存" }, btnDelete = new Button { Name = "btnDelete", Text = "删除" };
            btnSave.Click += (s, e) =>
            {
                if (string.IsNullOrWhiteSpace(txtGroupNo.Text)) { Message("A0048", "请输入组号"); return; }
                // An empty name is saved as an empty string, since Trim never returns null.
                if (Try(() => Data.SaveGroup(txtGroupNo.Text.Trim(), txtGroupName.Text.Trim()))) Reload();
            };
            // Deleting a group also removes its rights and memberships.
            btnDelete.Click += (s, e) => { if (Try(() => Data.DeleteGroup(txtGroupNo.Text.Trim()))) Reload(); };
            Buttons(btnSave, btnDelete);
            dgv.SelectionChanged += (s, e) =>
            {
                if (dgv.CurrentRow == null) return;
                txtGroupNo.Text = Convert.ToString(dgv.CurrentRow.Cells["GroupNo"].Value);
                txtGroupName.Text = Convert.ToString(dgv.CurrentRow.Cells["GroupName"].Value);
            };
            Load += (s, e) => Reload();
            FormClosed += (s, e) =>
            {
                List<MenuParamModel> rights = null;
                // Same resend of the logged-in user's rights as in frm_User.
                if (LoginUser != null && callback != null && Try(() => rights = Rights(LoginUser))) callback(new object[] { "Login", rights });
            };
        }

        private void Reload()
        {
            Try(() => dgv.DataSource = Data.GetGroups());
        }
    }

    /// <summary>Which groups a user is in (MI051303).</summary>
    public class frm_UserGroupMapping : MenuRoleForm
    {
        public frm_UserGroupMapping(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, string> dicLoginUser)
            : base(dicConfig, dicLanguages, dicLoginUser, "frm_UserGroupMapping", "用户与用户组")
        {
            ClientSize = new System.Drawing.Size(420, 330);
            ComboBox cbUser = Row("用户", new ComboBox { Name = "cbUser", DropDownStyle = ComboBoxStyle.DropDownList });
            // Items are GroupNo strings, which the casts below rely on.
            CheckedListBox groups = Row("用户组", new CheckedListBox { Name = "clbGroups", CheckOnClick = true }, 220);
            Button btnSave = new Button { Name = "btnSave", Text = "保存" };
            btnSave.Click += (s, e) =>
            {
                // Replaces the user's memberships with exactly the checked groups; nothing happens
                // when no user is selected.
                if (cbUser.SelectedItem != null && Try(() => Data.SetUserGroups((string)cbUser.SelectedItem, groups.CheckedItems.Cast<string>().ToList())))
                    Message("A0047", "执行成功");
            };
            Buttons(btnSave);
            cbUser.SelectedIndexChanged += (s, e) => Try(() =>
            {
                List<string> member = Data.GetUserGroups((string)cbUser.SelectedItem);
                // Checks each listed group the user belongs to and unchecks the rest; memberships
                // in groups missing from the list are not shown.
                for (int i = 0; i < groups.Items.Count; i++) groups.SetItemChecked(i, member.Contains((string)groups.Items[i]));
            });
            Load += (s, e) => Try(() =>
            {
                // Both lists load in one Try, so if the user query fails the group query is not
                // run.
                cbUser.Items.AddRange(Data.GetUsers().AsEnumerable().Select(r => (object)r.Field<string>("UserName")).ToArray());
                groups.Items.AddRange(Data.GetGroups().AsEnumerable().Select(r => (object)r.Field<string>("GroupNo")).ToArray());
            });
        }
    }

    /// <summary>Which menu entries and role numbers a group may use (MI051304), on the menu tree.</summary>
    public class frm_GroupAuthUser : MenuRoleForm
    {
        public frm_GroupAuthUser(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, string> dicLoginUser)
            : base(dicConfig, dicLanguages, dicLoginUser, "frm_GroupAuthUser", "用户组权限")
        {
            ClientSize = new System.Drawing.Size(420, 480);
            ComboBox cbGroup = Row("用户组", new ComboBox { Name = "cbGroup", DropDownStyle = ComboBoxStyle.DropDownList });
            TreeView tree = Row(null, new TreeView { Name = "tvMenu", CheckBoxes = true }, 380);
            Button btnSave = new Button { Name = "btnSave", Text = "保存" };
            btnSave.Click += (s, e) =>
            {
                // Checked walks the whole tree, so the group's rights become exactly the checked
                // nodes at any depth.
                if (cbGroup.SelectedItem != null && Try(() => Data.SetGroupRights((string)cbGroup.SelectedItem, Checked(tree.Nodes))))
                    Message("A0047", "执行成功");
            };
            Buttons(btnSave);
            // Sets each node from the group's rights alone; there is no cascading between parents
            // and children.
            cbGroup.SelectedIndexChanged += (s, e) => Try(() => Check(tree.Nodes, Data.GetGroupRights((string)cbGroup.SelectedItem)));
            Load += (s, e) =>
            {
                // The tree is built before the group list fills, so there are nodes to check by
                // the time a group can be picked.
                Fill(tree.Nodes, MenuData.Load());
                Try(() => cbGroup.Items.AddRange(Data.GetGroups().AsEnumerable().Select(r => (object)r.Field<string>("GroupNo")).ToArray()));
            };
        }

        private static void Fill(TreeNodeCollection nodes, List<MenuParamModel> menus)
        {
            foreach (MenuParamModel m in menus ?? new List<MenuParamModel>())
            {
                // Menu entries show their number and name; role entries, those with a RoleNo, show
                // only the RoleNo.
                TreeNode node = nodes.Add(string.IsNullOrEmpty(m.RoleNo) ? m.MenuNo + " " + m.MenuName : m.RoleNo);
                // The tag uses the same empty-RoleNo rule as D_UserRole, so KeyValuePair equality
                // in Check finds the matches.
                node.Tag = new KeyValuePair<string, string>(m.MenuNo, m.RoleNo ?? string.Empty);
                Fill(node.Nodes, m.menuParamModels);
            }
        }

        private static void Check(TreeNodeCollection nodes, List<KeyValuePair<string, string>> rights)
        {
            foreach (TreeNode node in nodes)
            {
                node.Checked = rights.Contains((KeyValuePair<string, string>)node.Tag);
                Check(node.Nodes, rights);
            }
        }

        private static List<KeyValuePair<string, string>> Checked(TreeNodeCollection nodes)
        {
            List<KeyValuePair<string, string>> rights = new List<KeyValuePair<string, string>>();
            foreach (TreeNode node in nodes)
            {
                // Parents are listed before their children, and an unchecked parent does not hide
                // its checked children.
                if (node.Checked) rights.Add((KeyValuePair<string, string>)node.Tag);
                rights.AddRange(Checked(node.Nodes));
            }
            return rights;
        }
    }

    /// <summary>Enrols or clears a user's fingerprint (MI051305) on the fingerprint reader.</summary>
    public class frm_UserFingerManage : MenuRoleForm
    {
        public frm_UserFingerManage(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, string> dicLoginUser)
            : base(dicConfig, dicLanguages, dicLoginUser, "frm_UserFingerManage", "指纹管理")
        {
            ComboBox cbUser = Row("用户", new ComboBox { Name = "cbUser", DropDownStyle = ComboBoxStyle.DropDownList });
            Button btnEnroll = new Button { Name = "btnEnroll", Text = "录入指纹" }, btnClear = new Button { Name = "btnClear", Text = "清除指纹" };
            btnEnroll.Click += (s, e) =>
            {
                if (cbUser.SelectedItem == null) return;
                byte[] template = new FingerReader.FingerDevice().Enroll();
                // A null template means nothing was read, and the database is left unchanged.
                if (template == null) { Message("A0049", "未读取到指纹"); return; }
                if (Try(() => Data.SetFinger((string)cbUser.SelectedItem, template))) Message("A0047", "执行成功");
            };
            btnClear.Click += (s, e) =>
            {
                // Null writes NULL into FingerTemplate, which clears the stored fingerprint.
                if (cbUser.SelectedItem != null && Try(() => Data.SetFinger((string)cbUser.SelectedItem, null))) Message("A0047", "执行成功");
            };
            Buttons(btnEnroll, btnClear);
            Load += (s, e) => Try(() => cbUser.Items.AddRange(Data.GetUsers().AsEnumerable().Select(r => (object)r.Field<string>("UserName")).ToArray()));
        }
    }

    /// <summary>Puts the rights back to the initial ones (MI051306): the Admin group may use every menu entry and role.</summary>
    public class frm_RoleInit : MenuRoleForm
    {
        /// <summary>
        /// Takes dicLoginUser before dicLanguages, unlike the other dialogs, and hands them to the
        /// base in its own order.
        /// </summary>
        public frm_RoleInit(Dictionary<string, string> dicConfig, Dictionary<string, string> dicLoginUser, Dictionary<string, Hashtable> dicLanguages)
            : base(dicConfig, dicLanguages, dicLoginUser, "frm_RoleInit", "权限初始化")
        {
            Row(null, new Label { Text = "管理员组(Admin)恢复为全部菜单权限", AutoSize = false }, 40);
            Button btnInit = new Button { Name = "btnInit", Text = "初始化" };
            btnInit.Click += (s, e) =>
            {
                if (Try(() =>
                {
                    // Creates the Admin group, or resets its name to Admin, then replaces its
                    // rights with every pair UserRights.All gives for the current menu. These are
                    // two separate batches: if the second fails, the group keeps its old rights
                    // and no success message is shown. Group memberships are not changed.
                    Data.SaveGroup(D_UserRole.AdminGroup, D_UserRole.AdminGroup);
                    Data.SetGroupRights(D_UserRole.AdminGroup, UserRights.All(MenuData.Load()));
                }))
                    Message("A0047", "执行成功");
            };
            Buttons(btnInit);
        }
    }

    /// <summary>Maintains the menu (MI051307) that MenuData reads from Menu.xml.</summary>
    public class frm_Menu : MenuRoleForm
    {
        /// <summary>
        /// Loaded when the dialog is built; the tree nodes hold these same objects as tags, so
        /// edits change this list directly.
        /// </summary>
        private readonly List<MenuParamModel> menus = MenuData.Load();

        /// <summary>
        /// Passes no dictionaries, so the base has empty ones and no Language texts are applied.
        /// </summary>
        public frm_Menu() : base(null, null, null, "frm_Menu", "菜单")
        {
            ClientSize = new System.Drawing.Size(420, 520);
            TreeView tree = Row(null, new TreeView { Name = "tvMenu", HideSelection = false }, 330);
            TextBox txtMenuNo = Row("菜单号", new TextBox { Name = "txtMenuNo" });
            TextBox txtMenuName = Row("名称", new TextBox { Name = "txtMenuName" });
            // Type stays within 0 to 3, between the control's default Minimum and this Maximum.
            NumericUpDown nudType = Row("类型", new NumericUpDown { Name = "nudType", Maximum = 3 });
            Button btnAdd = new Button { Name = "btnAdd", Text = "添加子项" }, btnUpdate = new Button { Name = "btnUpdate", Text = "修改" },
                btnDelete = new Button { Name = "btnDelete", Text = "删除" }, btnSave = new Button { Name = "btnSave", Text = "保存" };
            Func<MenuParamModel> selected = () => tree.SelectedNode == null ? null : (MenuParamModel)tree.SelectedNode.Tag;
            btnAdd.Click += (s, e) =>
            {
                if (string.IsNullOrWhiteSpace(txtMenuNo.Text)) return;
                // New items get an empty MenuPath and no RoleNo, so they are always menu entries.
                MenuParamModel item = new MenuParamModel { MenuNo = txtMenuNo.Text.Trim(), MenuName = txtMenuName.Text.Trim(), Type = (int)nudType.Value, MenuPath = "" };
                MenuParamModel parent = selected();
                // With no node selected the item goes at the top level; otherwise it goes under
                // the selected item, whose child list is created if needed.
                if (parent == null) menus.Add(item);
                else (parent.menuParamModels ?? (parent.menuParamModels = new List<MenuParamModel>())).Add(item);
                // The tree is rebuilt from the list after every change.
                Show(tree);
            };
            btnUpdate.Click += (s, e) =>
            {
                MenuParamModel item = selected();
                // Role entries cannot be edited here.
                if (item == null || !string.IsNullOrEmpty(item.RoleNo)) return;
                item.MenuNo = txtMenuNo.Text.Trim();
                item.MenuName = txtMenuName.Text.Trim();
                item.Type = (int)nudType.Value;
                Show(tree);
            };
            btnDelete.Click += (s, e) =>
            {
                MenuParamModel item = selected();
                // The item is removed wherever it sits in the tree, and its children go with it.
                if (item != null) Remove(menus, item);
                Show(tree);
            };
            // Only Save writes the list back through MenuData.Save; closing without it drops the
            // edits.
            btnSave.Click += (s, e) => { if (Try(() => MenuData.Save(menus))) Message("A0047", "执行成功"); };
            Buttons(btnAdd, btnUpdate, btnDelete, btnSave);
            tree.AfterSelect += (s, e) =>
            {
                MenuParamModel item = selected();
                txtMenuNo.Text = item.MenuNo;
                txtMenuName.Text = item.MenuName;
                nudType.Value = item.Type;
            };
            Load += (s, e) => Show(tree);
        }

        private void Show(TreeView tree)
        {
            tree.Nodes.Clear();
            Fill(tree.Nodes, menus);
            tree.ExpandAll();
        }

        private static void Fill(TreeNodeCollection nodes, List<MenuParamModel> items)
        {
            // Uses the same labels as the rights tree, but the tag is the model itself rather than
            // a pair.
            foreach (MenuParamModel m in items ?? new List<MenuParamModel>())
                Fill(nodes.Add(string.IsNullOrEmpty(m.RoleNo) ? m.MenuNo + " " + m.MenuName : m.RoleNo), m);
        }

        private static void Fill(TreeNode node, MenuParamModel m)
        {
            node.Tag = m;
            Fill(node.Nodes, m.menuParamModels);
        }

        private static bool Remove(List<MenuParamModel> items, MenuParamModel item)
        {
            if (items == null) return false;
            if (items.Remove(item)) return true;
            // Searches this level first, then each child list in order, depth first; Any stops at
            // the first removal, so only one occurrence is removed.
            return items.Any(m => Remove(m.menuParamModels, item));
        }
    }
}
