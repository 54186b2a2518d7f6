/*
 * Shows one OPC group of on/off settings in a grid and writes the user's edits back to the device.
 * On Load, the form picks the server entry with Num 100 for the configured communication type and
 * opens a session. When the session connects, it builds the "BlowDownParameter" group, binds a
 * copy of its items to the grid and starts an async read. Read results are copied into that copy
 * by ClientHandle, and the grid is rebound. Saving copies the checkbox cells into the group's own
 * items and sends an async write, whose completion triggers a fresh load; the session is disposed
 * when the form closes.
 */
using Common;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Device;
using Opc.Ua.Reference.Client.Event;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using ControllerLib.Business.Enum;

namespace AutoScale.Forms.ScaleConfig
{
    /// <summary>
    /// The form is exported as an IFormManageCompose part with the metadata name "MI0511", so MEF
    /// composition finds it under that key.
    /// </summary>
    [Export(typeof(ComponentParts.IFormManageCompose)), ExportMetadata("name", "MI0511")]
    public class frm_BlowDownParameterSetting : FormSystem.frmTemp
    {
        /// <summary>
        /// Created in the Load handler and disposed in FormClosing; every OPC call in this form
        /// goes through it.
        /// </summary>
        protected Opc.Ua.Reference.Client.IOpcuaSession OpcuaSession;
        /// <summary>
        /// OPCConfig must be supplied here, because the Load handler hands it to the session
        /// constructor.
        /// </summary>
        public frm_BlowDownParameterSetting(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages, Opc.Ua.Reference.Client.IOpcuaConfig OPCConfig)
        {
            try
            {
                InitializeComponent();
                this.dicConfig = dicConfig;
                this.dicLanguages = dicLanguages;
                this.dicFormLanguages = dicFormLanguages;
                this.OPCConfig = OPCConfig;
                SetFormSize();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Runtime);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Fills dicConfig from appSettings; OPCConfig stays unset on this path, and any exception
        /// from the loop is only shown in a message box.
        /// </summary>
        public frm_BlowDownParameterSetting()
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
        private void frm_BlowDownParameterSetting_Load(object sender, EventArgs e)
        {
            try
            {
                setForm();
                // If the key is missing, CommType keeps its default of 0; if the text doesn't
                // parse, TryParse sets it to 0.
                if (dicConfig != null && dicConfig.ContainsKey("CommType"))
                {
                    int.TryParse(dicConfig["CommType"], out CommType);
                }
                // Without a matching entry, OpcServer is null, the CommType test below throws into
                // the catch, and no session is created.
                OpcServer = global::AutoScale.SystemConfig.OPCServers.opcServices.Where(g => g.Name == "1" && g.CommType == CommType && g.Num == 100).FirstOrDefault();
                // WcfClient, or any kind ordered after OpcuaClient, uses ZJSession; the rest use
                // OpcuaSession with "BlowDownParameter" as session name. In both branches the
                // handler is attached before Create, so the connect callback is not missed.
                if (OpcServer.CommType == CommTypeEnum.WcfClient || OpcServer.CommType > CommTypeEnum.OpcuaClient)
                {
                    this.OpcuaSession = new Opc.Ua.Reference.Client.ZJSession(OPCConfig, OpcServer);
                    this.OpcuaSession.ConnectComplete += new Opc.Ua.Reference.Client.Event.ReceiveEvent.SessionEventArgs(this.OpcuaSession_ConnectComplete);
                    OpcuaSession.Create();
                }
                else
                {
                    this.OpcuaSession = new Opc.Ua.Reference.Client.OpcuaSession(OPCConfig, OpcServer, "BlowDownParameter");
                    this.OpcuaSession.ConnectComplete += new Opc.Ua.Reference.Client.Event.ReceiveEvent.SessionEventArgs(this.OpcuaSession_ConnectComplete);
                    OpcuaSession.Create();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Runtime);
            }
        }
        private IOpcuaConfig OPCConfig { get; set; }
        private int CommType = 0;
        /// <summary>
        /// The server entry chosen in Load; its Groups list supplies the group definition.
        /// </summary>
        protected Server OpcServer { get; set; }
        /// <summary>
        /// Set only once a connection completes; LoadData and SaveSystemParameter read it.
        /// </summary>
        protected Opc.Ua.Reference.Client.IOpcuaGroup OpcGroup { get; set; }
        /// <summary>
        /// Status is not checked, and the group is built only when the server entry defines a
        /// "BlowDownParameter" group with a non-null item list.
        /// </summary>
        private void OpcuaSession_ConnectComplete(bool Status)
        {
            try
            {
                if (OpcServer != null)
                {
                    Opc.Ua.Reference.Client.Device.Group group = OpcServer.Groups.Where(n => n.Name == "BlowDownParameter").FirstOrDefault();

                    if (group != null && group.Items != null)
                    {
                        OpcGroup = OpcuaSession.CreateGroup(group);
                        OpcGroup.AsyncReadComplete += new Opc.Ua.Reference.Client.Event.ReceiveEvent.AsyncReadCompleteEventHandler(OpcGroup_AsyncReadComplete);
                        OpcGroup.AsyncWriteComplete += new Opc.Ua.Reference.Client.Event.ReceiveEvent.AsyncWriteCompleteEventHandler(OpcGroup_AsyncWriteComplete);
                        LoadData("BlowDownParameter");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        /// <summary>
        /// A separate copy of the group items that is bound to the grid, so read results update the
        /// display without touching OpcGroup.Items.
        /// </summary>
        private List<Item> listIOConfig = new List<Item>();
        private void LoadData(string GroupName)
        {
            try
            {
                switch (GroupName)
                {
                    case "BlowDownParameter":
                        // A group with no items leaves the grid unbound and starts no read.
                        if (OpcGroup.Items == null) return;
                        listIOConfig.Clear();
                        foreach (var item in OpcGroup.Items)
                        {
                            // Value becomes false when the device value is null; a non-bool value
                            // throws InvalidCastException, which is only logged, leaving the grid
                            // unbound.
                            Item itemTemp = new Item
                            {
                                Path = item.Path,
                                NodeId = item.NodeId,
                                LanguageCode = item.LanguageCode,
                                Name = item.Name,
                                SamplingInterval = item.SamplingInterval,
                                ServerHandle = item.ServerHandle,
                                Type = item.Type,
                                Byte = item.Byte,
                                ClientHandle = item.ClientHandle,
                                DecimalDigit = item.DecimalDigit,
                                Description = LanguageTips(item.LanguageCode, item.Description), // 根据OPC变量的Code取对应的语言，如果没有则读取下位机名称
                                Value = item.Value != null ? (bool)item.Value : false,
                            };
                            listIOConfig.Add(itemTemp);
                        }
                        // The grid first shows the values held in the group items; the async read
                        // below then refreshes them.
                        SetDgvDataSource(listIOConfig, "BlowDownParameter");
                        List<Item> items = OpcGroup.Items;
                        OpcGroup.AsyncRead(items.ToArray(), 0);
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

        /// <summary>
        /// All or nothing: if any item reports ResultID false, nothing is copied. For example, with
        /// three items and one failed read, the grid keeps its old values.
        /// </summary>
        private void OpcGroup_AsyncReadComplete(Opc.Ua.Reference.Client.Device.Item[] ItemValues, object requestHandle)
        {
            try
            {
                if (ItemValues != null && ItemValues.Where(v => v.ResultID == false).Count() == 0)
                {
                    foreach (Item item in listIOConfig)
                    {
                        // Items are matched by ClientHandle; a list entry with no matching result
                        // keeps its previous value.
                        foreach (Item itemValue in ItemValues)
                        {
                            if (item.ClientHandle == itemValue.ClientHandle)
                            {
                                item.Value = itemValue.Value;
                                break;
                            }
                        }
                    }
                    SetDgvDataSource(listIOConfig, "BlowDownParameter");
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Runtime);
            }
        }
        private delegate void dgvDelegate(List<Item> listConfig, string groupName);
        /// <summary>
        /// Invoked from OPC callbacks that may arrive off the UI thread, so it re-enters itself
        /// through dgv.Invoke. An empty list leaves the current DataSource in place.
        /// </summary>
        private void SetDgvDataSource(List<Item> listConfig, string groupName)
        {
            try
            {
                if (listConfig.Count > 0)
                    switch (groupName)
                    {
                        case "BlowDownParameter":
                            if (this.dgv.InvokeRequired)
                            {
                                this.dgv.Invoke(new dgvDelegate(SetDgvDataSource), listConfig, groupName);
                            }
                            else
                            {
                                this.dgv.AutoGenerateColumns = false;
                                // AutoGenerateColumns is off, so only the designer columns appear:
                                // Description, Value, and the hidden ClientHandle.
                                this.dgv.DataSource = listConfig.ToArray();
                            }
                            break;
                        default:
                            break;
                    }
            }
            catch (Exception)
            {
                throw;
            }
        }
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Validate commits the edit of the focused cell before the values are read. Only
                // the "tabBlowDown" tab name has a save branch.
                this.Validate();
                SaveSystemParameter(tabControl1.SelectedTab.Name);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Runtime);
            }
        }

        private void SaveSystemParameter(string groupName)
        {
            try
            {
                switch (groupName)
                {
                    case "tabBlowDown":
                        dgv.EndEdit();
                        // Values are written into OpcGroup.Items directly, not into listIOConfig,
                        // and every item in the group is sent, changed or not.
                        List<Item> listItem = OpcGroup.Items;
                        foreach (DataGridViewRow row in dgv.Rows)
                        {
                            foreach (Item item in listItem)
                            {
                                // Rows are matched to items through the hidden ClientHandle
                                // column, so that column must stay in the grid.
                                if (item.ClientHandle == Convert.ToInt32(row.Cells["ClientHandle"].Value))
                                {
                                    // The checkbox cell text is parsed, so "True" or "False"
                                    // works; a null cell throws, and the catch shows the message.
                                    item.Value = bool.Parse(row.Cells["IOValue"].Value.ToString());
                                }
                            }
                        }
                        if (listItem.Count > 0)
                        {
                            OpcGroup.AsyncWrite(listItem.ToArray(), 0);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // A save that could not be sent (no group, or a value it can't take) is shown.
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex,Log.LogType.Runtime);
            }
        }

        private void OpcGroup_AsyncWriteComplete(Opc.Ua.Reference.Client.Device.Item[] ItemValues, object requestHandle)
        {
            try
            {
                // Runs after every write completion, whatever the result, so the grid shows what
                // the device read back rather than what was typed.
                LoadData("BlowDownParameter");
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex,Log.LogType.Runtime);
            }
        }

        private void frm_BlowDownParameterSetting_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                if (this.OpcuaSession != null)
                {
                    // Disposing the session here ends the connection this form opened in Load.
                    this.OpcuaSession.Dispose();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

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
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.cms = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiSave = new System.Windows.Forms.ToolStripMenuItem();
            this.panel2 = new System.Windows.Forms.Panel();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabBlowDown = new System.Windows.Forms.TabPage();
            this.dgv = new System.Windows.Forms.DataGridView();
            this.IOName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.IOValue = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.ClientHandle = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.cms.SuspendLayout();
            this.panel2.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabBlowDown.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).BeginInit();
            this.SuspendLayout();
            // 
            // cms
            // 
            this.cms.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiSave});
            this.cms.Name = "cms";
            this.cms.Size = new System.Drawing.Size(116, 26);
            // 
            // tsmiSave
            // 
            this.tsmiSave.Name = "tsmiSave";
            this.tsmiSave.Size = new System.Drawing.Size(115, 22);
            this.tsmiSave.Text = "存档(&S)";
            this.tsmiSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.tabControl1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 25);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(515, 362);
            this.panel2.TabIndex = 3;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabBlowDown);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(515, 362);
            this.tabControl1.TabIndex = 4;
            // 
            // tabBlowDown
            // 
            this.tabBlowDown.Controls.Add(this.dgv);
            this.tabBlowDown.Location = new System.Drawing.Point(4, 22);
            this.tabBlowDown.Name = "tabBlowDown";
            this.tabBlowDown.Padding = new System.Windows.Forms.Padding(3);
            this.tabBlowDown.Size = new System.Drawing.Size(507, 336);
            this.tabBlowDown.TabIndex = 0;
            this.tabBlowDown.Text = "排料方式";
            this.tabBlowDown.UseVisualStyleBackColor = true;
            // 
            // dgv
            // 
            this.dgv.AllowUserToAddRows = false;
            this.dgv.AllowUserToDeleteRows = false;
            this.dgv.AllowUserToResizeRows = false;
            this.dgv.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dgv.BackgroundColor = System.Drawing.Color.White;
            this.dgv.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgv.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.IOName,
            this.IOValue,
            this.ClientHandle});
            this.dgv.ContextMenuStrip = this.cms;
            this.dgv.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgv.Location = new System.Drawing.Point(3, 3);
            this.dgv.Name = "dgv";
            this.dgv.RowHeadersVisible = false;
            this.dgv.RowTemplate.Height = 23;
            this.dgv.Size = new System.Drawing.Size(501, 330);
            this.dgv.TabIndex = 1;
            // 
            // IOName
            // 
            this.IOName.DataPropertyName = "Description";
            this.IOName.HeaderText = "设置项";
            this.IOName.Name = "IOName";
            this.IOName.ReadOnly = true;
            this.IOName.Width = 249;
            // 
            // IOValue
            // 
            this.IOValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.IOValue.DataPropertyName = "Value";
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            dataGridViewCellStyle1.NullValue = false;
            this.IOValue.DefaultCellStyle = dataGridViewCellStyle1;
            this.IOValue.HeaderText = "设置值";
            this.IOValue.Name = "IOValue";
            this.IOValue.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.IOValue.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // ClientHandle
            // 
            this.ClientHandle.DataPropertyName = "ClientHandle";
            this.ClientHandle.HeaderText = "ClientHandle";
            this.ClientHandle.Name = "ClientHandle";
            this.ClientHandle.ReadOnly = true;
            this.ClientHandle.Visible = false;
            // 
            // frm_BlowDownParameterSetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(515, 387);
            this.Controls.Add(this.panel2);
            this.MinimizeBox = false;
            this.Name = "frm_BlowDownParameterSetting";
            this.ShowIcon = false;
            this.Text = "排料参数设置";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frm_BlowDownParameterSetting_FormClosing);
            this.Load += new System.EventHandler(this.frm_BlowDownParameterSetting_Load);
            this.Controls.SetChildIndex(this.panel2, 0);
            this.cms.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabBlowDown.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgv)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ContextMenuStrip cms;
        private System.Windows.Forms.ToolStripMenuItem tsmiSave;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabBlowDown;
        private System.Windows.Forms.DataGridView dgv;
        private System.Windows.Forms.DataGridViewTextBoxColumn IOName;
        /// <summary>
        /// The only editable column; its cells bind to Item.Value and are read by the save.
        /// </summary>
        private System.Windows.Forms.DataGridViewCheckBoxColumn IOValue;
        /// <summary>
        /// Hidden column bound to ClientHandle, used as the row key when saving.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn ClientHandle;
    }
}
