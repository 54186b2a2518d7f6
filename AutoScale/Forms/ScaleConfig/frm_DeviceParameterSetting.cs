/*
 * Builds the device parameter window as tabs chosen at load time from the configuration and the
 * OPC server list. The constructor stores the dictionaries and OPC configs. The Load handler reads
 * CommType, looks up a server for each scale, each mixer and the main PLC through Server, opens a
 * session through Session and adds the page through AddPage. Every session made is kept in
 * sessions and disposed when the form closes, so pages should get their session only through
 * Session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Forms;
using Common;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Device;
using ControllerLib.Business.Enum;

namespace AutoScale.Forms.ScaleConfig
{
    /// <summary>
    /// Device parameters (MI0503): a page per scale of the ScaleType setting (UCDeviceScale), a page
    /// per mixer the machine has (UCDeviceHLMixer) and the main PLC's numeric settings (UCNumericSetting).
    /// </summary>
    [Export(typeof(ComponentParts.IFormManageCompose)), ExportMetadata("name", "MI0503")]
    public class frm_DeviceParameterSetting : FormSystem.frmTemp
    {
        private readonly IOpcuaConfig OPCConfig;
        /// <summary>
        /// Kept in this fixed order: entry i pairs with mixerServers[i] in the Load handler, and a
        /// null entry drops that mixer's page.
        /// </summary>
        private readonly IOpcuaConfig[] MixerConfigs;
        private readonly List<IOpcuaSession> sessions = new List<IOpcuaSession>();
        /// <summary>
        /// Stays 0 until the Load handler parses it, and Server filters on it, so a lookup made
        /// before Load matches only servers of type 0.
        /// </summary>
        private int CommType;
        private TabControl tabControl1;
        private Panel panel1;

        public frm_DeviceParameterSetting(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages,
            IOpcuaConfig OPCConfig, IOpcuaConfig MixerConfig, IOpcuaConfig MixerConfig1, IOpcuaConfig MixerConfig2)
        {
            InitializeComponent();
            this.dicConfig = dicConfig;
            this.dicLanguages = dicLanguages;
            this.dicFormLanguages = dicFormLanguages;
            this.OPCConfig = OPCConfig;
            MixerConfigs = new[] { MixerConfig, MixerConfig1, MixerConfig2 };
            SetFormSize();
        }

        private void InitializeComponent()
        {
            panel1 = new Panel { Name = "panel1", Dock = DockStyle.Fill };
            tabControl1 = new TabControl { Name = "tabControl1", Dock = DockStyle.Fill };
            panel1.Controls.Add(tabControl1);
            ClientSize = new System.Drawing.Size(760, 525);
            Controls.Add(panel1);
            Controls.SetChildIndex(panel1, 0);
            Name = "frm_DeviceParameterSetting";
            Text = "设备参数设置";
            ShowIcon = false;
            Load += frm_DeviceParameterSetting_Load;
            FormClosing += (s, e) => sessions.ForEach(x => x.Dispose());
        }

        private Server Server(int num)
        {
            // Only entries named "1" whose CommType matches the parsed value count; the first
            // match wins, and null means there is no such server.
            return global::AutoScale.SystemConfig.OPCServers.opcServices.FirstOrDefault(g => g.Name == "1" && g.CommType == CommType && g.Num == num);
        }

        private IOpcuaSession Session(IOpcuaConfig config, Server server, string name)
        {
            // WcfClient, and any CommType ordered after OpcuaClient, gets a ZJSession; every other
            // type gets an OpcuaSession named for its page.
            IOpcuaSession session = server.CommType == CommTypeEnum.WcfClient || server.CommType > CommTypeEnum.OpcuaClient ? (IOpcuaSession)new ZJSession(config, server) : new OpcuaSession(config, server, name);
            // Added before Create, so a session whose Create throws is still disposed when the
            // form closes.
            sessions.Add(session);
            session.Create();
            return session;
        }

        private void AddPage(string name, string text, Control content)
        {
            TabPage page = new TabPage(text) { Name = name };
            content.Dock = DockStyle.Fill;
            page.Controls.Add(content);
            tabControl1.TabPages.Add(page);
        }

        private void frm_DeviceParameterSetting_Load(object sender, EventArgs e)
        {
            try
            {
                setForm();
                // A missing key leaves CommType at 0, and TryParse also sets it to 0 for
                // non-numeric text.
                if (dicConfig.ContainsKey("CommType")) int.TryParse(dicConfig["CommType"], out CommType);
                string scaleTypes = dicConfig.ContainsKey("ScaleType") && dicConfig["ScaleType"] != null ? dicConfig["ScaleType"] : string.Empty;
                // Only the length of ScaleType is used: "AB" gives pages for scales 1 and 2, and a
                // longer value still stops at 3. A scale without a server is skipped.
                for (int flag = 1; flag <= Math.Min(3, scaleTypes.Length); flag++)
                {
                    Server server = Server(flag);
                    if (server == null) continue;
                    AddPage("tabScale" + flag, LanguageTips("W" + (1100 + flag), flag + "号秤"),
                        new UCDeviceScale(Session(OPCConfig, server, "DeviceParameter" + flag), server, dicConfig, dicLanguages, flag));
                }
                // The first mixer uses server 10 under automatic control and 20 otherwise; the
                // others use 21 and 22. The tab name and fallback title take the server's Num, and
                // the word code is W1110 plus the index.
                int[] mixerServers = { ControllerLib.Business.Component.MachineAttribute.UseAutomaticControl ? 10 : 20, 21, 22 };
                for (int i = 0; i < MixerConfigs.Length; i++)
                {
                    Server server = MixerConfigs[i] == null ? null : Server(mixerServers[i]);
                    if (server == null) continue;
                    AddPage("tabMixer" + server.Num, LanguageTips("W" + (1110 + i), "密炼机" + server.Num),
                        new UCDeviceHLMixer(Session(MixerConfigs[i], server, "HMixerParameter" + server.Num), server, dicConfig, dicLanguages, server.Num));
                }
                // Server 100 holds the NumericSetting group; its page appears only when that group
                // exists and has an item list.
                Server main = Server(100);
                if (main != null)
                {
                    Group numeric = main.Groups.FirstOrDefault(g => g.Name == "NumericSetting");
                    if (numeric != null && numeric.Items != null)
                        AddPage("tabNumeric", LanguageTips("W1120", "数值设定"), new UCNumericSetting(Session(OPCConfig, main, "NumericSetting"), numeric.Items, dicLanguages, "NumericSetting"));
                }
            }
            catch (Exception ex)
            {
                // Pages added before a failure stay in place; the remaining pages are not built.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Runtime);
            }
        }
    }
}
