/*
 * Shows the screw parameter pages for up to two scales. Load reads CommType from the settings and
 * opens one session on the server entry with Num 100. It then reads BlankingWay one character at a
 * time. A 'Y' in the first position adds a UCScrewScale for Num 1 to the main tab, and a 'Y' in
 * the second position adds one for Num 2 to the secondary tab. Any other character removes that
 * tab. Both controls share the session. Connection completion and tab switches refresh only the
 * control on the selected tab, and closing the form disposes the session.
 */
using AutoScale.SystemConfig;
using Common;
using FormSystem;
using ComponentParts;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Device;
using ScreenMonitor.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Linq;
using System.Windows.Forms;
using ControllerLib.Business.Enum;

namespace AutoScale.Forms.ScaleConfig
{
    /// <summary>
    ///  螺旋变频参数设置
    /// </summary>
    [Export(typeof(IFormManageCompose)), ExportMetadata("name", "MI0515")]
    public partial class frm_ScrewParameterSetting : frmTemp
    {
        /// <summary>
        /// Created in Load, handed to each UCScrewScale, and disposed in FormClosing.
        /// </summary>
        protected IOpcuaSession OpcuaSession;
        private IOpcuaConfig OPCConfig { set; get; }
        /// <summary>
        /// OPC服务器设备地址
        /// </summary>
        protected Server OpcServer { set; get; }
        /// <summary>
        /// OPC订阅组
        /// </summary>
        protected IOpcuaGroup OpcGroup { set; get; }
        /// <summary>
        /// Filters every server lookup in Load and stays 0 when the CommType setting is missing.
        /// </summary>
        int CommType = 0;
        public frm_ScrewParameterSetting()
        {
            try
            {
                InitializeComponent();

                // Fills dicConfig from appSettings. This constructor leaves OPCConfig unset and
                // does not call SetFormSize.
                string[] key = ConfigurationManager.AppSettings.AllKeys;
                foreach (string item in key)
                {
                    dicConfig.Add(item, ConfigurationManager.AppSettings[item]);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public frm_ScrewParameterSetting(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages
            , IOpcuaConfig OPCConfig)
        {
            try
            {
                InitializeComponent();
                this.dicConfig = dicConfig;
                this.dicLanguages = dicLanguages;
                this.dicFormLanguages = dicFormLanguages;
                this.OPCConfig = OPCConfig;
                SetFormSize();//设置窗体大小
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Scale);
                MessageBox.Show(ex.Message);
            }
        }

        private void frm_ScrewParameterSetting_Load(object sender, EventArgs e)
        {
            try
            {
                setForm();//设置窗体样式

                //选择对应的OPC
                if (dicConfig != null && dicConfig.ContainsKey("CommType"))
                {
                    // A non-numeric value makes TryParse write 0, so lookups then match CommType
                    // 0.
                    int.TryParse(dicConfig["CommType"], out CommType);
                }

                OpcServer = SystemConfig.OPCServers.opcServices.Where(g => g.Name == "1" && g.CommType == CommType && g.Num == 100).FirstOrDefault();
                // Types up to OpcuaClient, except WcfClient, use OpcuaSession. WcfClient and
                // higher types use ZJSession. A null OpcServer from an unmatched lookup throws
                // here and goes to the catch.
                if (OpcServer.CommType != CommTypeEnum.WcfClient && OpcServer.CommType <= CommTypeEnum.OpcuaClient)
                {
                    OpcuaSession = new OpcuaSession(OPCConfig, OpcServer, "ScrewParameter");
                    // The handler is attached before Create so that a completion raised during
                    // Create is not missed.
                    OpcuaSession.ConnectComplete += OpcuaSession_ConnectComplete;
                    OpcuaSession.Create();
                }
                else
                {
                    OpcuaSession = new ZJSession(OPCConfig, OpcServer);
                    OpcuaSession.ConnectComplete += OpcuaSession_ConnectComplete;
                    OpcuaSession.Create();
                }
                // With no settings or no BlankingWay entry, both tabs remain and their panels stay
                // empty.
                if (dicConfig != null && dicConfig.Count > 0)
                {
                    if (dicConfig.ContainsKey("BlankingWay") && dicConfig["BlankingWay"] != null)
                    {
                        // Examples: "YN" keeps only the main tab, "NY" keeps only the secondary
                        // tab, and "YY" keeps both.
                        if (dicConfig["BlankingWay"][0] == 'Y')
                        {
                            OpcServer = SystemConfig.OPCServers.opcServices.Where(g => g.Name == "1" && g.CommType == CommType && g.Num == 1).FirstOrDefault();
                            UCScrewScale hostScale = new UCScrewScale(OpcuaSession, OpcServer, dicConfig, dicLanguages, "1");
                            hostScale.Dock = DockStyle.Fill;
                            this.HostScalepanel.Controls.Add(hostScale);
                        }
                        else
                        {
                            this.tabHostScale.Parent = null;
                        }
                        // A BlankingWay shorter than two characters throws here after the main tab
                        // is handled. The catch logs it, and FontSizeChange is skipped. An empty
                        // string already throws at the first index.
                        if (dicConfig["BlankingWay"][1] == 'Y')
                        {
                            // Reassigning OpcServer leaves it holding the Num 2 entry after Load.
                            OpcServer = SystemConfig.OPCServers.opcServices.Where(g => g.Name == "1" && g.CommType == CommType && g.Num == 2).FirstOrDefault();
                            UCScrewScale deputyScale = new UCScrewScale(OpcuaSession, OpcServer, dicConfig, dicLanguages, "2");
                            deputyScale.Dock = DockStyle.Fill;
                            this.DeputyScalepanel.Controls.Add(deputyScale);
                        }
                        else
                        {
                            // With "NN" no tab remains, SelectedTab is null, and both refresh
                            // handlers skip GetParameter.
                            this.tabDeputyScale.Parent = null;
                        }
                    }
                }               
                // Runs after the scale controls are added, so they are part of this form when it
                // runs.
                FontSizeChange(this);
            }
            catch (Exception ex)
            {
                // Failures are logged only, and the remaining setup steps are skipped.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Scale);
            }
        }

        /// <summary>
        /// 连接成功后得到所有参数
        /// </summary>
        /// <param name="Status"></param>
        private void OpcuaSession_ConnectComplete(bool Status)
        {
            try
            {
                // Invoke moves the refresh onto the thread that owns tabControl1, whichever thread
                // raises the completion. Before any control is added, GetParameter finds an empty
                // panel and does nothing.
                this.tabControl1.Invoke(new Action(() =>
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
        /// Casts the first control in the named tab's panel to UCTemp and calls OnRefresh. Empty
        /// panels and other names are ignored.
        /// </summary>
        private void GetParameter(string name)
        {
            try
            {
                switch (name)
                {
                    case "tabHostScale":
                        if (this.HostScalepanel.Controls.Count > 0)
                        {
                            UCTemp update = (UCTemp)this.HostScalepanel.Controls[0];
                            update.OnRefresh();
                        }
                        break;
                    case "tabDeputyScale":
                        if (this.DeputyScalepanel.Controls.Count > 0)
                        {
                            UCTemp update = (UCTemp)this.DeputyScalepanel.Controls[0];
                            update.OnRefresh();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Scale);
            }
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Called on the UI thread, so Invoke runs the refresh immediately. Every switch to
                // a tab reloads that tab's parameters.
                this.tabControl1.Invoke(new Action(() =>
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

        private void frm_ScrewParameterSetting_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // A failure while disposing is shown in a message box, and the form still closes.
                if (OpcuaSession != null)
                    OpcuaSession.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
