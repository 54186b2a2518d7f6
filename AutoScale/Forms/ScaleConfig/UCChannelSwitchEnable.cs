/*
 * Lists the boolean items of the OPC UA group named "ChannelSwitchEnable" in a checkbox grid,
 * writes edited values back to the server, and saves or restores them through XML files. The
 * parameterized constructor stores the session, server and config, then InitOpcGroup builds the
 * database helper, creates the group, hooks its read and write completions and calls LoadData.
 * LoadData binds copies of the items and starts a read, whose completion updates those copies by
 * ClientHandle. A write completion starts another read, so the grid ends up showing what the
 * server reports. The menu handlers either save the grid, or load it from the set-value or default
 * file, then write.
 */
using Common;
using ControllerDAL;
using Opc.Ua.Reference.Client.Device;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace AutoScale.Forms.ScaleConfig
{
    public partial class UCChannelSwitchEnable : UCTemp
    {

        private Opc.Ua.Reference.Client.IOpcuaSession OpcuaSession;

        protected Opc.Ua.Reference.Client.Device.Server OpcServer { get; set; }

        protected Opc.Ua.Reference.Client.IOpcuaGroup OpcGroup { get; set; }

        protected Dictionary<string, string> dicConfig = new Dictionary<string, string>();
        protected Dictionary<string, Hashtable> dicLanguages = new Dictionary<string, Hashtable>();
        D_AppConfig d_AppConfig;
        /// <summary>
        /// Holds new Item objects copied from OpcGroup.Items, so the grid edits these copies and
        /// not the items that SaveSystemParameter writes.
        /// </summary>
        private List<Item> listIOConfig = new List<Item>();
        private string ScaleFlag = "";
        public UCChannelSwitchEnable()
        {
            InitializeComponent();
        }


        /// <summary>
        /// InitOpcGroup runs last because it reads the session, server and dicConfig fields
        /// assigned just above.
        /// </summary>
        public UCChannelSwitchEnable(Opc.Ua.Reference.Client.IOpcuaSession OpcuaSession, Opc.Ua.Reference.Client.Device.Server OpcServer,

            Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, string ScaleFlag)
        {
            InitializeComponent();
            this.OpcuaSession = OpcuaSession;
            this.OpcServer = OpcServer;
            this.dicConfig = dicConfig;
            this.dicLanguages = dicLanguages;

            this.ScaleFlag = ScaleFlag;
            InitOpcGroup();

        }

        private void InitOpcGroup()
        {
            try
            {
                if (dicConfig != null && dicConfig.Count > 0)
                {
                    // The connection setting is a format string: {0} receives DBIP and {1}
                    // receives 15. When either key is absent or null, the parameterless
                    // D_AppConfig is used instead.
                    if (dicConfig.ContainsKey("connstring") && dicConfig.ContainsKey("DBIP") && dicConfig["connstring"] != null && dicConfig["DBIP"] != null)
                    {
                        d_AppConfig = new D_AppConfig(string.Format(dicConfig["connstring"], dicConfig["DBIP"], 15));//数据库操作
                    }
                    else
                    {
                        d_AppConfig = new D_AppConfig(); ;
                    }
                }
                if (OpcServer != null)
                {
                    // Only the first group with this name is used; if none exists or it has no
                    // item list, OpcGroup stays unset and nothing is loaded.
                    Opc.Ua.Reference.Client.Device.Group OpcGroupTemp = OpcServer.Groups.Where(n => n.Name == "ChannelSwitchEnable").FirstOrDefault();
                    if (OpcGroupTemp != null && OpcGroupTemp.Items != null)
                    {
                        OpcGroup = OpcuaSession.CreateGroup(OpcGroupTemp);
                        // Handlers are attached before LoadData because LoadData starts the first
                        // async read.
                        OpcGroup.AsyncReadComplete += OpcGroup_AsyncReadComplete;
                        OpcGroup.AsyncWriteComplete += OpcGroup_AsyncWriteComplete;
                        LoadData();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }



        private void LoadData()
        {
            try
            {

                if (OpcGroup.Items == null) return;

                listIOConfig.Clear();

                foreach (Opc.Ua.Reference.Client.Device.Item item in OpcGroup.Items)
                {

                    Opc.Ua.Reference.Client.Device.Item itemTemp = new Opc.Ua.Reference.Client.Device.Item();
                    itemTemp.Path = item.Path;
                    itemTemp.NodeId = item.NodeId;
                    itemTemp.LanguageCode = item.LanguageCode;
                    itemTemp.Name = item.Name;
                    itemTemp.SamplingInterval = item.SamplingInterval;
                    itemTemp.ServerHandle = item.ServerHandle;
                    itemTemp.Type = item.Type;
                    itemTemp.Byte = item.Byte;
                    itemTemp.ClientHandle = item.ClientHandle;
                    itemTemp.DecimalDigit = item.DecimalDigit;
                    itemTemp.Description = item.Description;
                    // A null value shows as unchecked; any non-bool value fails the cast and ends
                    // the whole load in the catch below.
                    itemTemp.Value = item.Value != null ? (bool)item.Value : false;
                    listIOConfig.Add(itemTemp);
                }
                // Binding before the read shows the rows at once; live values arrive later through
                // OpcGroup_AsyncReadComplete.
                SetDgvDataSource(listIOConfig);
                OnRefresh();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.Error);
            }
        }



        public override void OnRefresh()
        {
            try
            {

                List<Opc.Ua.Reference.Client.Device.Item> readItems = OpcGroup.Items;
                // Requests every item in the group; the reply comes back through
                // OpcGroup_AsyncReadComplete, which is why SetDgvDataSource checks InvokeRequired.
                OpcGroup.AsyncRead(readItems.ToArray(), 0);
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.Error);
            }
        }

        private void OpcGroup_AsyncReadComplete(Opc.Ua.Reference.Client.Device.Item[] ItemValues, object requestHandle)
        {
            try
            {
                // Rows are matched by ClientHandle. A row missing from the reply, or whose item
                // failed, keeps its previous value.
                if (ItemValues != null && ItemValues.Where(v => v.ResultID).Count() > 0)
                {
                    foreach (var item in listIOConfig)
                    {
                        foreach (var child in ItemValues)
                        {
                            if (item.ClientHandle == child.ClientHandle)
                            {
                                if (child.ResultID) item.Value = (bool)child.Value;
                                break;
                            }
                        }
                    }
                    // Rebinding gives the grid a fresh array of the same Item objects, so the
                    // values changed in the loop become visible.
                    SetDgvDataSource(listIOConfig);
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.Error);
            }
        }


        delegate void dgvDelegate(List<Item> listConfig);//跨线程设置数据
        private void SetDgvDataSource(List<Item> listConfig)
        {
            try
            {
                // An empty list leaves the grid's previous binding in place.
                if (listConfig.Count > 0)
                {
                    if (dgv.InvokeRequired)
                    {
                        // Invoke runs this same method on the grid's UI thread and waits for it;
                        // there InvokeRequired is false, so the else branch binds.
                        dgv.Invoke(new dgvDelegate(SetDgvDataSource), new object[] { listConfig });
                    }
                    else
                    {
                        // Turning off generated columns keeps only the designer columns, which
                        // pick properties by DataPropertyName (ClientHandle, Description, Value).
                        dgv.AutoGenerateColumns = false;
                        dgv.DataSource = listConfig.ToArray();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #region 右键菜单--保存
        private void tsmiSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Validate commits a checkbox still being edited so its value is included in the
                // write and the XML.
                this.Validate();
                SaveSystemParameter();
                // The write is requested before the grid is saved to XML under ScaleFlag; because
                // SaveSystemParameter logs its own errors, the XML save still runs if the write
                // step fails.
                d_AppConfig.WriteDtToXml(ScaleFlag, Mtd.FilePathSwitchParameters, dgv);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        #endregion


        #region 保存系统配置参数
        private void SaveSystemParameter()
        {
            try
            {
                dgv.EndEdit();
                // These are the group's own items, not the listIOConfig copies, so the grid values
                // are set directly on what gets written.
                var writeItems = OpcGroup.Items;
                foreach (DataGridViewRow item in dgv.Rows)
                {
                    foreach (var child in writeItems)
                    {
                        // Each grid row is matched to items by the hidden ClientHandle column; a
                        // row's IOValue text must parse as True or False.
                        if (child.ClientHandle == (int)item.Cells["ClientHandle"].Value)
                        {
                            child.Value = bool.Parse(item.Cells["IOValue"].Value.ToString());
                        }
                    }

                }
                // Every item in the group is written, changed or not; the write completion then
                // rereads them all.
                if (writeItems.Count > 0)
                {
                    OpcGroup.AsyncWrite(writeItems.ToArray(), 0);
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.Error);
            }

        }
        #endregion

        #region OPC写异步

        private void OpcGroup_AsyncWriteComplete(Opc.Ua.Reference.Client.Device.Item[] ItemValues, object requestHandle)
        {
            try
            {
                // Rereading after a write makes the grid show the values the server accepted
                // instead of the edited ones.
                OnRefresh();
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.Error);
            }
        }
        #endregion

        #region 右键菜单--复归设定值
        private void btnReSet_Click(object sender, EventArgs e)
        {
            try
            {
                this.Validate();
                // The grid is filled from the saved set-value file for ScaleFlag, then EndEdit and
                // SaveSystemParameter push those values to the server.
                d_AppConfig.ReadXmlTodgv(ScaleFlag, Mtd.FilePathSwitchParameters, dgv);
                dgv.EndEdit();
                SaveSystemParameter();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        #endregion
        #region 右键菜单--复归默认值
        private void btnSetDefault_Click(object sender, EventArgs e)
        {
            try
            {
                this.Validate();
                // Same sequence as btnReSet_Click, but it reads from the default-parameter file.
                d_AppConfig.ReadXmlTodgv(ScaleFlag, Mtd.FilePathDefaultSwitchParameters, dgv);
                dgv.EndEdit();
                SaveSystemParameter();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }
        #endregion

    }
}
