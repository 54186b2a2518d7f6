using System.Collections.Generic;

namespace ComponentParts
{
    /// <summary>One node of the menu and rights tree.</summary>
    public class MenuParamModel
    {
        public string MenuNo { get; set; }

        /// <summary>The entry's text.</summary>
        public string MenuName { get; set; }

        /// <summary>The part's assembly or folder path; may be empty.</summary>
        public string MenuPath { get; set; }

        /// <summary>How the entry opens: 1 window (form), 2 class, 3 control (WPF window).</summary>
        public int Type { get; set; }

        /// <summary>The right a leaf grants (e.g. Reset, Switch, Finish, AM, Middle).</summary>
        public string RoleNo { get; set; }

        public List<MenuParamModel> menuParamModels { get; set; }
    }
}
