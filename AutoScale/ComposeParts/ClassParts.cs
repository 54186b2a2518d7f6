using System;
using System.Collections;
using System.Collections.Generic;
using ComponentParts;
using MenuRole.Class;
using MenuRole.Menu;

namespace AutoScale.ComposeParts
{
    /// <summary>Logging out (MI0107 and the automatic logout): the user is forgotten and only the guest entries stay.</summary>
    public class LogOutParts : IActionCompose
    {
        private readonly Dictionary<string, string> dicConfig;
        private readonly Dictionary<string, string> dicLoginUser;
        private readonly Action<object[]> callback;

        public LogOutParts(Dictionary<string, string> dicConfig, Dictionary<string, string> dicLoginUser, Action<object[]> callback)
        {
            this.dicConfig = dicConfig;
            this.dicLoginUser = dicLoginUser;
            this.callback = callback;
        }

        public object Action(params object[] args)
        {
            dicLoginUser?.Clear();
            List<MenuParamModel> guest = UserRights.Guest(new MenuData(dicConfig).Action() as List<MenuParamModel>);
            callback?.Invoke(new object[] { "LogOut", guest });
            return guest;
        }

        public Dictionary<string, Hashtable> GetMultilingual()
        {
            return new Dictionary<string, Hashtable>();
        }
    }

    /// <summary>Leaving the program (MI0108): the main window is asked to exit.</summary>
    public class SignOutParts : IActionCompose
    {
        private readonly Action<object[]> callback;

        public SignOutParts(Action<object[]> callback)
        {
            this.callback = callback;
        }

        public object Action(params object[] args)
        {
            callback?.Invoke(new object[] { "Exit" });
            return null;
        }

        public Dictionary<string, Hashtable> GetMultilingual()
        {
            return new Dictionary<string, Hashtable>();
        }
    }

    /// <summary>Choosing the language (MI050201–MI050205: zh-CN, zh-TW, en-US, id-ID, vi-VN) for the whole program and the screens opened next.</summary>
    public class MultilingualSettingsParts : IActionCompose
    {
        private static readonly string[] Languages = { "zh-CN", "zh-TW", "en-US", "id-ID", "vi-VN" };

        private readonly Dictionary<string, string> dicConfig;
        private readonly Action<object[]> callback;

        public MultilingualSettingsParts(Dictionary<string, string> dicConfig, Action<object[]> callback)
        {
            this.dicConfig = dicConfig;
            this.callback = callback;
        }

        /// <summary>args[0] is the menu number; a number that names no language changes nothing.</summary>
        public object Action(params object[] args)
        {
            string menuNo = args != null && args.Length > 0 ? Convert.ToString(args[0]) : string.Empty;
            int index;
            if (menuNo.Length != 8 || !menuNo.StartsWith("MI0502") || !int.TryParse(menuNo.Substring(6), out index) || index < 1 || index > Languages.Length)
                return null;
            string language = Languages[index - 1];
            if (dicConfig != null) dicConfig["Language"] = language;
            Common.Mtd.Language = language;
            // The screens opened next take their control texts in the new language.
            CommonClass.GlobalParams.dicFormLanguages = MenuRole.MultiLanguage.MultilingualSetting.FormTexts(language);
            callback?.Invoke(new object[] { "MultilingualSettings" });
            return language;
        }

        public Dictionary<string, Hashtable> GetMultilingual()
        {
            return new Dictionary<string, Hashtable>();
        }
    }
}
