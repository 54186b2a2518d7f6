/*
 * Reads and writes the menu tree as XML. Load turns each top-level Menu element into a
 * MenuParamModel through the recursive Node, and Save rebuilds the document through the recursive
 * Element, both using the one static MenuFile path. Role entries travel as items whose RoleNo is
 * set, placed after the sub-menus in their parent's list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ComponentParts;

namespace MenuRole.Menu
{
    /// <summary>
    /// The program's menu, kept in Menu.xml beside the program: Menu elements (MenuNo, MenuName,
    /// Type, MenuPath) nest as the menu does; Role elements are the rights of an entry.
    /// </summary>
    public class MenuData : IActionCompose
    {
        public static string MenuFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Menu.xml");

        private readonly Dictionary<string, string> dicConfig;

        public MenuData(Dictionary<string, string> dicConfig)
        {
            this.dicConfig = dicConfig;
        }

        /// <summary>The whole menu tree.</summary>
        public object Action(params object[] args)
        {
            return Load();
        }

        public Dictionary<string, Hashtable> GetMultilingual()
        {
            return new Dictionary<string, Hashtable>();
        }

        public static List<MenuParamModel> Load()
        {
            if (!File.Exists(MenuFile)) return new List<MenuParamModel>();
            // A missing file gives an empty tree rather than an error. Only the direct Menu
            // children of the root are read, whatever the root element is named.
            return XDocument.Load(MenuFile).Root.Elements("Menu").Select(Node).ToList();
        }

        private static MenuParamModel Node(XElement e)
        {
            string menuNo = (string)e.Attribute("MenuNo");
            // Role items take the parent's MenuNo and also use their RoleNo as MenuName. A node
            // with neither sub-menus nor roles gets null children, not an empty list.
            List<MenuParamModel> children = e.Elements("Menu").Select(Node)
                .Concat(e.Elements("Role").Select(r => new MenuParamModel { MenuNo = menuNo, RoleNo = (string)r.Attribute("RoleNo"), MenuName = (string)r.Attribute("RoleNo") }))
                .ToList();
            return new MenuParamModel
            {
                MenuNo = menuNo,
                MenuName = (string)e.Attribute("MenuName"),
                Type = (int?)e.Attribute("Type") ?? 0,
                MenuPath = (string)e.Attribute("MenuPath") ?? string.Empty,
                menuParamModels = children.Count > 0 ? children : null
            };
        }

        /// <summary>Writes the tree back to Menu.xml.</summary>
        public static void Save(List<MenuParamModel> menus)
        {
            new XDocument(new XElement("Menus", menus.Select(Element))).Save(MenuFile);
        }

        private static XElement Element(MenuParamModel m)
        {
            // A non-empty RoleNo decides the element kind. Such an item is written as a Role
            // carrying only RoleNo, so its MenuName and Type are dropped; Node later rebuilds
            // MenuName from RoleNo.
            if (!string.IsNullOrEmpty(m.RoleNo)) return new XElement("Role", new XAttribute("RoleNo", m.RoleNo));
            return new XElement("Menu", new XAttribute("MenuNo", m.MenuNo ?? ""), new XAttribute("MenuName", m.MenuName ?? ""),
                new XAttribute("Type", m.Type), new XAttribute("MenuPath", m.MenuPath ?? ""),
                (m.menuParamModels ?? new List<MenuParamModel>()).Select(Element));
        }
    }
}
