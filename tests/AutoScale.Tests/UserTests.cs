/*
 * Exercises the user-facing parts: logout, exit, language switching, the login screen and the
 * password and rights helpers in UserRights. Each part reports back through an object-array
 * callback, which is collected into a list so the order and payload of every call can be checked.
 * The language tests change shared language state, so each test that switches language restores
 * zh-CN afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AutoScale.ComposeParts;
using ComponentParts;
using MenuRole.Class;
using MenuRole.Forms;
using MenuRole.Menu;
using Xunit;

namespace AutoScale.Tests
{
    /// <summary>Login, logout, exit, language and the rules of passwords and rights.</summary>
    public class UserTests
    {
        /// <summary>
        /// Returns an empty list plus a callback that appends each argument array to it. Calls are
        /// therefore kept in order, and calls[n] is the (n+1)th callback.
        /// </summary>
        private static List<object[]> Calls(out System.Action<object[]> callback)
        {
            var calls = new List<object[]>();
            callback = args => calls.Add(args);
            return calls;
        }

        [Fact]
        public void ClassPartsCallBackLogOutExitAndTheLanguage()
        {
            System.Action<object[]> callback;
            var calls = Calls(out callback);
            var config = new Dictionary<string, string> { { "Language", "zh-CN" } };
            var user = new Dictionary<string, string> { { "UserName", "op1" } };

            new LogOutParts(config, user, callback).Action("logOut");
            // Logout empties the caller's user dictionary in place rather than replacing it.
            Assert.Empty(user);
            Assert.Equal("LogOut", calls[0][0]);
            var guest = (List<MenuParamModel>)calls[0][1];
            // The LogOut callback carries the guest menu, whose only subentries are MI0106 and
            // MI0108.
            Assert.Equal(new[] { "MI0106", "MI0108" }, guest.SelectMany(m => m.menuParamModels).Select(m => m.MenuNo));

            new SignOutParts(callback).Action("Exit");
            // Exit calls back with just its name and no payload.
            Assert.Equal(new object[] { "Exit" }, calls[1]);

            new MultilingualSettingsParts(config, callback).Action("MI050203");
            // MI050203 selects en-US, writes it into the shared config and announces the switch.
            Assert.Equal("en-US", config["Language"]);
            Assert.Equal(new object[] { "MultilingualSettings" }, calls[2]);
            new MultilingualSettingsParts(config, callback).Action("MI050208");
            // MI050208 selects no language: it adds no callback and leaves en-US in place.
            Assert.Equal(3, calls.Count);
            Assert.Equal("en-US", config["Language"]);
            // The switch also changes the static Common.Mtd.Language, which is put back so later
            // tests start in zh-CN.
            Common.Mtd.Language = "zh-CN";
        }

        [Fact]
        public void EveryOfferedLanguageHasEveryWordAndASwitchGivesTheMenuAndTheScreensOpenedNextItsTexts()
        {
            string[] languages = { "zh-CN", "zh-TW", "en-US", "id-ID", "vi-VN" };
            // The word tables are keyed by language, then by text code.
            var words = ((IActionCompose)new MenuRole.MultiLanguage.MultilingualSetting()).GetMultilingual();
            foreach (string language in languages)
                Assert.All(words["zh-CN"].Keys.Cast<string>(), code => Assert.False(string.IsNullOrEmpty(words[language][code] as string), language + " lacks " + code));

            var config = new Dictionary<string, string> { { "Language", "zh-CN" } };
            var menuTexts = new List<string>();
            var screenTexts = new List<string>();
            var formTexts = new List<string>();
            try
            {
                for (int i = 1; i <= languages.Length; i++)
                {
                    // The menu codes MI050201 to MI050205 map in order onto the languages array.
                    // For example, i = 3 gives MI050203 and en-US.
                    new MultilingualSettingsParts(config, args => { }).Action("MI05020" + i);
                    Assert.Equal(languages[i - 1], config["Language"]);
                    menuTexts.Add(words[config["Language"]]["MI0101"].ToString());
                    // What MainWindow hands the screens it opens next.
                    formTexts.Add((string)global::AutoScale.CommonClass.GlobalParams.dicFormLanguages["frm_LoginComboBox"]["btnLogin"]);
                    Screens.OnUiThread(() =>
                    {
                        using (var form = new frm_LoginComboBox(config, words, new Dictionary<string, string>(), args => { }))
                        {
                            // Show runs inside MessageBoxes, so any box raised while loading is
                            // captured instead of blocking the UI thread.
                            Screens.MessageBoxes(form.Show);
                            // The form caption and the login button are recorded together as
                            // "caption/button".
                            screenTexts.Add(form.Text + "/" + Screens.Find<Button>(form, "btnLogin").Text);
                        }
                    });
                }
            }
            finally
            {
                // The language is restored even if an assertion fails partway through the loop.
                Common.Mtd.Language = "zh-CN";
            }
            // Each language gives MI0101 its own distinct text.
            Assert.Equal(languages.Length, menuTexts.Distinct().Count());
            Assert.Equal(new[] { "登录", "登入", "Log in", "Masuk", "Đăng nhập" }, formTexts);
            // In en-US the caption ("Login") and the button ("Log in") differ. In every other
            // language the two match.
            Assert.Equal(new[] { "登录/登录", "登入/登入", "Login/Log in", "Masuk/Masuk", "Đăng nhập/Đăng nhập" }, screenTexts);
        }

        [Fact]
        public void LoginRefusesAnEmptyPasswordWithAMessageAndNoCallback()
        {
            System.Action<object[]> callback;
            var calls = Calls(out callback);
            var user = new Dictionary<string, string>();
            Screens.OnUiThread(() =>
            {
                // The form is given empty config and word tables, so its messages fall back to the
                // zh-CN text asserted below.
                using (var form = new frm_LoginComboBox(new Dictionary<string, string>(), new Dictionary<string, Hashtable>(), user, callback))
                {
                    Screens.MessageBoxes(form.Show);
                    var users = Screens.Find<ComboBox>(form, "cbUser");
                    users.Items.Add("op1");
                    users.SelectedIndex = 0;
                    // A user is selected but no password is typed.
                    var shown = Screens.MessageBoxes(() => Screens.Find<Button>(form, "btnLogin").PerformClick());
                    Assert.Equal(new[] { "请输入密码" }, shown);
                    // The form stays open after the refusal.
                    Assert.True(form.Visible);
                }
            });
            Assert.Empty(calls);
            // A refused login never fills the user dictionary.
            Assert.Empty(user);
        }

        [Fact]
        public void PasswordRulesRefuseWrongPasswordsAndBadChanges()
        {
            // Hash produces the stored form that both refusal checks compare against.
            string stored = UserRights.Hash("secret");
            Assert.Null(UserRights.LoginRefusal("op1", "secret", stored));
            // The comparison is case-sensitive, so "Secret" is refused as wrong (A0043).
            Assert.Equal("A0043", UserRights.LoginRefusal("op1", "Secret", stored));
            // A missing stored hash gets the same A0043 code as a wrong password.
            Assert.Equal("A0043", UserRights.LoginRefusal("op1", "secret", null));
            // An empty password gets its own code, A0042, ahead of any comparison.
            Assert.Equal("A0042", UserRights.LoginRefusal("op1", "", stored));

            // The old password is checked first: A0044 even though both new entries match.
            Assert.Equal("A0044", UserRights.ChangeRefusal("wrong", stored, "new1", "new1"));
            Assert.Equal("A0073", UserRights.ChangeRefusal("secret", stored, "", ""));
            // Mismatched new entries give A0046. Matching ones give null, meaning the change is
            // allowed.
            Assert.Equal("A0046", UserRights.ChangeRefusal("secret", stored, "new1", "new2"));
            Assert.Null(UserRights.ChangeRefusal("secret", stored, "new1", "new1"));
        }

        [Fact]
        public void RightsKeepTheGrantedEntriesAndRolesOfTheMenu()
        {
            var menus = MenuData.Load();
            var grants = new[] { new KeyValuePair<string, string>("MI0101", ""), new KeyValuePair<string, string>("MI1001", "Reset"), new KeyValuePair<string, string>("MI1002", "Middle") };
            // Each grant pairs a menu number with a role; an empty role still grants the entry.
            var allowed = UserRights.Allowed(menus, grants);

            // Only the top-level menus that hold a granted entry survive, in menu order.
            Assert.Equal(new[] { "MI01", "MI10" }, allowed.Select(m => m.MenuNo));
            Assert.Equal(new[] { "MI0101" }, allowed[0].menuParamModels.Select(m => m.MenuNo));
            var production = allowed[1].menuParamModels;
            // Each granted entry keeps only the role it was granted, as a child whose RoleNo is
            // that role.
            Assert.Equal(new[] { "Reset" }, production.Single(m => m.MenuNo == "MI1001").menuParamModels.Select(m => m.RoleNo));
            Assert.Equal(new[] { "Middle" }, production.Single(m => m.MenuNo == "MI1002").menuParamModels.Select(m => m.RoleNo));
            // Round trip: granting everything and listing the grants again loses no entry.
            Assert.Equal(UserRights.All(menus).Count, UserRights.All(UserRights.Allowed(menus, UserRights.All(menus))).Count);
        }
    }
}
