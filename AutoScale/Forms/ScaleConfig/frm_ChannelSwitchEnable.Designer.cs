using Common;
using AutoScale.UserControls.ScaleConfigs;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Device;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Linq;
using System.Windows.Forms;
using UiBinder;
using ControllerLib.Business.Enum;

namespace AutoScale.Forms.ScaleConfig
{
    [Export(typeof(ComponentParts.IFormManageCompose)), ExportMetadata("name", "MI0519")]
    public class frm_ChannelSwitchEnable : FormSystem.frmTemp
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabHostScale = new System.Windows.Forms.TabPage();
            this.HostScalepanel = new System.Windows.Forms.Panel();
            this.tabDeputyScale = new System.Windows.Forms.TabPage();
            this.DeputyScalepanel = new System.Windows.Forms.Panel();
            this.tabPresses = new System.Windows.Forms.TabPage();
            this.PressesPanel = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabHostScale.SuspendLayout();
            this.tabDeputyScale.SuspendLayout();
            this.tabPresses.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tabControl1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 25);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(532, 607);
            this.panel1.TabIndex = 5;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabHostScale);
            this.tabControl1.Controls.Add(this.tabDeputyScale);
            this.tabControl1.Controls.Add(this.tabPresses);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(532, 607);
            this.tabControl1.TabIndex = 2;
            // 
            // tabHostScale
            // 
            this.tabHostScale.Controls.Add(this.HostScalepanel);
            this.tabHostScale.Location = new System.Drawing.Point(4, 22);
            this.tabHostScale.Name = "tabHostScale";
            this.tabHostScale.Padding = new System.Windows.Forms.Padding(3);
            this.tabHostScale.Size = new System.Drawing.Size(524, 581);
            this.tabHostScale.TabIndex = 0;
            this.tabHostScale.Text = "主磅";
            this.tabHostScale.UseVisualStyleBackColor = true;
            // 
            // HostScalepanel
            // 
            this.HostScalepanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.HostScalepanel.Location = new System.Drawing.Point(3, 3);
            this.HostScalepanel.Name = "HostScalepanel";
            this.HostScalepanel.Size = new System.Drawing.Size(518, 575);
            this.HostScalepanel.TabIndex = 0;
            // 
            // tabDeputyScale
            // 
            this.tabDeputyScale.Controls.Add(this.DeputyScalepanel);
            this.tabDeputyScale.Location = new System.Drawing.Point(4, 22);
            this.tabDeputyScale.Name = "tabDeputyScale";
            this.tabDeputyScale.Padding = new System.Windows.Forms.Padding(3);
            this.tabDeputyScale.Size = new System.Drawing.Size(524, 581);
            this.tabDeputyScale.TabIndex = 1;
            this.tabDeputyScale.Text = "副磅";
            this.tabDeputyScale.UseVisualStyleBackColor = true;
            // 
            // DeputyScalepanel
            // 
            this.DeputyScalepanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DeputyScalepanel.Location = new System.Drawing.Point(3, 3);
            this.DeputyScalepanel.Name = "DeputyScalepanel";
            this.DeputyScalepanel.Size = new System.Drawing.Size(518, 575);
            this.DeputyScalepanel.TabIndex = 0;
            // 
            // tabPresses
            // 
            this.tabPresses.Controls.Add(this.PressesPanel);
            this.tabPresses.Location = new System.Drawing.Point(4, 22);
            this.tabPresses.Name = "tabPresses";
            this.tabPresses.Size = new System.Drawing.Size(524, 581);
            this.tabPresses.TabIndex = 2;
            this.tabPresses.Text = "压力计";
            this.tabPresses.UseVisualStyleBackColor = true;
            // 
            // PressesPanel
            // 
            this.PressesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PressesPanel.Location = new System.Drawing.Point(0, 0);
            this.PressesPanel.Name = "PressesPanel";
            this.PressesPanel.Size = new System.Drawing.Size(524, 581);
            this.PressesPanel.TabIndex = 0;
            // 
            // frm_ChannelSwitchEnable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(532, 632);
            this.Controls.Add(this.panel1);
            this.MinimizeBox = false;
            this.Name = "frm_ChannelSwitchEnable";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "管道是否使用开关到位/压力计";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frm_ChannelSwitchEnable_FormClosing);
            this.Load += new System.EventHandler(this.frm_ChannelSwitchEnable_Load);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.panel1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabHostScale.ResumeLayout(false);
            this.tabDeputyScale.ResumeLayout(false);
            this.tabPresses.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabHostScale;
        private System.Windows.Forms.Panel HostScalepanel;
        private System.Windows.Forms.TabPage tabDeputyScale;
        private System.Windows.Forms.Panel DeputyScalepanel;
        private System.Windows.Forms.TabPage tabPresses;
        private System.Windows.Forms.Panel PressesPanel;

        protected Opc.Ua.Reference.Client.IOpcuaSession OpcuaSession;
        public frm_ChannelSwitchEnable(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages, Opc.Ua.Reference.Client.IOpcuaConfig OPCConfig)
        {
            try
            {
                InitializeComponent();
                this.dicConfig = dicConfig;
                this.dicLanguages = dicLanguages;
                this.dicFormLanguages = dicFormLanguages;
                this.OPCConfig = OPCConfig;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Runtime);
                MessageBox.Show(ex.Message);
            }
        }
        public frm_ChannelSwitchEnable()
        {
            try
            {
                InitializeComponent();
                string[] keys = ConfigurationManager.AppSettings.AllKeys;
                foreach (string key in keys)
                    dicConfig.Add(key, ConfigurationManager.AppSettings[key]);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        private void frm_ChannelSwitchEnable_Load(object sender, EventArgs e)
        {
            try
            {
                if (dicConfig != null && dicConfig.ContainsKey("CommType"))
                {
                    int.TryParse(dicConfig["CommType"], out CommType);
                }
                OpcServer = global::AutoScale.SystemConfig.OPCServers.opcServices.Where(g => g.Name == "1" && g.CommType == CommType && g.Num == 1).FirstOrDefault();
                if (OpcServer.CommType == CommTypeEnum.WcfClient || OpcServer.CommType > CommTypeEnum.OpcuaClient)
                {
                    this.OpcuaSession = new Opc.Ua.Reference.Client.ZJSession(OPCConfig, OpcServer);
                    this.OpcuaSession.ConnectComplete += new Opc.Ua.Reference.Client.Event.ReceiveEvent.SessionEventArgs(this.OpcuaSession_ConnectComplete);
                    OpcuaSession.Create();
                }
                else
                {
                    this.OpcuaSession = new Opc.Ua.Reference.Client.OpcuaSession(OPCConfig, OpcServer, "ChannelSwitchEnable");
                    this.OpcuaSession.ConnectComplete += new Opc.Ua.Reference.Client.Event.ReceiveEvent.SessionEventArgs(this.OpcuaSession_ConnectComplete);
                    OpcuaSession.Create();
                }
                if (dicConfig != null&& dicConfig.Count>0)
                {
                    if (dicConfig.ContainsKey("ScaleType")&& dicConfig["ScaleType"]!=null)
                    {
                        if (dicConfig["ScaleType"].ToCharArray().Count()<2)
                        {
                            tabDeputyScale.Parent = null;
                        }
                        else
                        {
                            OpcServer = global::AutoScale.SystemConfig.OPCServers.opcServices.Where(g => g.Name == "1" && g.CommType == CommType && g.Num == 2).FirstOrDefault();
                            UCChannelSwitchEnable deputyScale = new UCChannelSwitchEnable(this.OpcuaSession, OpcServer, dicConfig, dicLanguages, "2");
                            deputyScale.Dock = DockStyle.Fill;
                            DeputyScalepanel.Controls.Add(deputyScale);
                        }
                    }
                }
                OpcServer = global::AutoScale.SystemConfig.OPCServers.opcServices.Where(g => g.Name == "1" && g.CommType == CommType && g.Num == 1).FirstOrDefault();
                UCChannelSwitchEnable hostScale = new UCChannelSwitchEnable(this.OpcuaSession, OpcServer, dicConfig, dicLanguages, "1");
                hostScale.Dock = DockStyle.Fill;
                HostScalepanel.Controls.Add(hostScale);

                OpcServer = global::AutoScale.SystemConfig.OPCServers.opcServices.Where(g => g.Name == "1" && g.CommType == CommType&&g.Num==100).FirstOrDefault();
                UCDeviceScale ucDevice = new UCDeviceScale(this.OpcuaSession, OpcServer, dicConfig, dicLanguages, 4);
                ucDevice.Dock = DockStyle.Fill;
                PressesPanel.Controls.Add(ucDevice);
            }
            catch (Exception)
            {
                throw;
            }
        }
        private IOpcuaConfig OPCConfig { get; set; }
        /// <summary>
        /// OPC通讯方式
        /// </summary>
        private int CommType = 0;
        /// <summary>
        /// 服务器
        /// </summary>
        protected Server OpcServer { get; set; }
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

        private void GetParameter(string name)
        {
            try
            {
                switch (name)
                {
                    case "tabHostScale":
                        if (HostScalepanel.Controls.Count>0)
                        {
                            UCTemp uc = (UCTemp)HostScalepanel.Controls[0];
                            uc.OnRefresh();
                        }

                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Runtime);
            }
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void frm_ChannelSwitchEnable_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (this.OpcuaSession != null)
                {
                    this.OpcuaSession.Dispose();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
