/*
 * Builds a tabbed window of equipment setting panels, each fed by a ZJSession or OpcuaSession
 * connection chosen from SystemConfig.OPCServers by Name "1", the configured CommType and a Num
 * value: 100 for the device tabs and belt conveyor, 10 for the mixer, and 20, 21 or 22 for the
 * high-low mixers. On Load it reads CommType from dicConfig, opens the sessions, places one user
 * control in each panel and detaches the tab pages of equipment that is not configured. When a
 * session reports that it has connected, or the user switches tabs, GetParameter refreshes the
 * control in the selected tab on the UI thread. Every session that was created is disposed when
 * the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AutoScale;
using AutoScale.Config;
using AutoScale.Forms.CommonSetting;
using AutoScale.Forms.RecipeSetting;
using AutoScale.Forms.Unit;
using AutoScale.Forms.Unit.UCMixerUnit;
using ComponentParts;
using Controller.Model;
using Controller.Model.Interface;
using ControllerLib.Business.Component;
using CSScale.Model.Scale;
using FormSystem;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Device;
using System.Collections;
using ControllerLib.Business.Enum;

namespace AutoScale.Forms.ScaleConfig
{
    /// <summary>
    /// MEF exports the form as IFormManageCompose with the metadata key "name" set to "MI0504", so
    /// a composing host can pick this form out by that value.
    /// </summary>
    [Export(typeof(IFormManageCompose))]
    [ExportMetadata("name", "MI0504")]
    public class frm_FactoryParameterSetting : frmTemp
    {
        #region 字段

        /// <summary>
        /// 通信配置对象
        /// </summary>
        protected IOpcuaSession OpcuaSession;
        /// <summary>
        /// Session for the mixer tab (server Num 10). It is created only when dicConfig has
        /// UseAutomaticControl equal to "Y", and it stays null otherwise.
        /// </summary>
        protected IOpcuaSession OpcuaSession_Mixer;
        /// <summary>
        /// Session for the single high-low mixer (server Num 20). It is used only when
        /// MachineAttribute.Lines has exactly one entry.
        /// </summary>
        protected IOpcuaSession OpcuaSession_HMixer;
        /// <summary>
        /// Sessions for high-low mixers 1 and 2 (server Num 21 and 22). They are used when Lines
        /// has any count other than one.
        /// </summary>
        protected IOpcuaSession OpcuaSession_HMixer1;
        protected IOpcuaSession OpcuaSession_HMixer2;
        private System.Windows.Forms.TabPage tabMixer;
        private System.Windows.Forms.TabPage tabFactory;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabHLMixer;
        private System.Windows.Forms.Panel Factorypanel;
        private Panel Mixerpanel;
        private Panel HLMixerpanel;
        private Panel panel1;
        private TabPage tabFactory2;
        private Panel Factory2panel;
        /// <summary>
        /// Connection settings for the main session (server Num 100). That one session is shared by
        /// the device, second device and belt conveyor controls.
        /// </summary>
        private IOpcuaConfig OPCConfig
        {
            get;
            set;
        }
        protected Server OpcServer
        {
            get;
            set;
        }
        /// <summary>
        /// Used for both the mixer session (Num 10) and the single-line high-low mixer session (Num
        /// 20).
        /// </summary>
        private IOpcuaConfig MixerOpcuaConfig
        {
            get;
            set;
        }
        private IOpcuaConfig MixerOpcuaConfig1
        {
            get;
            set;
        }
        private IOpcuaConfig MixerOpcuaConfig2
        {
            get;
            set;
        }
        protected Server MixerOpcServer
        {
            get;
            set;
        }
        protected Server HMixerOpcServer
        {
            get;
            set;
        }
        /// <summary>
        /// 连接类型
        /// </summary>
        private int CommType = 0;

        protected Server HMixerOpcServer1
        {
            get;
            set;
        }

        protected Server HMixerOpcServer2
        {
            get;
            set;
        }

        private TabPage tabBeltConveyor;
        private Panel BeltConveyorpanel;
        private TabPage tabHLMixer1;
        private TabPage tabHLMixer2;
        private Panel HLMixerpanel1;
        private Panel HLMixerpanel2;

        private System.ComponentModel.IContainer components = null;
        #endregion


        #region 窗体
        /// <summary>
        /// Copies every appSettings entry into dicConfig. Add throws if a key is already present,
        /// and any exception is only shown in a message box. This constructor leaves the OPC config
        /// properties null and does not call SetFormSize.
        /// </summary>
        public frm_FactoryParameterSetting()
        {
            try
            {
                InitializeComponent();

                //读取默认资源文件
                System.Collections.Specialized.NameValueCollection c = ConfigurationManager.AppSettings;
                String[] keys = c.AllKeys;
                foreach (String key in keys)
                {
                    dicConfig.Add(key, ConfigurationManager.AppSettings[key]);
                }
            }
            catch (Exception ef)
            {
                MessageBox.Show(ef.Message);
            }
        }
        /// <summary>
        /// Stores the injected configuration and language tables and the four connection configs
        /// for Load to use. A failure is logged and shown, and the form is still returned.
        /// </summary>
        public frm_FactoryParameterSetting(Dictionary<string, string> dicConfig,
            Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages,
            IOpcuaConfig OPCConfig, IOpcuaConfig MixerOpcuaConfig, IOpcuaConfig MixerOpcuaConfig1, IOpcuaConfig MixerOpcuaConfig2)
        {
            try
            {
                InitializeComponent();

                this.dicConfig = dicConfig;
                this.dicLanguages = dicLanguages;
                this.dicFormLanguages = dicFormLanguages;
                this.OPCConfig = OPCConfig;
                this.MixerOpcuaConfig = MixerOpcuaConfig;
                this.MixerOpcuaConfig1 = MixerOpcuaConfig1;
                this.MixerOpcuaConfig2 = MixerOpcuaConfig2;
                SetFormSize();
            }
            catch (Exception e)
            {
                Common.Log.GetIns().WriteErrorLog(e, Common.Log.LogType.页面);
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Runs the whole setup in one try block. An exception at any step is logged without a
        /// message box, and every later step is skipped, so tabs after the failing point keep empty
        /// panels.
        /// </summary>
        private void frm_FactoryParameterSetting_Load(object sender, EventArgs e)
        {
            try
            {
                setForm();
                //读取连接类型
                if (dicConfig != null)
                {
                    if (dicConfig.ContainsKey("CommType"))
                    {
                        // TryParse writes 0 when the value is not a number, so an unparsable
                        // CommType filters the server entries as if it were 0.
                        int.TryParse(dicConfig["CommType"], out CommType);
                    }
                }
                //OPC  配置
                OpcServer = SystemConfig.OPCServers.opcServices.Where(g => g.Name == "1" && g.CommType == CommType && g.Num == 100).FirstOrDefault();
                // If no server entry matches, FirstOrDefault returns null and this dereference
                // throws into the outer handler. ZJSession is chosen when the type is WcfClient or
                // any enum value above OpcuaClient. Otherwise an OpcuaSession tagged
                // "FactoryParameter" is used.
                if (OpcServer.CommType == CommTypeEnum.WcfClient || OpcServer.CommType > CommTypeEnum.OpcuaClient)
                {
                    OpcuaSession = new ZJSession(OPCConfig, OpcServer);
                    this.OpcuaSession.ConnectComplete += OpcuaSession_ConnectComplete;
                    // ConnectComplete is subscribed before Create, so a completion raised during
                    // or right after Create reaches the handler.
                    OpcuaSession.Create();
                }
                else
                {
                    OpcuaSession = new OpcuaSession(OPCConfig, OpcServer, "FactoryParameter");
                    this.OpcuaSession.ConnectComplete += OpcuaSession_ConnectComplete;
                    OpcuaSession.Create();
                }
                //密炼机配置
                if (dicConfig != null)
                {
                    //判断是否启用手动控制密炼室投料
                    if (dicConfig.ContainsKey("UseAutomaticControl") && dicConfig["UseAutomaticControl"] != null)
                    {
                        // Only the exact string "Y" enables the mixer tab. Any other value, a null
                        // value, a missing key or a null dicConfig detaches tabMixer instead.
                        if (dicConfig["UseAutomaticControl"] == "Y")
                        {
                            MixerOpcServer = SystemConfig.OPCServers.opcServices.Where(g => g.Name == "1" && g.CommType == CommType && g.Num == 10).FirstOrDefault();
                            // Uses the same session-type rule as the main session, with the server
                            // entry whose Num is 10.
                            if (MixerOpcServer.CommType == CommTypeEnum.WcfClient || MixerOpcServer.CommType > CommTypeEnum.OpcuaClient)
                            {
                                OpcuaSession_Mixer = new ZJSession(MixerOpcuaConfig, MixerOpcServer);
                                this.OpcuaSession_Mixer.ConnectComplete += OpcuaSession_Mixer_ConnectComplete;
                                OpcuaSession_Mixer.Create();
                            }
                            else
                            {
                                OpcuaSession_Mixer = new OpcuaSession(MixerOpcuaConfig, MixerOpcServer, "MixerParameter");
                                this.OpcuaSession_Mixer.ConnectComplete += OpcuaSession_Mixer_ConnectComplete;
                                OpcuaSession_Mixer.Create();
                            }
                            //密炼机
                            UCFactoryMixer factoryMixer = new UCFactoryMixer(this.OpcuaSession_Mixer, MixerOpcServer, dicConfig, dicLanguages);
                            factoryMixer.Dock = System.Windows.Forms.DockStyle.Fill;
                            // The control must be the panel's first child, because GetParameter
                            // casts Controls[0] to UCFactoryMixer.
                            Mixerpanel.Controls.Add(factoryMixer);
                        }
                        else
                        {
                            // Clearing Parent removes the tab page from tabControl1, so the user
                            // never sees it and it cannot become SelectedTab.
                            tabMixer.Parent = null;
                        }
                    }
                    else
                    {
                        tabMixer.Parent = null;
                    }
                }
                else
                {
                    tabMixer.Parent = null;
                }
                //判断混炼是否使用DCS
                if (MachineAttribute.UseHighMixerControl)
                {
                    // Exactly one line builds a single high-low mixer tab from server Num 20. Any
                    // other count, including zero, builds two tabs from Num 21 and 22. For
                    // example, Lines.Count() == 2 gives tabHLMixer1 and tabHLMixer2, and
                    // tabHLMixer is detached.
                    if (MachineAttribute.Lines.Count() == 1)
                    {
                        //1#混炼配置
                        HMixerOpcServer = SystemConfig.OPCServers.opcServices.Where(g => g.Name == "1" && g.CommType == CommType && g.Num == 20).FirstOrDefault();
                        // Here only WcfClient selects ZJSession. Unlike the main and mixer
                        // sessions, types above OpcuaClient get an OpcuaSession.
                        if (HMixerOpcServer.CommType == CommTypeEnum.WcfClient)
                        {
                            OpcuaSession_HMixer = new ZJSession(MixerOpcuaConfig, HMixerOpcServer);
                            // The high-low mixer sessions reuse the mixer completion handler,
                            // which refreshes whichever tab is selected.
                            this.OpcuaSession_HMixer.ConnectComplete += OpcuaSession_Mixer_ConnectComplete;
                            OpcuaSession_HMixer.Create();
                        }
                        else
                        {
                            OpcuaSession_HMixer = new OpcuaSession(MixerOpcuaConfig, HMixerOpcServer, "HMixerParameter");
                            this.OpcuaSession_HMixer.ConnectComplete += OpcuaSession_Mixer_ConnectComplete;
                            OpcuaSession_HMixer.Create();
                        }
                        //1#混合机
                        UCFactoryHLMixer hlMixer = new UCFactoryHLMixer(OpcuaSession_HMixer, HMixerOpcServer, dicConfig, dicLanguages);
                        hlMixer.Dock = DockStyle.Fill;
                        HLMixerpanel.Controls.Add(hlMixer);

                        // Only the combined tab is kept in the single-line case.
                        tabHLMixer1.Parent = null;
                        tabHLMixer2.Parent = null;
                    }
                    else
                    {
                        //1#混炼配置
                        HMixerOpcServer1 = SystemConfig.OPCServers.opcServices.Where(g => g.Name == "1" && g.CommType == CommType && g.Num == 21).FirstOrDefault();
                        if (HMixerOpcServer1.CommType == CommTypeEnum.WcfClient)
                        {
                            OpcuaSession_HMixer1 = new ZJSession(MixerOpcuaConfig1, HMixerOpcServer1);
                            this.OpcuaSession_HMixer1.ConnectComplete += OpcuaSession_Mixer_ConnectComplete;
                            OpcuaSession_HMixer1.Create();
                        }
                        else
                        {
                            OpcuaSession_HMixer1 = new OpcuaSession(MixerOpcuaConfig1, HMixerOpcServer1, "HMixerParameter1");
                            this.OpcuaSession_HMixer1.ConnectComplete += OpcuaSession_Mixer_ConnectComplete;
                            OpcuaSession_HMixer1.Create();
                        }
                        //1#混合机
                        UCFactoryHLMixer hlMixer1 = new UCFactoryHLMixer(OpcuaSession_HMixer1, HMixerOpcServer1, dicConfig, dicLanguages);
                        hlMixer1.Dock = DockStyle.Fill;
                        HLMixerpanel1.Controls.Add(hlMixer1);

                        HMixerOpcServer2 = SystemConfig.OPCServers.opcServices.Where(g => g.Name == "1" && g.CommType == CommType && g.Num == 22).FirstOrDefault();
                        if (HMixerOpcServer2.CommType == CommTypeEnum.WcfClient)
                        {
                            OpcuaSession_HMixer2 = new ZJSession(MixerOpcuaConfig2, HMixerOpcServer2);
                            this.OpcuaSession_HMixer2.ConnectComplete += OpcuaSession_Mixer_ConnectComplete;
                            OpcuaSession_HMixer2.Create();
                        }
                        else
                        {
                            OpcuaSession_HMixer2 = new OpcuaSession(MixerOpcuaConfig2, HMixerOpcServer2, "HMixerParameter2");
                            this.OpcuaSession_HMixer2.ConnectComplete += OpcuaSession_Mixer_ConnectComplete;
                            OpcuaSession_HMixer2.Create();
                        }
                        //2#混合机
                        UCFactoryHLMixer hlMixer2 = new UCFactoryHLMixer(OpcuaSession_HMixer2, HMixerOpcServer2, dicConfig, dicLanguages);
                        hlMixer2.Dock = DockStyle.Fill;
                        HLMixerpanel2.Controls.Add(hlMixer2);

                        // With separate per-line tabs, the combined high-low mixer tab is removed.
                        tabHLMixer.Parent = null;
                    }
                }
                else
                {
                    // When high-low mixer control is off, all three high-low mixer tabs are
                    // removed and no sessions are created for them.
                    tabHLMixer.Parent = null;
                    tabHLMixer1.Parent = null;
                    tabHLMixer2.Parent = null;
                }
                //设备
                UCFactoryDevices devices = new UCFactoryDevices(this.OpcuaSession, OpcServer, dicConfig, dicLanguages);
                devices.Dock = System.Windows.Forms.DockStyle.Fill;
                // The device control shares the main session created above, and GetParameter
                // expects it at Controls[0].
                Factorypanel.Controls.Add(devices);

                // Selects the Num 100 entry again, using the same filter as at the top of Load.
                OpcServer = SystemConfig.OPCServers.opcServices.Where(g => g.Name == "1" && g.CommType == CommType && g.Num == 100).FirstOrDefault();

                // The second device control also shares the main session. It receives "100" as an
                // extra argument.
                UCDeviceFactory2 Devices2 = new UCDeviceFactory2(this.OpcuaSession, OpcServer, dicConfig, dicLanguages, "100");
                Devices2.Dock = System.Windows.Forms.DockStyle.Fill;
                Factory2panel.Controls.Add(Devices2);

                //传送带
                if (dicConfig != null)
                {
                    if (dicConfig.ContainsKey("BeltConveyorExist") && dicConfig["BeltConveyorExist"] != null)
                    {
                        // Uses the same "Y" rule as the mixer tab. The belt conveyor control also
                        // shares the main session and the Num 100 entry.
                        if (dicConfig["BeltConveyorExist"] == "Y")
                        {
                            OpcServer = SystemConfig.OPCServers.opcServices.Where(g => g.Name == "1" && g.CommType == CommType && g.Num == 100).FirstOrDefault();
                            UCDeviceBeltConveyor beltConveyor = new UCDeviceBeltConveyor(this.OpcuaSession, OpcServer, dicConfig, dicLanguages);
                            beltConveyor.Dock = DockStyle.Fill;
                            BeltConveyorpanel.Controls.Add(beltConveyor);
                        }
                        else
                        {
                            // Detached in each case where the conveyor is not enabled: a value
                            // other than "Y", a null value, a missing key or a null dicConfig.
                            tabBeltConveyor.Parent = null;
                        }
                    }
                    else
                    {
                        tabBeltConveyor.Parent = null;
                    }
                }
                else
                {
                    tabBeltConveyor.Parent = null;
                }

                // Runs last, after every user control has been added to its panel.
                FontSizeChange(this);
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.页面);
            }
        }

        /// <summary>
        /// Connection events can arrive off the UI thread, so Invoke runs the refresh on
        /// tabControl1's thread. Status is not checked, so the selected tab is refreshed even after
        /// a failed connect. Any session's completion refreshes the selected tab, not the tab that
        /// belongs to that session.
        /// </summary>
        private void OpcuaSession_ConnectComplete(bool Status)
        {
            try
            {
                tabControl1.Invoke(new Action(() =>
                {
                    if (tabControl1.SelectedTab != null)
                    {
                        GetParameter(tabControl1.SelectedTab.Name);
                    }
                }));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// Does the same as the main handler but has no try/catch. An exception thrown by Invoke
        /// goes back to the session that raised the event, while errors inside GetParameter are
        /// still logged there.
        /// </summary>
        private void OpcuaSession_Mixer_ConnectComplete(bool Status)
        {
            tabControl1.Invoke(new Action(() =>
            {
                if (tabControl1.SelectedTab != null)
                {
                    GetParameter(tabControl1.SelectedTab.Name);
                }
            }));
        }
        /// <summary>
        /// Maps a tab page Name to its panel and calls OnRefresh on the panel's first child. An
        /// empty panel or an unknown name does nothing. A child of the wrong type makes the cast
        /// throw, and that exception is only logged. The case strings must match the Name values
        /// set in InitializeComponent.
        /// </summary>
        private void GetParameter(string name)
        {
            try
            {
                switch (name)
                {
                    case "tabFactory":
                        if (Factorypanel.Controls.Count > 0)
                        {
                            UCFactoryDevices uCFactoryDevices = (UCFactoryDevices)Factorypanel.Controls[0];
                            uCFactoryDevices.OnRefresh();
                        }
                        break;
                    case "tabFactory2":
                        if (Factory2panel.Controls.Count > 0)
                        {
                            UCDeviceFactory2 uCDeviceFactory2 = (UCDeviceFactory2)Factory2panel.Controls[0];
                            uCDeviceFactory2.OnRefresh();
                        }
                        break;
                    case "tabMixer":
                        if (Mixerpanel.Controls.Count > 0)
                        {
                            UCFactoryMixer uCFactoryMixer = (UCFactoryMixer)Mixerpanel.Controls[0];
                            uCFactoryMixer.OnRefresh();
                        }
                        break;
                    case "tabHLMixer":
                        if (HLMixerpanel.Controls.Count > 0)
                        {
                            UCFactoryHLMixer uCFactoryHLMixer = (UCFactoryHLMixer)HLMixerpanel.Controls[0];
                            uCFactoryHLMixer.OnRefresh();
                        }
                        break;
                    case "tabBeltConveyor":
                        if (BeltConveyorpanel.Controls.Count > 0)
                        {
                            UCDeviceBeltConveyor uCDeviceBeltConveyor = (UCDeviceBeltConveyor)BeltConveyorpanel.Controls[0];
                            uCDeviceBeltConveyor.OnRefresh();
                        }
                        break;
                    case "tabHLMixer1":
                        if (HLMixerpanel1.Controls.Count > 0)
                        {
                            UCFactoryHLMixer uCFactoryHLMixer = (UCFactoryHLMixer)HLMixerpanel1.Controls[0];
                            uCFactoryHLMixer.OnRefresh();
                        }
                        break;
                    case "tabHLMixer2":
                        if (HLMixerpanel2.Controls.Count > 0)
                        {
                            UCFactoryHLMixer uCFactoryHLMixer = (UCFactoryHLMixer)HLMixerpanel2.Controls[0];
                            uCFactoryHLMixer.OnRefresh();
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.页面);
            }
        }

        /// <summary>
        /// This event already runs on the UI thread, so Invoke runs the delegate at once. Each tab
        /// switch reloads the parameters of the newly selected tab.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                tabControl1.Invoke(new Action(() =>
                {
                    if (tabControl1.SelectedTab != null)
                    {
                        GetParameter(tabControl1.SelectedTab.Name);
                    }
                }));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Disposes each session that was created. The main session is disposed once even though
        /// three controls use it. If one Dispose throws, the message is shown and the remaining
        /// sessions are not disposed.
        /// </summary>
        private void frm_FactoryParameterSetting_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (this.OpcuaSession != null)
                {
                    this.OpcuaSession.Dispose();
                }
                if (this.OpcuaSession_Mixer != null)
                {
                    this.OpcuaSession_Mixer.Dispose();
                }
                if (this.OpcuaSession_HMixer != null)
                {
                    this.OpcuaSession_HMixer.Dispose();
                }
                if (this.OpcuaSession_HMixer1 != null)
                {
                    this.OpcuaSession_HMixer1.Dispose();
                }
                if (this.OpcuaSession_HMixer2 != null)
                {
                    this.OpcuaSession_HMixer2.Dispose();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        #endregion

        #region 设计器

        /// <summary>
        /// Disposes the designer container when it exists, then lets the base form release its own
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds the tab pages to tabControl1 in the order they are shown and wires
        /// SelectedIndexChanged, Load and FormClosing. SuspendLayout and ResumeLayout group the
        /// layout work into one pass. SetChildIndex puts panel1 at index 0, so it is docked last
        /// and fills the space that any other docked controls on the form leave.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabMixer = new System.Windows.Forms.TabPage();
            this.Mixerpanel = new System.Windows.Forms.Panel();
            this.tabFactory = new System.Windows.Forms.TabPage();
            this.Factorypanel = new System.Windows.Forms.Panel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabFactory2 = new System.Windows.Forms.TabPage();
            this.Factory2panel = new System.Windows.Forms.Panel();
            this.tabHLMixer = new System.Windows.Forms.TabPage();
            this.HLMixerpanel = new System.Windows.Forms.Panel();
            this.tabBeltConveyor = new System.Windows.Forms.TabPage();
            this.BeltConveyorpanel = new System.Windows.Forms.Panel();
            this.tabHLMixer1 = new System.Windows.Forms.TabPage();
            this.HLMixerpanel1 = new System.Windows.Forms.Panel();
            this.tabHLMixer2 = new System.Windows.Forms.TabPage();
            this.HLMixerpanel2 = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tabMixer.SuspendLayout();
            this.tabFactory.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabFactory2.SuspendLayout();
            this.tabHLMixer.SuspendLayout();
            this.tabBeltConveyor.SuspendLayout();
            this.tabHLMixer1.SuspendLayout();
            this.tabHLMixer2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabMixer
            // 
            this.tabMixer.Controls.Add(this.Mixerpanel);
            this.tabMixer.Location = new System.Drawing.Point(4, 22);
            this.tabMixer.Name = "tabMixer";
            this.tabMixer.Padding = new System.Windows.Forms.Padding(3);
            this.tabMixer.Size = new System.Drawing.Size(531, 321);
            this.tabMixer.TabIndex = 4;
            this.tabMixer.Text = "密炼机配置";
            this.tabMixer.UseVisualStyleBackColor = true;
            // 
            // Mixerpanel
            // 
            this.Mixerpanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Mixerpanel.Location = new System.Drawing.Point(3, 3);
            this.Mixerpanel.Name = "Mixerpanel";
            this.Mixerpanel.Size = new System.Drawing.Size(525, 315);
            this.Mixerpanel.TabIndex = 0;
            // 
            // tabFactory
            // 
            this.tabFactory.Controls.Add(this.Factorypanel);
            this.tabFactory.Location = new System.Drawing.Point(4, 22);
            this.tabFactory.Name = "tabFactory";
            this.tabFactory.Padding = new System.Windows.Forms.Padding(3);
            this.tabFactory.Size = new System.Drawing.Size(531, 321);
            this.tabFactory.TabIndex = 0;
            this.tabFactory.Text = "设备出厂配置";
            this.tabFactory.UseVisualStyleBackColor = true;
            // 
            // Factorypanel
            // 
            this.Factorypanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Factorypanel.Location = new System.Drawing.Point(3, 3);
            this.Factorypanel.Name = "Factorypanel";
            this.Factorypanel.Size = new System.Drawing.Size(525, 315);
            this.Factorypanel.TabIndex = 0;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabFactory);
            this.tabControl1.Controls.Add(this.tabFactory2);
            this.tabControl1.Controls.Add(this.tabMixer);
            this.tabControl1.Controls.Add(this.tabHLMixer);
            this.tabControl1.Controls.Add(this.tabBeltConveyor);
            this.tabControl1.Controls.Add(this.tabHLMixer1);
            this.tabControl1.Controls.Add(this.tabHLMixer2);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(539, 347);
            this.tabControl1.TabIndex = 3;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabFactory2
            // 
            this.tabFactory2.Controls.Add(this.Factory2panel);
            this.tabFactory2.Location = new System.Drawing.Point(4, 22);
            this.tabFactory2.Name = "tabFactory2";
            this.tabFactory2.Padding = new System.Windows.Forms.Padding(3);
            this.tabFactory2.Size = new System.Drawing.Size(531, 321);
            this.tabFactory2.TabIndex = 6;
            this.tabFactory2.Text = "设备出厂配置2";
            this.tabFactory2.UseVisualStyleBackColor = true;
            // 
            // Factory2panel
            // 
            this.Factory2panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Factory2panel.Location = new System.Drawing.Point(3, 3);
            this.Factory2panel.Name = "Factory2panel";
            this.Factory2panel.Size = new System.Drawing.Size(525, 315);
            this.Factory2panel.TabIndex = 0;
            // 
            // tabHLMixer
            // 
            this.tabHLMixer.Controls.Add(this.HLMixerpanel);
            this.tabHLMixer.Location = new System.Drawing.Point(4, 22);
            this.tabHLMixer.Name = "tabHLMixer";
            this.tabHLMixer.Size = new System.Drawing.Size(531, 321);
            this.tabHLMixer.TabIndex = 5;
            this.tabHLMixer.Text = "混合机配置";
            this.tabHLMixer.UseVisualStyleBackColor = true;
            // 
            // HLMixerpanel
            // 
            this.HLMixerpanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.HLMixerpanel.Location = new System.Drawing.Point(0, 0);
            this.HLMixerpanel.Name = "HLMixerpanel";
            this.HLMixerpanel.Size = new System.Drawing.Size(531, 321);
            this.HLMixerpanel.TabIndex = 0;
            // 
            // tabBeltConveyor
            // 
            this.tabBeltConveyor.Controls.Add(this.BeltConveyorpanel);
            this.tabBeltConveyor.Location = new System.Drawing.Point(4, 22);
            this.tabBeltConveyor.Name = "tabBeltConveyor";
            this.tabBeltConveyor.Size = new System.Drawing.Size(531, 321);
            this.tabBeltConveyor.TabIndex = 7;
            this.tabBeltConveyor.Text = "小料输送机配置";
            this.tabBeltConveyor.UseVisualStyleBackColor = true;
            // 
            // BeltConveyorpanel
            // 
            this.BeltConveyorpanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BeltConveyorpanel.Location = new System.Drawing.Point(0, 0);
            this.BeltConveyorpanel.Name = "BeltConveyorpanel";
            this.BeltConveyorpanel.Size = new System.Drawing.Size(531, 321);
            this.BeltConveyorpanel.TabIndex = 0;
            // 
            // tabHLMixer1
            // 
            this.tabHLMixer1.Controls.Add(this.HLMixerpanel1);
            this.tabHLMixer1.Location = new System.Drawing.Point(4, 22);
            this.tabHLMixer1.Name = "tabHLMixer1";
            this.tabHLMixer1.Size = new System.Drawing.Size(531, 321);
            this.tabHLMixer1.TabIndex = 8;
            this.tabHLMixer1.Text = "混合机1配置";
            this.tabHLMixer1.UseVisualStyleBackColor = true;
            // 
            // HLMixerpanel1
            // 
            this.HLMixerpanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.HLMixerpanel1.Location = new System.Drawing.Point(0, 0);
            this.HLMixerpanel1.Name = "HLMixerpanel1";
            this.HLMixerpanel1.Size = new System.Drawing.Size(531, 321);
            this.HLMixerpanel1.TabIndex = 1;
            // 
            // tabHLMixer2
            // 
            this.tabHLMixer2.Controls.Add(this.HLMixerpanel2);
            this.tabHLMixer2.Location = new System.Drawing.Point(4, 22);
            this.tabHLMixer2.Name = "tabHLMixer2";
            this.tabHLMixer2.Size = new System.Drawing.Size(531, 321);
            this.tabHLMixer2.TabIndex = 9;
            this.tabHLMixer2.Text = "混合机2配置";
            this.tabHLMixer2.UseVisualStyleBackColor = true;
            // 
            // HLMixerpanel2
            // 
            this.HLMixerpanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.HLMixerpanel2.Location = new System.Drawing.Point(0, 0);
            this.HLMixerpanel2.Name = "HLMixerpanel2";
            this.HLMixerpanel2.Size = new System.Drawing.Size(531, 321);
            this.HLMixerpanel2.TabIndex = 1;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tabControl1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 25);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(539, 347);
            this.panel1.TabIndex = 4;
            // 
            // frm_FactoryParameterSetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(539, 372);
            this.Controls.Add(this.panel1);
            this.MinimizeBox = false;
            this.Name = "frm_FactoryParameterSetting";
            this.ShowIcon = false;
            this.Text = "出厂参数设置";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frm_FactoryParameterSetting_FormClosing);
            this.Load += new System.EventHandler(this.frm_FactoryParameterSetting_Load);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.tabMixer.ResumeLayout(false);
            this.tabFactory.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabFactory2.ResumeLayout(false);
            this.tabHLMixer.ResumeLayout(false);
            this.tabBeltConveyor.ResumeLayout(false);
            this.tabHLMixer1.ResumeLayout(false);
            this.tabHLMixer2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
