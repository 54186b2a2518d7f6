/*
 * Shows one scale's parameters from an OPC UA server in a grid, lets the operator edit them and
 * write them back, and saves or restores them through XML archives. The full constructor runs
 * InitOpcGroup, which reads this scale's settings from dicConfig by ScaleFlag and builds the
 * ParamType filter; CreateGroup then keeps the matching items of the server's "ScaleParameter"
 * group and opens a session group for them. LoadData copies those items into listIOConfig, the
 * grid's data source, and OnRefresh starts an asynchronous read whose completion updates the
 * values. Saving converts grid values back to raw integers on the OpcGroup items and writes them
 * asynchronously, and each write completion triggers another read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Common;
using ControllerDAL;
using FrmTemp;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Device;

namespace AutoScale.Forms.ScaleConfig
{
    public partial class UCDeviceScale : UCTemp
    {
        private IOpcuaSession OpcuaSession;
        private bool IsMiddleBucket;
        private Group TempGroup;
        /// <summary>
        /// Built in InitOpcGroup only when dicConfig has entries; it reads and writes the XML
        /// archives used by the context menu.
        /// </summary>
        private D_AppConfig d_AppConfig;

        protected Server OpcServer { get; set; }
        /// <summary>
        /// Session-side group; its Items are what OnRefresh reads and SaveSystemParameter writes.
        /// </summary>
        protected IOpcuaGroup OpcGroup { get; set; }

        protected Dictionary<string, string> dicConfig = new Dictionary<string, string>();
        protected Dictionary<string, Hashtable> dicLanguages = new Dictionary<string, Hashtable>();
        /// <summary>
        /// Copies of the group items with Value already scaled by the decimal digits; this list is
        /// what the grid shows.
        /// </summary>
        private List<Item> listIOConfig = new List<Item>();
        /// <summary>
        /// One-based scale index that picks a character or part in the per-scale config strings;
        /// the switch only handles 1 to 3.
        /// </summary>
        private int ScaleFlag = 1;
        private int NodeDecimalDigit = 2;
        private string ScaleType = "";
        private List<string> Conditions = new List<string>();
        /// <summary>
        /// Type tokens to keep; an item is kept when any underscore-separated part of its Type
        /// equals one of them.
        /// </summary>
        private List<string> ParamType = new List<string>();
        /// <summary>
        /// Filtered group handed to the session in CreateGroup.
        /// </summary>
        private Group ScaleGroup = new Group();

        /// <summary>
        /// Lets SetDgvDataSource re-invoke itself on the grid's thread.
        /// </summary>
        private delegate void dgvDelegate(List<Item> listConfig);

        /// <summary>
        /// Builds the controls only; no OPC group is created.
        /// </summary>
        public UCDeviceScale()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The fields must be assigned before InitOpcGroup, because it reads all of them.
        /// </summary>
        public UCDeviceScale(IOpcuaSession OpcuaSession, Server OpcServer, Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, int ScaleFlag)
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
                SetLanguage();
                if (dicConfig != null && dicConfig.Count > 0)
                {
                    if (dicConfig.ContainsKey("connstring") && dicConfig.ContainsKey("DBIP") && dicConfig["connstring"] != null && dicConfig["DBIP"] != null)
                    {
                        // The connection string is a format pattern: placeholder {0} receives DBIP
                        // and {1} receives 15.
                        d_AppConfig = new D_AppConfig(string.Format(dicConfig["connstring"], dicConfig["DBIP"], 15));
                    }
                    else
                    {
                        d_AppConfig = new D_AppConfig();
                    }
                    if (dicConfig.ContainsKey("ScaleType") && dicConfig["ScaleType"] != null && dicConfig.ContainsKey("MiddleBucket") && dicConfig["MiddleBucket"] != null)
                    {
                        // ScaleType and MiddleBucket hold one character per scale, so with
                        // ScaleType "PL" and ScaleFlag 2 the scale type is "L".
                        char[] scaleTypes = dicConfig["ScaleType"].ToCharArray();
                        char[] middleBuckets = dicConfig["MiddleBucket"].ToCharArray();
                        string[] decimalDigits = new string[] { "2", "2", "2", "2" };
                        if (dicConfig.ContainsKey("DecimalDigit"))
                        {
                            // Dash-separated digits per scale, so "2-1-3" gives 1 decimal digit
                            // for scale 2. Fewer parts than ScaleFlag makes the switch throw, and
                            // the catch then skips group creation.
                            decimalDigits = dicConfig["DecimalDigit"].Split('-');
                        }
                        // Any other flag keeps ScaleType empty and NodeDecimalDigit at 2, which
                        // leaves only the "S" token.
                        switch (ScaleFlag)
                        {
                            case 1:
                                ScaleType = scaleTypes[0].ToString();
                                IsMiddleBucket = middleBuckets[0] == 'Y';
                                NodeDecimalDigit = int.Parse(decimalDigits[0]);
                                break;
                            case 2:
                                ScaleType = scaleTypes[1].ToString();
                                IsMiddleBucket = middleBuckets[1] == 'Y';
                                NodeDecimalDigit = int.Parse(decimalDigits[1]);
                                break;
                            case 3:
                                ScaleType = scaleTypes[2].ToString();
                                IsMiddleBucket = middleBuckets[2] == 'Y';
                                NodeDecimalDigit = int.Parse(decimalDigits[2]);
                                break;
                        }
                        Conditions.Add("S");
                        ParamType.Add("S");
                        // Example: type "P" with middle bucket and UseElectValvePosit "Y" gives
                        // the tokens S, P, M, MP and PV.
                        if (ScaleType == "P")
                        {
                            ParamType.Add("P");
                            if (IsMiddleBucket)
                            {
                                ParamType.Add("M");
                                ParamType.Add("MP");
                            }
                            if (dicConfig.ContainsKey("UseElectValvePosit") && dicConfig["UseElectValvePosit"] != null && dicConfig["UseElectValvePosit"] == "Y")
                            {
                                ParamType.Add("PV");
                            }
                            // The length check keeps ScaleFlag - 1 inside the BlankingWay string
                            // before it is indexed.
                            if (dicConfig.ContainsKey("BlankingWay") && dicConfig["BlankingWay"] != null && !(dicConfig["BlankingWay"].ToCharArray().Length < ScaleFlag))
                            {
                                if (dicConfig["BlankingWay"][ScaleFlag - 1] == 'Y')
                                {
                                    ParamType.Add("PS");
                                    if (dicConfig.ContainsKey("FanSupplySystem") && dicConfig["FanSupplySystem"] != null && dicConfig["FanSupplySystem"] == "Y")
                                    {
                                        ParamType.Add("PF");
                                    }
                                }
                            }
                        }
                        else if (ScaleType == "L")
                        {
                            ParamType.Add("L");
                            if (IsMiddleBucket)
                            {
                                ParamType.Add("M");
                                ParamType.Add("ML");
                            }
                        }
                    }
                }
                if (OpcServer != null)
                {
                    CreateGroup();
                    if (ScaleGroup != null && ScaleGroup.Items != null)
                    {
                        // Handlers are attached before LoadData because LoadData calls OnRefresh,
                        // whose read completion must already be handled.
                        OpcGroup.AsyncReadComplete += new Opc.Ua.Reference.Client.Event.ReceiveEvent.AsyncReadCompleteEventHandler(OpcGroup_AsyncReadComplete);
                        OpcGroup.AsyncWriteComplete += new Opc.Ua.Reference.Client.Event.ReceiveEvent.AsyncWriteCompleteEventHandler(OpcGroup_AsyncWriteComplete);
                        LoadData();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        private void CreateGroup()
        {
            try
            {
                // Takes the first server group named "ScaleParameter", if any.
                TempGroup = OpcServer.Groups.Where(n => n.Name == "ScaleParameter").FirstOrDefault();
                ScaleGroup.Items = new List<Item>();
                if (TempGroup != null && TempGroup.Items != null)
                {
                    foreach (Item item in TempGroup.Items)
                    {
                        // A Type such as "P_M" splits into "P" and "M" and is kept if either token
                        // is in ParamType.
                        string[] types = item.Type.Split('_');
                        if (item.ServerHandle > 0)
                        {
                            // Items with a positive server handle get this scale's digit count,
                            // written onto the server group's own item.
                            item.DecimalDigit = NodeDecimalDigit;
                        }
                        bool matched = false;
                        foreach (string paramType in ParamType)
                        {
                            if (types.Contains(paramType))
                            {
                                matched = true;
                                break;
                            }
                        }
                        if (matched)
                        {
                            ScaleGroup.Items.Add(item);
                        }
                    }
                }
                // ScaleGroup is a field that starts non-null and Items was just assigned, so a
                // session group is created here even when no item matched.
                if (ScaleGroup != null && ScaleGroup.Items != null)
                {
                    OpcGroup = OpcuaSession.CreateGroup(ScaleGroup);
                }
                // Without a usable "ScaleParameter" group, the "Other" group replaces the group
                // created above.
                if (TempGroup == null || TempGroup.Items == null)
                {
                    TempGroup = OpcServer.Groups.Where(n => n.Name == "Other").FirstOrDefault();
                    OpcGroup = OpcuaSession.CreateGroup(TempGroup);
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
                // Fresh Item copies are built, so the grid never binds directly to the session
                // group's items.
                if (OpcGroup.Items == null) return;
                listIOConfig.Clear();
                foreach (Item item in OpcGroup.Items)
                {
                    Item config = new Item();
                    config.Path = item.Path;
                    config.NodeId = item.NodeId;
                    config.LanguageCode = item.LanguageCode;
                    config.Name = item.Name;
                    config.SamplingInterval = item.SamplingInterval;
                    config.ServerHandle = item.ServerHandle;
                    config.Type = item.Type;
                    config.Byte = item.Byte;
                    config.ClientHandle = item.ClientHandle;
                    if (item.ServerHandle > 0)
                    {
                        config.DecimalDigit = NodeDecimalDigit;
                    }
                    else
                    {
                        config.DecimalDigit = item.DecimalDigit;
                    }
                    // The description is localized through the item's language code.
                    config.Description = Mtd.LanguageTips(item.LanguageCode, item.Description);
                    if (item.Value != null)
                    {
                        // Two-byte items are read as Int32 and the rest as Int16, then divided by
                        // 10 to the item's digit count, so a raw 1234 with 2 digits shows as
                        // 12.34.
                        if (item.Byte == 2)
                            config.Value = Convert.ToDouble(Convert.ToInt32(item.Value)) / Math.Pow(10d, item.DecimalDigit);
                        else
                            config.Value = Convert.ToDouble(Convert.ToInt16(item.Value)) / Math.Pow(10d, item.DecimalDigit);
                    }
                    else
                    {
                        config.Value = 0;
                    }
                    listIOConfig.Add(config);
                }
                SetDgvDataSource(listIOConfig);
                // The values computed above are provisional; the read started here replaces them
                // when it completes.
                OnRefresh();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        public override void OnRefresh()
        {
            try
            {
                List<Item> items = OpcGroup.Items;
                // Reads every group item with request handle 0; results arrive in
                // OpcGroup_AsyncReadComplete.
                OpcGroup.AsyncRead(items.ToArray(), 0);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        private void OpcGroup_AsyncReadComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                // The batch is applied only when every result reports success; one failed item
                // leaves the whole grid unchanged.
                if (ItemValues != null && ItemValues.Where(v => !v.ResultID).Count() == 0)
                {
                    foreach (Item config in listIOConfig)
                    {
                        foreach (Item itemValue in ItemValues)
                        {
                            // Rows are matched by ClientHandle, and the first match ends the inner
                            // search.
                            if (config.ClientHandle == itemValue.ClientHandle)
                            {
                                // Scaling uses the row's own DecimalDigit, the same rule LoadData
                                // applied.
                                if (itemValue.Byte == 2)
                                    config.Value = Convert.ToDouble(Convert.ToInt32(itemValue.Value)) / Math.Pow(10d, config.DecimalDigit);
                                else
                                    config.Value = Convert.ToDouble(Convert.ToInt16(itemValue.Value)) / Math.Pow(10d, config.DecimalDigit);
                                break;
                            }
                        }
                    }
                    // Rebinding makes the grid show the updated values; this callback may arrive
                    // off the UI thread.
                    SetDgvDataSource(listIOConfig);
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        private void SetDgvDataSource(List<Item> listConfig)
        {
            try
            {
                // An empty list leaves the current grid contents in place.
                if (!(listConfig.Count > 0)) return;
                if (dgv.InvokeRequired)
                {
                    // Invoke waits until the UI thread runs this same method, which then takes the
                    // else branch.
                    dgv.Invoke(new dgvDelegate(SetDgvDataSource), new object[] { listConfig });
                }
                else
                {
                    dgv.AutoGenerateColumns = false;
                    // The array is new on each call but holds the same Item objects, so grid edits
                    // land in listIOConfig's items.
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
                // Validate commits the pending cell edit and runs dgv_CellValidated, so rounding
                // happens before the values are read.
                this.Validate();
                // The archive is written only when the values were accepted and sent.
                if (SaveSystemParameter())
                    d_AppConfig.WriteDtToXml(ScaleFlag.ToString(), Mtd.FilePathDeviceParameters, dgv);
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        private bool SaveSystemParameter()
        {
            try
            {
                dgv.EndEdit();
                // These are the session group's items; each row's value is written onto them in
                // place, and all of them are sent, changed or not.
                List<Item> items = OpcGroup.Items;
                foreach (DataGridViewRow row in dgv.Rows)
                {
                    foreach (Item item in items)
                    {
                        // The hidden ClientHandle column links each grid row to its group item.
                        if (item.ClientHandle == (int)row.Cells["ClientHandle"].Value)
                        {
                            // An empty value cell counts as 0.
                            string cellValue = row.Cells["IOValue"].Value == null ? "0" : row.Cells["IOValue"].Value.ToString();
                            // A stability time below 2 stops the whole save before anything is
                            // sent, though items already handled in this loop keep their new
                            // values.
                            if (item.Name == "MeteringStabilityTime" && double.Parse(cellValue) < 2d)
                            {
                                MessageBox.Show(dicLanguages[Mtd.Language]["W1448"].ToString());
                                return false;
                            }
                            // Scaling back is a floor, not a round: 12.349 with 2 digits gives
                            // 1234, and -1.5 with 0 digits gives -2. It is done in decimal, so
                            // 12.34 gives exactly 1234. A value outside the Int16 or Int32 range
                            // throws here, and the catch below skips the write for every row.
                            if (item.Byte == 2)
                                item.Value = Convert.ToInt32(Math.Floor(Convert.ToDecimal(double.Parse(cellValue)) * (decimal)Math.Pow(10d, item.DecimalDigit)));
                            else
                                item.Value = Convert.ToInt16(Math.Floor(Convert.ToDecimal(double.Parse(cellValue)) * (decimal)Math.Pow(10d, item.DecimalDigit)));
                        }
                    }
                }
                // With no items nothing is sent, yet the method still reports success.
                if (items.Count > 0)
                {
                    // Completion arrives in OpcGroup_AsyncWriteComplete, which reads the values
                    // back.
                    OpcGroup.AsyncWrite(items.ToArray(), 0);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
                return false;
            }
        }

        /// <summary>
        /// Loads this scale's archived values into the grid and sends them to the device; the
        /// archive file itself is not rewritten.
        /// </summary>
        private void btnReSet_Click(object sender, EventArgs e)
        {
            try
            {
                this.Validate();
                d_AppConfig.ReadXmlTodgv(ScaleFlag.ToString(), Mtd.FilePathDeviceParameters, dgv);
                dgv.EndEdit();
                SaveSystemParameter();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// Same flow as btnReSet_Click but reads from the default scale configuration file.
        /// </summary>
        private void btnSetDefault_Click(object sender, EventArgs e)
        {
            try
            {
                this.Validate();
                d_AppConfig.ReadXmlTodgv(ScaleFlag.ToString(), Mtd.FilePathDefaultScaleConfig, dgv);
                dgv.EndEdit();
                SaveSystemParameter();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// Reading back after each write makes the grid show what the device actually holds.
        /// </summary>
        private void OpcGroup_AsyncWriteComplete(Item[] ItemValues, object requestHandle)
        {
            try
            {
                OnRefresh();
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        /// <summary>
        /// Reports grid formatting and parse errors, such as non-numeric text in a value cell,
        /// instead of letting the grid raise them.
        /// </summary>
        private void dgv_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            MessageBox.Show(e.Exception.Message);
        }

        /// <summary>
        /// After any cell of a row validates, that row's value is rounded to its DecimalDigit.
        /// decimal Math.Round rounds halves to even, so with 2 digits 12.345 becomes 12.34 and
        /// 12.355 becomes 12.36. A null value becomes 0.
        /// </summary>
        private void dgv_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (dgv.Rows[e.RowIndex].Cells["DecimalDigit"].Value == null) return;
                int digits = int.Parse(dgv.Rows[e.RowIndex].Cells["DecimalDigit"].Value.ToString());
                dgv.Rows[e.RowIndex].Cells["IOValue"].Value = dgv.Rows[e.RowIndex].Cells["IOValue"].Value == null ? decimal.Zero : Math.Round(decimal.Parse(dgv.Rows[e.RowIndex].Cells["IOValue"].Value.ToString()), digits);
                // Here a stability time below 2 only warns; the save is what refuses it.
                if (dgv.Rows[e.RowIndex].Cells["ParaName"].Value.ToString() == "MeteringStabilityTime" && double.Parse(dgv.Rows[e.RowIndex].Cells["IOValue"].Value.ToString()) < 2d)
                {
                    MessageBox.Show(dicLanguages[Mtd.Language]["W1448"].ToString());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
        }

        public void SetLanguage()
        {
            List<WordLangMappingModel> mappings = new List<WordLangMappingModel>();
            PublicFrmTemp publicFrmTemp = new PublicFrmTemp();
            // The list was just created empty, so the mapping file is always loaded.
            if (!(mappings.Count > 0)) mappings = LoadFormWordMapping();
            // The shared dictionary is filled from this control's dictionary only when it is still
            // empty.
            if (!(Mtd.dicLanguages.Count > 0)) Mtd.dicLanguages = dicLanguages;
            publicFrmTemp.SetFormLanguage(this, Mtd.Language, mappings, Mtd.dicLanguages);
        }

        /// <summary>
        /// Expects Root, then one child per form with a Name attribute, then one child per control
        /// with ControlName and WordCode, and produces one mapping per control node. A missing file
        /// yields an empty list; on a read error the error is logged and the entries read so far
        /// are returned.
        /// </summary>
        public List<WordLangMappingModel> LoadFormWordMapping()
        {
            List<WordLangMappingModel> mappings = new List<WordLangMappingModel>();
            try
            {
                string path = Mtd.WordLangMapping;
                if (File.Exists(path))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(path);
                    XmlNode root = doc.SelectSingleNode("Root");
                    mappings.Clear();
                    WordLangMappingModel mapping;
                    foreach (XmlNode formNode in root.ChildNodes)
                    {
                        foreach (XmlNode controlNode in formNode.ChildNodes)
                        {
                            mapping = new WordLangMappingModel();
                            mapping.FormName = formNode.Attributes["Name"].Value;
                            mapping.ControlName = controlNode.Attributes["ControlName"].Value;
                            mapping.WordCode = controlNode.Attributes["WordCode"].Value;
                            mappings.Add(mapping);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Error);
            }
            return mappings;
        }
    }
}
