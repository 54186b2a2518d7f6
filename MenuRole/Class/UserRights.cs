using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ComponentParts;

namespace MenuRole.Class
{
    /// <summary>The rules of passwords and rights.</summary>
    public static class UserRights
    {
        /// <summary>How a password is kept: SHA-256 of its UTF-8 text, as hex.</summary>
        public static string Hash(string password)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty)).Select(b => b.ToString("x2")));
            }
        }

        /// <summary>Why a login is refused (the message's word code), or null when the password is the user's.</summary>
        public static string LoginRefusal(string userName, string password, string storedHash)
        {
            if (string.IsNullOrWhiteSpace(userName)) return "A0041";
            if (string.IsNullOrEmpty(password)) return "A0042";
            if (storedHash == null || !string.Equals(Hash(password), storedHash, StringComparison.OrdinalIgnoreCase)) return "A0043";
            return null;
        }

        /// <summary>Why a password change is refused, or null: the old password must be right, the new one given and repeated.</summary>
        public static string ChangeRefusal(string oldPassword, string storedHash, string newPassword, string repeat)
        {
            if (string.IsNullOrEmpty(oldPassword) || !string.Equals(Hash(oldPassword), storedHash, StringComparison.OrdinalIgnoreCase)) return "A0044";
            if (string.IsNullOrEmpty(newPassword)) return "A0073";
            if (newPassword != repeat) return "A0046";
            return null;
        }

        /// <summary>
        /// The part of the menu tree the grants allow: an entry stays when it is granted or holds a
        /// granted entry; a role stays when its (MenuNo, RoleNo) is granted.
        /// </summary>
        public static List<MenuParamModel> Allowed(List<MenuParamModel> menus, ICollection<KeyValuePair<string, string>> grants)
        {
            List<MenuParamModel> allowed = new List<MenuParamModel>();
            foreach (MenuParamModel m in menus ?? new List<MenuParamModel>())
            {
                if (!string.IsNullOrEmpty(m.RoleNo))
                {
                    if (grants.Contains(new KeyValuePair<string, string>(m.MenuNo, m.RoleNo))) allowed.Add(m);
                    continue;
                }
                List<MenuParamModel> children = Allowed(m.menuParamModels, grants);
                if (children.Count > 0 || grants.Any(g => g.Key == m.MenuNo && string.IsNullOrEmpty(g.Value)))
                    allowed.Add(new MenuParamModel { MenuNo = m.MenuNo, MenuName = m.MenuName, Type = m.Type, MenuPath = m.MenuPath, menuParamModels = children.Count > 0 ? children : null });
            }
            return allowed;
        }

        /// <summary>What anybody may use without logging in: logging in (MI0106) and leaving the program (MI0108).</summary>
        public static List<MenuParamModel> Guest(List<MenuParamModel> menus)
        {
            return Allowed(menus, new[] { new KeyValuePair<string, string>("MI0106", string.Empty), new KeyValuePair<string, string>("MI0108", string.Empty) });
        }

        /// <summary>Every entry and role of the tree, as grants (the rights of the administrators' group).</summary>
        public static List<KeyValuePair<string, string>> All(List<MenuParamModel> menus)
        {
            List<KeyValuePair<string, string>> all = new List<KeyValuePair<string, string>>();
            foreach (MenuParamModel m in menus ?? new List<MenuParamModel>())
            {
                all.Add(new KeyValuePair<string, string>(m.MenuNo, m.RoleNo ?? string.Empty));
                all.AddRange(All(m.menuParamModels));
            }
            return all;
        }
    }
}
