/*
 * Checks what start-up loads from the shipped configuration: the app settings through
 * ConfigSetting, the per-language and per-form texts through MultilingualSetting, and the menu
 * tree that MenuData builds from those settings. A second test starts the program's Modbus TCP
 * server and sends it the custom work-order-refresh function code over a raw socket. It expects
 * the frame echoed back and a single refresh event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using ComponentParts;
using MenuRole.Config;
using MenuRole.Menu;
using MenuRole.MultiLanguage;
using ModbusTCP.DTC;
using Xunit;

namespace AutoScale.Tests
{
    /// <summary>What the program reads at start-up, and the Modbus server the production screen starts.</summary>
    public class StartUpTests
    {
        [Fact]
        public void StartUpReadsTheShippedSettingsTextsAndMenu()
        {
            var settings = ((IAppSettingCompose)new ConfigSetting()).GetAppSettings();
            // Both key sets are sorted before comparing, because the two collections need not list
            // their keys in the same order.
            Assert.Equal(ConfigurationManager.AppSettings.AllKeys.OrderBy(k => k), settings.Keys.OrderBy(k => k));
            Assert.Equal(ConfigurationManager.AppSettings["connstring"], settings["connstring"]);

            var multilingual = (IActionCompose)new MultilingualSetting();
            var words = multilingual.GetMultilingual();
            Assert.Equal("加密狗登录验证失败", words["zh-CN"]["A0030"]);
            Assert.Equal("Dongle login failed", words["en-US"]["A0030"]);
            var forms = (Dictionary<string, Hashtable>)multilingual.Action(new object[] { AppsType.ALL });
            Assert.Equal("登录", forms["frm_LoginComboBox"]["btnLogin"]);

            // Each menu number comes back with the Type its MainWindow branch expects: 1 a form, 2 a class part, 3 a WPF window.
            var menus = (List<MenuParamModel>)((IActionCompose)new MenuData(settings)).Action(string.Empty);
            Func<List<MenuParamModel>, IEnumerable<MenuParamModel>> all = null;
            // Flattens the menu tree recursively, treating a null child list as empty. The local
            // is declared as null first so the lambda can call itself.
            all = list => (list ?? new List<MenuParamModel>()).SelectMany(m => new[] { m }.Concat(all(m.menuParamModels)));
            // Only entries without a RoleNo are counted as menus here; ToDictionary throws if a
            // menu number repeats among them.
            var byNo = all(menus).Where(m => string.IsNullOrEmpty(m.RoleNo)).ToDictionary(m => m.MenuNo, m => m.Type);
            Assert.Equal(1, byNo["MI0517"]);
            Assert.Equal(2, byNo["MI0107"]);
            Assert.Equal(2, byNo["MI050203"]);
            Assert.Equal(3, byNo["MI0521"]);
            // Every menu number needs a text in both languages; the number itself is the failure
            // message.
            Assert.All(byNo.Keys, no => Assert.True(words["zh-CN"][no] != null && words["en-US"][no] != null, no));
            // The RoleNo entries under MI1001, sorted, must be exactly these four.
            Assert.Equal(new[] { "AM", "Finish", "Reset", "Switch" }, all(menus).Where(m => m.MenuNo == "MI1001" && m.RoleNo != null).Select(m => m.RoleNo).OrderBy(r => r));
        }

        [Fact]
        public void TheProgramsModbusServerAsksForTheWorkOrderRefreshOnItsCustomCode()
        {
            var refreshes = new List<string>();
            global::AutoScale.CommonClass.ModbusServer.CustomFunCodeRefreshWOEvent += refreshes.Add;
            global::AutoScale.CommonClass.ModbusServer.StartModbusTcpServer();
            using (var client = new TcpClient())
            {
                client.Connect(ConfigurationManager.AppSettings["ModbusIP"], int.Parse(ConfigurationManager.AppSettings["ModbusPort"]));
                var stream = client.GetStream();
                // MBAP header (transaction 7, protocol 0, length 2, unit 1), then the function code.
                var frame = new byte[] { 0, 7, 0, 0, 0, 2, 1, mbtServer.RefreshWorkOrderFunction };
                stream.Write(frame, 0, frame.Length);
                // 260 bytes is the largest frame Modbus TCP allows.
                var answer = new byte[260];
                int n = stream.Read(answer, 0, answer.Length);
                // The server must answer with the request frame unchanged.
                Assert.Equal(frame, answer.Take(n));
            }
            Assert.Equal(new[] { "RefreshWorkOrderList" }, refreshes);
        }
    }
}
