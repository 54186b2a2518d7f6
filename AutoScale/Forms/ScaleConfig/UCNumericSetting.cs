/*
 * A Windows Forms user control that lists one group of numeric OPC UA points in a grid, lets the
 * operator edit scaled values, and writes them back as integers. The constructor creates the group
 * through the session, hooks its read and write completions, copies its items into listIOConfig
 * and starts a read. Each read completion turns raw integers into scaled values in listIOConfig
 * and rebinds the grid. Saving validates every row, puts raw integers into the group's own items,
 * writes them, and stores the typed values as a snapshot file. The reset and default menu items
 * change only the grid, so a later save is needed to send them.
 */
using AutoScale.CommonTemp;
using Common;
using FrmTemp;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Device;
using Opc.Ua.Reference.Client.Event;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Windows.Forms;

namespace AutoScale.Forms.ScaleConfig
{
    /// <summary>
    /// 秤参数设定分页基类
    /// </summary>
    public partial class UCNumericSetting : UCTemp
    {
        #region 字段
        /// <summary>
        /// OPCUA配置对象
        /// </summary>
        private IOpcuaSession OpcuaSession;
        protected Dictionary<string, string> dicConfig = new Dictionary<string, string>();
        /// <summary>
        /// Replaced by the constructor's argument; looked up by Mtd.Language and then by a word
        /// code such as W1479. A missing word returns null from the Hashtable, so the ToString call
        /// on it throws.
        /// </summary>
        protected Dictionary<string, Hashtable> dicLanguages = new Dictionary<string, Hashtable>();
        /// <summary>
        /// Display copies of OpcGroup.Items, matched back to them by ClientHandle. Values here are
        /// scaled (12.34), while OpcGroup.Items carry raw integers (1234). The grid is bound to an
        /// array of these same objects, so cell edits land here.
        /// </summary>
        private List<Item> listIOConfig = new List<Item>();
        #endregion

        #region 属性

        /// <summary>
        /// Point definitions handed to CreateGroup; the rest of the control uses OpcGroup.Items
        /// instead.
        /// </summary>
        private List<Item> ItemValues { get; set; }

        /// <summary>
        /// OPCUA组对象
        /// </summary>
        protected IOpcuaGroup OpcGroup { get; set; }

        /// <summary>
        /// 设定参数名
        /// </summary>
        private string SettingName { get; set; }

        /// <summary>
        /// 设定参数文件路径
        /// </summary>
        private string FilePath { get; set; }
        #endregion

        #region 构造函数
        /// <summary>
        /// 无参构造函数
        /// </summary>
        public UCNumericSetting()
        {
            // Builds only the UI: no group is created, so OnRefresh just logs the resulting null
            // reference.
            InitializeComponent();
        }
        /// <summary>
        /// 带参构造函数
        /// </summary>
        /// <param name="OpcuaSession">OPCUA会话对象接口</param>
        /// <param name="SettingName">类别名</param>
        /// <param name="dicLanguages">多语言字典表</param>
        /// <param name="ItemValues">点位集合</param>
        public UCNumericSetting(IOpcuaSession OpcuaSession, List<Item> ItemValues, Dictionary<string, Hashtable> dicLanguages, string SettingName)
        {
            InitializeComponent();
            // All four arguments are stored before the path below is built and InitOpcGroup runs,
            // since both read them. With SettingName "A", the snapshot goes to the application
            // base directory plus Parameter\A\Setting.paramdb.
            this.OpcuaSession = OpcuaSession;
            this.ItemValues = ItemValues;
            this.dicLanguages = dicLanguages;
            this.SettingName = SettingName;
            //初始化参数文件路径
            FilePath = AppDomain.CurrentDomain.BaseDirectory + "Parameter\\" + SettingName;
            //初始化OPCUA组对象
            InitOpcGroup();
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// 初始化OPCUA组对象
        /// </summary>
        private void InitOpcGroup()
        {
            // If any step throws, the later steps are skipped and the error is only logged, so the
            // grid can stay empty with no reads issued.
            try
            {
                //设置界面语言
                SetLanguage();
                /*1.调用OPCUA配置对象接口创建OPCUA组对象，并给Items属性赋值*/
                OpcGroup = OpcuaSession.CreateGroup(ItemValues, SettingName);
                // Both handlers are attached before LoadData, because LoadData ends in an
                // AsyncRead whose completion must reach OpcGroup_AsyncReadComplete.
                OpcGroup.AsyncReadComplete += new ReceiveEvent.AsyncReadCompleteEventHandler(OpcGroup_AsyncReadComplete);              
                OpcGroup.AsyncWriteComplete += new ReceiveEvent.AsyncWriteCompleteEventHandler(OpcGroup_AsyncWriteComplete);
                LoadData();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 加载参数数据
        /// </summary>
        private void LoadData()
        {
            try
            {              
                // A group without an item list leaves the grid unbound and issues no read.
                if (OpcGroup.Items == null) return;               
                // Cleared first so that loading again does not duplicate rows.
                listIOConfig.Clear();
                //拷贝数据 绑定控件
                foreach (var item in OpcGroup.Items)
                {
                    // A copy is made so grid edits never touch the group's items directly; only
                    // SaveSystemParameter moves values into them.
                    var clone = new Item();
                    clone.Path = item.Path;
                    clone.NodeId = item.NodeId;
                    clone.LanguageCode = item.LanguageCode;
                    clone.Name = item.Name;
                    clone.SamplingInterval = item.SamplingInterval;
                    clone.ServerHandle = item.ServerHandle;
                    clone.Type = item.Type;
                    clone.Byte = item.Byte;
                    clone.ClientHandle = item.ClientHandle;
                    clone.MinValue = item.MinValue;
                    clone.MaxValue = item.MaxValue;
                    clone.DefaultValue = item.DefaultValue;
                    // Display text only: MinValue 0 and MaxValue 100 give "0-100", and -5 with 100
                    // gives "-5-100".
                    clone.Range = $"{item.MinValue}-{item.MaxValue}";
                    clone.DecimalDigit = item.DecimalDigit;
                    clone.Description = Mtd.LanguageTips(item.LanguageCode, item.Description);
                    // Shown as 0 until the first read completes.
                    clone.Value = 0;
                    listIOConfig.Add(clone);
                }
                // Bound before the read, so rows appear with zeros and are refreshed when
                // OpcGroup_AsyncReadComplete fires.
                SetDgvDataSource(listIOConfig);
                OnRefresh();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        public override void OnRefresh()
        {
            try
            {
                // Requests every item in the group, with request handle 0; the result arrives in
                // OpcGroup_AsyncReadComplete.
                var listItem = OpcGroup.Items;
                /*1.OPCGroup 异步读取数据*/
                OpcGroup.AsyncRead(listItem.ToArray(), 0);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 异步读取数据完成通知
        /// </summary>
        /// <param name="ItemValues">OPC Item值对象集合</param>
        /// <param name="requestHandle"></param>
        private void OpcGroup_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // Values are taken only if every returned item has ResultID set; one failed item
                // leaves the whole grid unchanged.
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    // Rows are matched to results by ClientHandle; a row with no result keeps its
                    // old value, and results with no row are ignored.
                    foreach (var item in listIOConfig)
                    {
                        foreach (var itemValues in ItemValues)
                        {
                            // Byte 2 items are read as Int32 and others as Int16, then divided by
                            // 10^DecimalDigit: raw 1234 with DecimalDigit 2 shows 12.34. A raw
                            // value outside Int16 makes Convert throw; rows already updated keep
                            // their values, but the grid is not rebound.
                            if (item.ClientHandle == itemValues.ClientHandle)
                            {
                                //有效数据列进行除运算 再赋值
                                if (itemValues.Byte == 2)
                                    item.Value = Convert.ToInt32(itemValues.Value) / Math.Pow(10, item.DecimalDigit);
                                else
                                    item.Value = Convert.ToInt16(itemValues.Value) / Math.Pow(10, item.DecimalDigit);
                                break;
                            }
                        }
                    }
                    // Rebinding gives the grid a fresh array, which is how it picks up the new
                    // values.
                    SetDgvDataSource(listIOConfig);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
       
        }
      
        /// <summary>
        /// Signature used by Invoke to re-enter SetDgvDataSource on the grid's thread.
        /// </summary>
        private delegate void dgvDelegate(List<Item> listConfig);
        /// <summary>
        /// 设置DGV数据源
        /// </summary>
        /// <param name="listConfig"></param>
        private void SetDgvDataSource(List<Item> listConfig)
        {
            try
            {
                // An empty list leaves the previous data source in place instead of clearing the
                // grid.
                if (listConfig.Count <= 0) return;
                // Calls from a thread other than the grid's owner are marshalled with Invoke,
                // which waits until the UI thread has rebound.
                if (dgv.InvokeRequired)
                {
                    dgv.Invoke(new dgvDelegate(SetDgvDataSource), listConfig);
                }
                else
                {
                    // Only the designer's columns are used; AutoGenerateColumns off stops extra
                    // columns for other Item properties.
                    dgv.AutoGenerateColumns = false;
                    // The new array holds the same Item objects as listIOConfig, so DataBoundItem
                    // in later handlers is one of them.
                    dgv.DataSource = listConfig.ToArray();
                }

            }
            catch (Exception)
            {
                // Rethrown, so the caller's catch logs it.
                throw;
            }
        }       

        /// <summary>
        /// 保存数据按钮单击事件（手动SnapShot）
        /// </summary> 
        private void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Together with EndEdit in SaveSystemParameter, this commits a cell still being
                // edited, so its text reaches item.Value before it is read.
                this.Validate();
                //手动Snap
                SaveSystemParameter();
            }
            catch (Exception ex)
            {

                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 手动(Shot)保存系统参数
        /// </summary>
        private void SaveSystemParameter()
        {
            try
            {
                dgv.EndEdit();
                var listItem = OpcGroup.Items;
                // Verify turns false at the first bad row. dicItemNameValue pairs ClientHandle
                // with the typed value, not the raw integer, so a reset can load it straight back
                // into the grid.
                bool Verify = true;
                List<KeyValuePair<int, double>> dicItemNameValue = new List<KeyValuePair<int, double>>();
                /*1.遍历界面DGV将“设置值”列的值赋值给OPSUA组对象中的属性*/
                foreach (DataGridViewRow row in dgv.Rows)
                {
                    Item item = (Item)row.DataBoundItem;
                    double value;
                    // A null Value is treated as 0.
                    string strValue = item.Value == null ? "0": item.Value.ToString();            
                    // The loop stops at the first bad row. Rows before it have already put raw
                    // values into OpcGroup.Items, but nothing is written.
                    if (!double.TryParse(strValue, out value))
                    {
                        row.Cells["IOValue"].Style.BackColor = System.Drawing.Color.Red;
                        row.Cells["IOValue"].ToolTipText = dicLanguages[Mtd.Language]["W1479"].ToString();
                        Verify = false;
                        break;
                    }
                    // MinValue and MaxValue both 0 switch range checking off, so any number that
                    // parses is accepted.
                    if ((item.MinValue == 0.0) && (item.MaxValue == 0.0))
                    {
                        row.Cells["IOValue"].ToolTipText = "";
                        row.Cells["IOValue"].Style.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
                        foreach (var itemValues in listItem)
                        {
                            if (itemValues.ClientHandle == item.ClientHandle)
                            {                             
                                // Scaled the same way as in the range-checked branch below.
                                if (itemValues.Byte == 2)
                                    itemValues.Value = Convert.ToInt32(Math.Floor(Convert.ToDecimal(value) * (decimal)Math.Pow(10, itemValues.DecimalDigit)));
                                else
                                    itemValues.Value = Convert.ToInt16(Math.Floor(Convert.ToDecimal(value) * (decimal)Math.Pow(10, itemValues.DecimalDigit)));
                                dicItemNameValue.Add(new KeyValuePair<int, double>(item.ClientHandle, value));
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Bounds are inclusive: with range 0-100, 100 passes and 100.01 fails.
                        if ((value < item.MinValue) || (value > item.MaxValue))
                        {
                            row.Cells["IOValue"].Style.BackColor = System.Drawing.Color.Red;
                            // W1478 is a format text that takes the minimum and maximum as its two
                            // arguments.
                            row.Cells["IOValue"].ToolTipText = string.Format(dicLanguages[Mtd.Language]["W1478"].ToString(), item.MinValue.ToString(), item.MaxValue.ToString());
                            Verify = false;
                            break;
                        }
                        else
                        {                          
                            row.Cells["IOValue"].ToolTipText = "";
                            row.Cells["IOValue"].Style.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
                            foreach (var itemValues in listItem)
                            {                                                               
                                if (itemValues.ClientHandle == item.ClientHandle)
                                {                                  
                                    // Math.Floor truncates toward negative infinity. With
                                    // DecimalDigit 2, 12.345 is sent as 1234 and -1.555 as -156;
                                    // in decimal, so 0.29 is sent as 29. A result outside Int16 or
                                    // Int32 makes Convert throw, the catch logs it, and nothing is
                                    // written or saved.
                                    if (itemValues.Byte == 2)
                                        itemValues.Value = Convert.ToInt32(Math.Floor(Convert.ToDecimal(value) * (decimal)Math.Pow(10, itemValues.DecimalDigit)));
                                    else
                                        itemValues.Value = Convert.ToInt16(Math.Floor(Convert.ToDecimal(value) * (decimal)Math.Pow(10, itemValues.DecimalDigit)));
                                    KeyValuePair<int, double> keyValue = new KeyValuePair<int, double>(item.ClientHandle, value);
                                    dicItemNameValue.Add(keyValue);
                                    break;
                                }
                            }
                        }                      
                    }
                }
                // One message for the whole save, after the cell that failed has been marked red.
                if (!Verify)
                {
                    MessageBox.Show(dicLanguages[Mtd.Language]["W1477"].ToString());
                }
                else
                {
                    /*2.调用OPSUA组对象的异步写方法将数据写入OpcServer*/
                    if (listItem.Count > 0)
                    {
                        // The whole group is written, and the snapshot is saved only after the
                        // write has been issued. When the write completes, a fresh read shows the
                        // truncated values, such as 12.34 for a typed 12.345.
                        OpcGroup.AsyncWrite(listItem.ToArray(), 0);
                        /*3.SnapShot值写入参数文件*/
                        EntityHelper entityHelper = new EntityHelper();
                        entityHelper.SaveEntity(dicItemNameValue, FilePath, "Setting.paramdb");
                    }
                }
            }
            catch (Exception ex)
            {
                // Nothing was written or saved; the operator is told why.
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 复归设定值
        /// </summary>     
        private void btnReSet_Click(object sender, EventArgs e)
        {
            // Restores the grid only; the values reach the server on the next save. A missing file
            // or one holding another type gives null here and changes nothing.
            try
            {
                this.Validate();
                /*1.从SnapShot(参数文件)中读取数据并加载*/
                EntityHelper entityHelper = new EntityHelper();
                // Reads the same file that SaveSystemParameter writes, by joining FilePath and the
                // file name.
                List<KeyValuePair<int, double>> dicItemNameValue = entityHelper.GetEntity(FilePath + "\\Setting.paramdb") as List<KeyValuePair<int, double>>;
                if (dicItemNameValue != null)
                {
                    foreach (var item in listIOConfig)
                    {
                        // The inner loop does not stop at a match, so if a handle appears twice,
                        // the last entry wins. Rows without an entry keep their current value.
                        foreach (var itemValues in dicItemNameValue)
                        {
                            if (item.ClientHandle == itemValues.Key)
                            {
                                item.Value = itemValues.Value;
                            }
                        }
                    }
                    SetDgvDataSource(listIOConfig);
                }


            }
            catch (Exception ex)
            {

                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 复归默认值
        /// </summary>    
        private void btnSetDefault_Click(object sender, EventArgs e)
        {
            // Affects the grid only: every row shows its DefaultValue until the operator saves.
            try
            {
                this.Validate();
                /*1.将默认值加载至设定值列上*/
                foreach (var item in listIOConfig)
                {
                    item.Value = item.DefaultValue;
                }
                SetDgvDataSource(listIOConfig);         
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 异步写入完成通知
        /// </summary>
        /// <param name="ItemValues">OPC Item值对象集合</param>
        /// <param name="requestHandle"></param>
        private void OpcGroup_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // Reads again after each write, so the grid shows what the server now holds rather
                // than what was typed.
                OnRefresh();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
           
        }
        #endregion

        private void dgv_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Raised when a cell's text cannot be stored in the bound Value property; only the
            // message is shown.
            MessageBox.Show(e.Exception.Message);
        }
        private void dgv_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Applies the current language to this control's words, using the mapping file and the
        /// shared dictionary in Mtd.
        /// </summary>
        public void SetLanguage()
        {
            List<WordLangMappingModel> wordlist = new List<WordLangMappingModel>();
            //调用语言处理类 传入每个Form要显示的词条
            PublicFrmTemp frm = new FrmTemp.PublicFrmTemp();
            // wordlist has just been created empty, so the mapping is loaded from the file on
            // every call.
            if (!(wordlist.Count > 0))
                wordlist = this.LoadFormWordMapping();
            // The first control to find the shared dictionary empty fills it with its own; later
            // controls keep that one.
            if (!(Mtd.dicLanguages.Count > 0))
                Mtd.dicLanguages = dicLanguages;
            frm.SetFormLanguage(this, Mtd.Language, wordlist, Mtd.dicLanguages);
        }
        public List<WordLangMappingModel> LoadFormWordMapping()
        {
            List<WordLangMappingModel> wordList = new List<WordLangMappingModel>();
            try
            {
                // Expected layout: Root, then form nodes with a Name attribute, then control nodes
                // with ControlName and WordCode attributes. A missing file gives an empty list.
                string XmlPath = Mtd.WordLangMapping;
                if (System.IO.File.Exists(XmlPath))
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    xmlDoc.Load(XmlPath);
                    System.Xml.XmlNode rootNode = xmlDoc.SelectSingleNode("Root");
                    wordList.Clear();
                    WordLangMappingModel model;
                    foreach (System.Xml.XmlNode FormNode in rootNode.ChildNodes)
                    {
                        foreach (System.Xml.XmlNode ControlNode in FormNode.ChildNodes)
                        {
                            model = new WordLangMappingModel();
                            // A missing attribute throws here; the catch logs it and the entries
                            // gathered so far are returned.
                            model.FormName = FormNode.Attributes["Name"].Value;
                            model.ControlName = ControlNode.Attributes["ControlName"].Value;
                            model.WordCode = ControlNode.Attributes["WordCode"].Value;
                            wordList.Add(model);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //写日志记录
                Log.GetIns().WriteErrorLog(ex);
            }
            return wordList;
        }

        /// <summary>
        /// Only colours the cell and sets its tooltip; e.Cancel is never set, so bad text is still
        /// committed. The save applies the same rules again and is the real check.
        /// </summary>
        private void dgv_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            try
            {
                // Only the value column is checked; header cells (row index below 0) are skipped.
                if (e.ColumnIndex == dgv.Columns["IOValue"].Index && e.RowIndex >= 0)
                {
                    double value;
                    // FormattedValue is the text as typed, checked before it is stored in
                    // Item.Value.
                    if (!double.TryParse(e.FormattedValue.ToString(), out value))
                    {
                        dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.BackColor = System.Drawing.Color.Red;
                        dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].ToolTipText = dicLanguages[Mtd.Language]["W1479"].ToString();
                    }
                    else
                    {
                        Item item = (Item)dgv.Rows[e.RowIndex].DataBoundItem;
                        // Same rules as the save: both bounds 0 means no check, otherwise
                        // inclusive bounds.
                        if ((item.MinValue == 0.0) && (item.MaxValue == 0.0))
                        {
                            dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].ToolTipText = "";
                            dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
                        }
                        else
                        {
                            if ((value < item.MinValue) || (value > item.MaxValue))
                            {
                                dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.BackColor = System.Drawing.Color.Red;
                                dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].ToolTipText = string.Format(dicLanguages[Mtd.Language]["W1478"].ToString(), item.MinValue.ToString(), item.MaxValue.ToString());
                            }
                            else
                            {                                
                                dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].ToolTipText = "";
                                dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
                            }
                        }                                              
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex);
            }
        }

     
    }
}
