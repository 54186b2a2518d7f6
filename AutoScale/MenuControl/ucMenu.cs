using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ComponentParts;

namespace AutoScale.MenuControl
{
    /// <summary>What a menu click names: the entry and how it opens.</summary>
    public class MenuItemTag
    {
        public string MenuNo { get; set; }
        public int Type { get; set; }
    }

    /// <summary>The main window's menu: the entries the logged-in user may use, in the current language.</summary>
    public class ucMenu : UserControl
    {
        private readonly Menu menu = new Menu();

        public ucMenu()
        {
            Content = menu;
        }

        public List<MenuParamModel> xmlMenuList { get; set; }
        public Dictionary<string, string> dicConfig { get; set; }
        public Dictionary<string, Hashtable> dicLanguages { get; set; }
        public Dictionary<string, string> dicLoginUser { get; set; }
        public Action<MenuItemTag> MenuClick { get; set; }

        /// <summary>A copy of the rights (the allowed part of the menu tree).</summary>
        public List<MenuParamModel> GetAuthList(List<MenuParamModel> auth)
        {
            return (auth ?? new List<MenuParamModel>()).Select(Copy).ToList();
        }

        private static MenuParamModel Copy(MenuParamModel m)
        {
            return new MenuParamModel { MenuNo = m.MenuNo, MenuName = m.MenuName, Type = m.Type, MenuPath = m.MenuPath, RoleNo = m.RoleNo, menuParamModels = m.menuParamModels == null ? null : m.menuParamModels.Select(Copy).ToList() };
        }

        /// <summary>
        /// Shows the entries of the rights (role leaves are not menu entries; MI10 holds only
        /// rights), on the menu's own thread whatever thread asks (the automatic logout's is a worker).
        /// </summary>
        public void UpdateMenu(List<MenuParamModel> auth)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(() => UpdateMenu(auth)));
                return;
            }
            menu.Items.Clear();
            foreach (MenuParamModel m in auth ?? new List<MenuParamModel>())
                if (m.MenuNo != "MI10") menu.Items.Add(Item(m));
        }

        private string Text(MenuParamModel m)
        {
            string language;
            Hashtable words;
            if (dicConfig != null && dicConfig.TryGetValue("Language", out language) && dicLanguages != null && dicLanguages.TryGetValue(language, out words) && words != null && words[m.MenuNo] != null)
                return words[m.MenuNo].ToString();
            return m.MenuName ?? m.MenuNo;
        }

        private MenuItem Item(MenuParamModel m)
        {
            MenuItem item = new MenuItem { Header = Text(m), Tag = new MenuItemTag { MenuNo = m.MenuNo, Type = m.Type } };
            foreach (MenuParamModel child in (m.menuParamModels ?? new List<MenuParamModel>()).Where(c => string.IsNullOrEmpty(c.RoleNo)))
                item.Items.Add(Item(child));
            if (item.Items.Count == 0)
                item.Click += (s, e) => MenuClick?.Invoke((MenuItemTag)item.Tag);
            return item;
        }
    }
}
