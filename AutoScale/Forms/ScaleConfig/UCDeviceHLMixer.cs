/*
 * Shows the OPC UA group named "ScaleParameter" as an editable grid of scaled values and writes
 * edits back to the device. The full constructor stores the session, server and dictionaries, then
 * InitOpcGroup sets the language, builds the config store, creates the group, hooks both
 * completion events and calls LoadData. LoadData copies the group items into listIOConfig, binds
 * the grid and starts an async read. The read completion rescales raw integers into listIOConfig
 * and rebinds the grid. Save, reset and default all end in SaveSystemParameter, which writes the
 * whole group; the write completion starts a new read, so the grid shows what the device holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Common;
using FrmTemp;
using ControllerDAL;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Device;
using Opc.Ua.Reference.Client.Event;

namespace AutoScale.Forms.ScaleConfig
{
    public partial class UCDeviceHLMixer : UCTemp
    {
        /// <summary>
        /// Used only by InitOpcGroup to create the group; the parameterless constructor leaves it
        /// and OpcGroup null.
        /// </summary>
        private IOpcuaSession OpcuaSession = null;

        protected Server OpcServer { get; set; }

        protected IOpcuaGroup OpcGroup { get; set; }

        private D_AppConfig d_AppConfig;

        //系统设定 常规
        protected Dictionary<string, string> dicConfig = new Dictionary<string, string>();

        //系统设定 语言
        protected Dictionary<string, Hashtable> dicLanguages = new Dictionary<string, Hashtable>();

        /// <summary>
        /// Local copies of the group items whose Value holds the scaled double shown in the grid,
        /// not the raw device integer.
        /// </summary>
        private List<Item> listIOConfig = new List<Item>();

        /// <summary>
        /// Key for this control's section in the XML parameter files; read only by the button
        /// handlers, so setting it after InitOpcGroup in the constructor is enough.
        /// </summary>
        private int HMixerNo = 20;

        /// <summary>
        /// Lets SetDgvDataSource re-invoke itself on the UI thread.
        /// </summary>
        private delegate void dgvDelegate(List<Item> listConfig);

        public UCDeviceHLMixer()
        {
            InitializeComponent();
        }

        public UCDeviceHLMixer(IOpcuaSession OpcuaSession,Server OpcServer, Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages,int HMixerNo)
        {
            InitializeComponent();
            this.OpcuaSession = OpcuaSession;
            this.OpcServer = OpcServer;
            this.dicConfig = dicConfig;
            this.dicLanguages = dicLanguages;
            InitOpcGroup();
            this.HMixerNo = HMixerNo;
        }

        private void InitOpcGroup()
        {
            try
            {
                SetLanguage();
                // The DBIP value and 15 are substituted into the connstring format as {0} and {1};
                // without both keys the default D_AppConfig is used.
                if (dicConfig.ContainsKey("connstring") && dicConfig.ContainsKey("DBIP"))
                {
                    d_AppConfig = new D_AppConfig(string.Format(dicConfig["connstring"], dicConfig["DBIP"], 15));
                }
                else
                {
                    d_AppConfig = new D_AppConfig();
                }

                if (OpcServer != null)
                {
                    // If no group has this name, or it has no items, OpcGroup stays null and
                    // nothing is loaded.
                    var group = OpcServer.Groups.Where(n => n.Name == "ScaleParameter").FirstOrDefault();

                    if (group != null && group.Items != null)
                    {
                        //在此控制是否采用异步读写组工作，所以此处暂未添加同步读取方法
                        OpcGroup = OpcuaSession.CreateGroup(group);
                        // Handlers are attached before LoadData because LoadData ends with
                        // OnRefresh, whose async read reports through them.
                        OpcGroup.AsyncReadComplete += new ReceiveEvent.AsyncReadCompleteEventHandler(OpcGroup_AsyncReadComplete);
                        OpcGroup.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(OpcGroup_AsyncWriteComplete);

                        //加载并刷新全部数据
                        LoadData();
                    }
                }
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.EnErrFile);
            }
        }

        private void LoadData()
        {
            try
            {
                if (OpcGroup.Items == null)
                    return;

                listIOConfig.Clear();

                foreach (var item in OpcGroup.Items)
                {
                    Item itemTemp = new Item();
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
                    // The grid's first visible column shows this translated text, not the item
                    // name.
                    itemTemp.Description = Mtd.LanguageTips(item.LanguageCode, item.Description);
                    if (item.Value != null)
                    {
                        // Byte 2 items are read as Int32, others as Int16, then divided by
                        // 10^DecimalDigit: raw 1234 with DecimalDigit 2 shows as 12.34. A null
                        // value shows as 0.
                        if (item.Byte == 2)
                            itemTemp.Value = Convert.ToDouble(Convert.ToInt32(item.Value)) / Math.Pow(10, item.DecimalDigit);
                        else
                            itemTemp.Value = Convert.ToDouble(Convert.ToInt16(item.Value)) / Math.Pow(10,item.DecimalDigit);
                    }
                    else
                    {
                        itemTemp.Value = 0;
                    }
                    listIOConfig.Add(itemTemp);
                }
                // Binding here shows the values held in the group until the read below returns
                // fresher ones.
                SetDgvDataSource(listIOConfig);
                OnRefresh();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.EnErrFile);
            }
        }

        public override void OnRefresh()
        {
            try
            {
                //在此控制是否采用异步读写组工作，所以此处暂未添加同步读取方法
                var items = OpcGroup.Items;
                // Reads every item in the group; the 0 request handle is ignored by the completion
                // handler.
                OpcGroup.AsyncRead(items.ToArray(), 0);
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.EnErrFile);
            }
        }

        private void OpcGroup_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // If any item reports ResultID false, the whole batch is dropped and the grid
                // keeps its previous values.
                if (ItemValues != null && ItemValues.Where(v => v.ResultID == false).Count() == 0)
                {
                    foreach (var configItem in listIOConfig)
                    {
                        foreach (var item in ItemValues)
                        {
                            // Items are matched by ClientHandle; the width comes from the returned
                            // item, while DecimalDigit comes from the local copy.
                            if (configItem.ClientHandle == item.ClientHandle)
                            {
                                if (item.Byte == 2)
                                    configItem.Value = Convert.ToDouble(Convert.ToInt32(item.Value)) / Math.Pow(10, configItem.DecimalDigit);
                                else
                                    configItem.Value = Convert.ToDouble(Convert.ToInt16(item.Value)) / Math.Pow(10, configItem.DecimalDigit);
                                break;
                            }
                        }
                    }
                    SetDgvDataSource(listIOConfig);
                }

            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.EnErrFile);
            }
        }


        private void SetDgvDataSource(List<Item> listConfig)
        {
            try
            {
                // An empty list leaves the existing binding untouched.
                if (listConfig.Count <= 0)  return;
                // Completion events may arrive off the UI thread; Invoke blocks until the UI
                // thread has rebound the grid.
                if (dgv.InvokeRequired)
                    dgv.Invoke(new dgvDelegate(SetDgvDataSource), listConfig);
                else
                {
                    // Only the designer columns are shown, each bound through its
                    // DataPropertyName.
                    dgv.AutoGenerateColumns = false;
                    // A new array each time gives the grid a new DataSource, so it rebinds and
                    // shows the updated values.
                    dgv.DataSource = listConfig.ToArray();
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
                // Commits a pending cell edit first, so dgv_CellValidated rounds it before it is
                // read.
                this.Validate();
                // The file is written only when SaveSystemParameter accepted the values and sent
                // them; otherwise it has shown the error.
                if (SaveSystemParameter())
                    d_AppConfig.WriteDtToXml (HMixerNo.ToString(), Mtd.FilePathDeviceParameters, dgv);
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.EnErrFile);
            }
        }

        private bool SaveSystemParameter()
        {
            try
            {
                // Ends any edit still open, so the cell values read below are the committed ones.
                dgv.EndEdit();
                var items = OpcGroup.Items;
                foreach (DataGridViewRow row in dgv.Rows)
                {
                    foreach (var item in items)
                    {
                        // The hidden ClientHandle column ties each row to its group item; an item
                        // with no matching row keeps its current value.
                        if (item.ClientHandle == (int)row.Cells["ClientHandle"].Value)
                        {
                            // Scaling is reversed and floored: 12.345 with DecimalDigit 2 becomes
                            // 1234, and -1.5 with 0 digits becomes -2. Parsing uses the current
                            // culture, and a value out of Int16 or Int32 range throws, so nothing
                            // is written and the error is shown.
                            if (item.Byte == 2)
                                item.Value = Convert.ToInt32(Math.Floor(Convert.ToDecimal(double.Parse(row.Cells["IOValue"].Value == null ? "0" : row.Cells["IOValue"].Value.ToString())) * (decimal)Math.Pow(10, item.DecimalDigit)));
                            else
                                item.Value = Convert.ToInt16(Math.Floor(Convert.ToDecimal(double.Parse(row.Cells["IOValue"].Value == null ? "0" : row.Cells["IOValue"].Value.ToString())) * (decimal)Math.Pow(10, item.DecimalDigit)));

                        }
                    }
                }

                // With an empty group nothing is sent, yet true is still returned, so
                // btnSave_Click still writes the XML.
                if (items.Count > 0)
                {
                    // Every items in the group is written, not only the changed rows.
                    OpcGroup.AsyncWrite(items.ToArray(), 0);
                }
                return true;
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
                Log.GetIns().WriteErrorLog(exp, Log.LogType.EnErrFile);
                return false;
            }
        }

        private void btnReSet_Click(object sender, EventArgs e)
        {
            try
            {
                this.Validate();
                // Fills the grid from the values last saved for this HMixerNo, then sends them to
                // the device; the XML file itself is not rewritten.
                d_AppConfig.ReadXmlTodgv(HMixerNo.ToString(), Mtd.FilePathDeviceParameters, dgv);
                dgv.EndEdit();
                SaveSystemParameter();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.EnErrFile);
            }
        }

        private void btnSetDefault_Click(object sender, EventArgs e)
        {
            try
            {
                this.Validate();
                // Same as reset, but the values come from the default configuration file.
                d_AppConfig.ReadXmlTodgv(HMixerNo.ToString(), Mtd.FilePathDefaultScaleConfig, dgv);
                dgv.EndEdit();
                SaveSystemParameter();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.EnErrFile);
            }
        }

        private void OpcGroup_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // Re-reads the group so the grid reflects what the device accepted.
                OnRefresh();
            }
            catch (Exception exp)
            {
                Log.GetIns().WriteErrorLog(exp, Log.LogType.EnErrFile);
            }
        }

        private void dgv_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Handling this event shows only the exception message when a bound cell value cannot
            // be committed.
            MessageBox.Show(e.Exception.Message);
        }

        private void dgv_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Rows without a DecimalDigit value are left unrounded.
                if (dgv.Rows[e.RowIndex].Cells["DecimalDigit"].Value == null)
                    return;
                int digit = int.Parse(dgv.Rows[e.RowIndex].Cells["DecimalDigit"].Value.ToString());

                // Rounds to DecimalDigit places with Math.Round's default midpoint-to-even rule:
                // 2.345 with 2 digits becomes 2.34, and an empty cell becomes 0. Text that is not
                // a number raises a message box.
                dgv.Rows[e.RowIndex].Cells["IOValue"].Value = (dgv.Rows[e.RowIndex].Cells["IOValue"].Value == null) ? 0 : Math.Round(decimal.Parse(dgv.Rows[e.RowIndex].Cells["IOValue"].Value.ToString()), digit);
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message);
                Log.GetIns().WriteErrorLog(exp, Log.LogType.EnErrFile);
            }
        }

        /// <summary>
        /// 设置语言
        /// </summary>
        public void SetLanguage()
        {
            // The list starts empty, so the mapping file is read on every call.
            List<WordLangMappingModel> listMapping = new List<WordLangMappingModel>();
            PublicFrmTemp publicFrmTemp = new PublicFrmTemp();
            if (listMapping.Count <= 0) listMapping = LoadFormWordMapping();
            // The shared language table is filled from this control's dictionary only when it is
            // still empty.
            if (Mtd.dicLanguages.Count <= 0) Mtd.dicLanguages = dicLanguages;
            publicFrmTemp.SetFormLanguage(this, Mtd.Language, listMapping, Mtd.dicLanguages);
        }

        /// <summary>
        /// 加载窗体词条对应关系
        /// </summary>
        /// <returns></returns>
        public List<WordLangMappingModel> LoadFormWordMapping()
        {
            List<WordLangMappingModel> listwlm = new List<WordLangMappingModel>();
            WordLangMappingModel wlm;
            try
            {
                string filepath = Mtd.WordLangMapping;
                if (System.IO.File.Exists(filepath))
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    // No external resources referenced by the file are resolved while loading.
                    xmlDocument.XmlResolver = null;
                    xmlDocument.Load(filepath);
                    // Expects Root, then form nodes with a Name attribute, then control nodes with
                    // ControlName and WordCode; a missing node or attribute throws, is logged, and
                    // the entries read so far are returned.
                    XmlNode root = xmlDocument.SelectSingleNode("Root");
                    listwlm.Clear();
                    foreach (XmlNode node in root.ChildNodes)
                    {
                        foreach (XmlNode nodeChild in node.ChildNodes)
                        {
                            wlm = new WordLangMappingModel();
                            wlm.FormName = node.Attributes["Name"].Value;
                            wlm.ControlName = nodeChild.Attributes["ControlName"].Value;
                            wlm.WordCode = nodeChild.Attributes["WordCode"].Value;
                            listwlm.Add(wlm);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.GetIns().WriteErrorLog(e, Log.LogType.EnErrFile);
            }
            // A missing file yields an empty list, leaving the control's text unchanged by the
            // mapping.
            return listwlm;
        }
    }
}
