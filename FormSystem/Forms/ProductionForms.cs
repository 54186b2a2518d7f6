/*
 * Production screens that check barcodes, receive and correct bin stock, manage the work-order
 * queue, choose which bin feeds a scale, and edit a running order's weighing parameters. They
 * share frmEventTemp, which writes keys into the DictionaryEx the host passes in; the production
 * screen reacts to those keys. Each constructor takes the host's dictionaries and keeps its own
 * defaults when one is null. A write runs through a data-access class, or through parameterised
 * SQL on dbHelper.DB, inside Try. The event key is raised only when Try reports success, so
 * listeners never hear of a change that did not complete, and then the grid reloads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using AutoScale.Model;
using AutoScale.Model.AWS;
using ComponentParts;
using MainForm = AutoScale.DAL.D_MainForm;
using AwsMainForm = AutoScale.DAL.AWS.D_MainForm;

namespace FormSystem.Forms
{
    /// <summary>Screens that tell the production screen about their changes through the shared event dictionary.</summary>
    public class frmEventTemp : frmListTemp
    {
        /// <summary>
        /// Starts as an empty dictionary so Raise and RunningOrder work even when no shared
        /// dictionary was passed; constructors replace it with the host's.
        /// </summary>
        protected DictionaryEx<string, Hashtable> dicGlobalEvent = new DictionaryEx<string, Hashtable>();

        /// <summary>Raises <paramref name="key"/> with its values (the dictionary tells its listeners).</summary>
        protected void Raise(string key, Hashtable values = null)
        {
            // An existing key is overwritten and a new one is added, so raising the same key twice
            // leaves the latest values. Null values become an empty Hashtable, so listeners never
            // receive null.
            if (dicGlobalEvent.ContainsKey(key)) dicGlobalEvent[key] = values ?? new Hashtable();
            else dicGlobalEvent.Add(key, values ?? new Hashtable());
        }

        /// <summary>The order the production screen is running now (RealTimeWorkOrder), or "".</summary>
        protected string RunningOrder
        {
            get
            {
                Hashtable running;
                // Gives "" when the key is missing, its value is null, or it has no WorkOrderNo,
                // so comparisons with a typed order number then fail.
                return dicGlobalEvent.TryGetValue("RealTimeWorkOrder", out running) && running != null && running["WorkOrderNo"] != null ? running["WorkOrderNo"].ToString() : string.Empty;
            }
        }

        protected string User
        {
            // Gives "" when there is no UserName entry.
            get { string user; return dicLoginUser.TryGetValue("UserName", out user) ? user : string.Empty; }
        }

        /// <summary>The message of a barcode check's error number (91–94).</summary>
        protected void BarcodeRefused(int errorNo)
        {
            // Any number other than 91 to 94 shows the general invalid-barcode message.
            switch (errorNo)
            {
                case 91: Message("A0091", "条码不存在"); break;
                case 92: Message("A0092", "料仓或通道未设定"); break;
                case 93: Message("A0093", "条码已使用"); break;
                case 94: Message("A0094", "原料已过期"); break;
                default: Message("A0090", "条码无效"); break;
            }
        }
    }

    /// <summary>Checks a material barcode (MI0201) and shows the bins and scales it may feed.</summary>
    [Export(typeof(IFormManageCompose)), ExportMetadata("name", "MI0201")]
    public class frm_MaterialBarcode : frmEventTemp
    {
        public frm_MaterialBarcode(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages)
        {
            Init(dicConfig, dicLanguages, dicFormLanguages, "frm_MaterialBarcode", "原料条码");
            TextBox txtBarcode = Field("条码", new TextBox { Name = "txtBarcode" }, 260);
            // The click handler reads dgv only when clicked, by which time the grid assignment
            // below has run.
            DataGridView dgv = null;
            Button("btnCheck", "检查", () =>
            {
                if (!Required(txtBarcode, "条码")) return;
                int error = 0;
                List<BarcodeScanningModel> bins = null;
                // IsValidBarcode reports a refusal through error; 0 means valid, and the returned
                // list holds the bins and scales the material may feed.
                if (!Try(() => bins = new MainForm(ConnStr, DBIP).IsValidBarcode(txtBarcode.Text.Trim(), ref error))) return;
                if (error != 0) { BarcodeRefused(error); return; }
                dgv.DataSource = bins;
            });
            dgv = Grid("dgv", 100F);
        }
    }

    /// <summary>Receives stock into a bin by the material's barcode (MI0202); the bin stock is then refreshed (BucketStock).</summary>
    [Export(typeof(IFormManageCompose)), ExportMetadata("name", "MI0202")]
    public class frm_TankStorageAdd : frmEventTemp
    {
        public frm_TankStorageAdd(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages, Dictionary<string, string> dicLoginUser, DictionaryEx<string, Hashtable> dicGlobalEvent)
        {
            Init(dicConfig, dicLanguages, dicFormLanguages, "frm_TankStorageAdd", "料仓入库");
            this.dicLoginUser = dicLoginUser ?? this.dicLoginUser;
            this.dicGlobalEvent = dicGlobalEvent ?? this.dicGlobalEvent;
            TextBox txtBarcode = Field("条码", new TextBox { Name = "txtBarcode" }, 260);
            ComboBox cbBucketNo = Field("料仓号", new ComboBox { Name = "cbBucketNo", DropDownStyle = ComboBoxStyle.DropDownList });
            // The bins offered are those of the barcode's material that its check answers (by PLC bin number).
            Button("btnCheck", "检查", () =>
            {
                // The bin list is emptied first, so a refused or failed check leaves no bin to
                // choose.
                cbBucketNo.DataSource = null;
                if (!Required(txtBarcode, "条码")) return;
                int error = 0;
                List<BarcodeScanningModel> bins = null;
                string barcode = txtBarcode.Text.Trim();
                if (!Try(() => bins = new MainForm(ConnStr, DBIP).IsValidBarcode(barcode, ref error))) return;
                if (error != 0) { BarcodeRefused(error); return; }
                // Lists the bins that hold the barcode's material, keeps those whose PlcBucketNo
                // matches a BucketNo from the check, and removes repeats. For example, rows
                // (B1,3), (B2,5), (B1,3) with a check answering bin 3 give ["B1"].
                Try(() => cbBucketNo.DataSource = new dbHelper.DB(ConnStr, DBIP).ExecuteDataTable(
                    "select b.BucketNo, b.PlcBucketNo from t_BAS_Buckets b join Tanks.LineInventory.dbo.t_BAS_MaterialBarcode m on m.MaterialNo=b.MaterialNo where m.Barcode=@Barcode",
                    new SqlParameter("@Barcode", barcode)).AsEnumerable().Where(r => bins.Any(b => b.BucketNo == Convert.ToInt32(r["PlcBucketNo"])))
                    .Select(r => Convert.ToString(r["BucketNo"])).Distinct().ToList());
            });
            // Any edit to the barcode empties the bin list, so stock cannot be put into a bin
            // chosen for another barcode.
            txtBarcode.TextChanged += (s, e) => cbBucketNo.DataSource = null;
            Button("btnAdd", "入库", () =>
            {
                if (!Required(txtBarcode, "条码") || !Required(cbBucketNo, "料仓号")) return;
                // The list is bound to strings, so SelectedItem is the bin number itself.
                var stock = new MaterialBarcodeModel { Barcode = txtBarcode.Text.Trim(), BucketNo = Convert.ToString(cbBucketNo.SelectedItem), op1 = User };
                if (Try(() => new MainForm(ConnStr, DBIP).AddBarcodeToBucket(stock)))
                {
                    // BucketStock is raised only after the stock was written, and the barcode box
                    // is cleared for the next scan.
                    Raise("BucketStock");
                    txtBarcode.Clear();
                    Message("A0047", "执行成功");
                }
            });
        }
    }

    /// <summary>Corrects the stock of a bin (MI0203); the bin stock is then refreshed (BucketStock).</summary>
    [Export(typeof(IFormManageCompose)), ExportMetadata("name", "MI0203")]
    public class frm_BucketStockAdjust : frmEventTemp
    {
        public frm_BucketStockAdjust(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages, Dictionary<string, string> dicLoginUser, DictionaryEx<string, Hashtable> dicGlobalEvent)
        {
            Init(dicConfig, dicLanguages, dicFormLanguages, "frm_BucketStockAdjust", "料仓库存调整");
            this.dicLoginUser = dicLoginUser ?? this.dicLoginUser;
            this.dicGlobalEvent = dicGlobalEvent ?? this.dicGlobalEvent;
            DataGridView dgv = Grid("dgv", 100F);
            // Negative values are allowed; the sign decides the direction of the adjustment.
            NumericUpDown nudQty = Field("调整量", new NumericUpDown { Name = "nudQty", DecimalPlaces = 3, Minimum = -100000, Maximum = 100000 }, 100);
            Button("btnSave", "调整", () =>
            {
                if (dgv.CurrentRow == null) { Message("A0055", "请选择料仓"); return; }
                if (nudQty.Value == 0) { Message("A0067", "调整量不能为0"); return; }
                var adjust = new BucketStockAdjustmentModel
                {
                    AreaNo = Convert.ToInt32(Selected(dgv, "AreaNo")), BucketNo = Selected(dgv, "BucketNo"), MaterialNo = Selected(dgv, "MaterialNo"),
                    Qty = Math.Abs(nudQty.Value), AdjustFlag = nudQty.Value > 0 ? 1 : -1
                };
                // The adjustment is sent as a one-item list; the stock grid reloads only after it
                // is saved.
                if (Try(() => new AutoScale.DAL.AWS.D_BucketStockAdjust(ConnStr, DBIP).SaveBucketStockAdjustment(new List<BucketStockAdjustmentModel> { adjust })))
                {
                    Raise("BucketStock");
                    Try(() => dgv.DataSource = new AutoScale.DAL.AWS.D_BucketStockAdjust(ConnStr, DBIP).GetBucketStock());
                }
            });
            Load += (s, e) => Try(() => dgv.DataSource = new AutoScale.DAL.AWS.D_BucketStockAdjust(ConnStr, DBIP).GetBucketStock());
        }
    }

    /// <summary>
    /// The work orders (MI0301): create one for a formula, change its batches, put it forward,
    /// delete or finish it; the running order (RealTimeWorkOrder) only changes its batches, which
    /// the production screen takes over (UpdateWorkOrderBatch). Every change refreshes the list
    /// (RefreshWorkOrderList). The buttons follow the user's rights on MI0301 (roles Add, Edit,
    /// Delete, Jump).
    /// </summary>
    [Export(typeof(IFormManageCompose)), ExportMetadata("name", "MI0301")]
    public class frm_WorkOrder : frmEventTemp
    {
        private readonly DataGridView dgv;
        private readonly ComboBox cbFormula;
        private readonly TextBox txtWorkOrderNo;
        private readonly NumericUpDown nudBatch;

        public frm_WorkOrder(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages,
            List<MenuParamModel> authList, DictionaryEx<string, Hashtable> dicGlobalEvent, Dictionary<string, string> dicLoginUser)
        {
            Init(dicConfig, dicLanguages, dicFormLanguages, "frm_WorkOrder", "工单");
            this.dicLoginUser = dicLoginUser ?? this.dicLoginUser;
            this.dicGlobalEvent = dicGlobalEvent ?? this.dicGlobalEvent;
            dgv = Grid("dgv", 100F);
            txtWorkOrderNo = Field("工单号", new TextBox { Name = "txtWorkOrderNo" });
            cbFormula = Field("配方", new ComboBox { Name = "cbFormula", DropDownStyle = ComboBoxStyle.DropDownList }, 160);
            nudBatch = Field("批次", new NumericUpDown { Name = "nudBatch", Minimum = 1, Maximum = 9999, Value = 1 }, 60);
            // Allow receives the button that Button returns; the refresh button has no role and is
            // always usable.
            Allow(Button("btnAdd", "新增", Add), authList, "Add");
            Allow(Button("btnBatch", "修改批次", ChangeBatch), authList, "Edit");
            Allow(Button("btnJump", "插单", Jump), authList, "Jump");
            Allow(Button("btnDelete", "删除", Delete), authList, "Delete");
            // Refresh also raises the key, so the production screen reloads its list along with
            // this grid.
            Button("btnRefresh", "刷新", () => { Raise("RefreshWorkOrderList"); Try(Reload); });
            dgv.SelectionChanged += (s, e) => txtWorkOrderNo.Text = Selected(dgv, "WorkOrderNo");
            Load += (s, e) => Try(() =>
            {
                // ValueMember is GUID, so SelectedValue is the formula GUID that Add writes;
                // DataSource is set last so both members apply when the list binds.
                DataTable formulas = new AutoScale.DAL.AWS.D_Formula(ConnStr, DBIP).GetFormula2();
                cbFormula.DisplayMember = "FormulaCode";
                cbFormula.ValueMember = "GUID";
                cbFormula.DataSource = formulas;
                Reload();
            });
        }

        /// <summary>A button stays usable only when the rights hold MI0301 with that role (or no rights were given).</summary>
        private static void Allow(Button button, List<MenuParamModel> authList, string role)
        {
            // With no rights list the button keeps its enabled state.
            if (authList == null) return;
            // A list with no MI0301 entry with that role, including an empty list, disables the
            // button.
            button.Enabled = Find(authList).Any(m => m.RoleNo == role);
        }

        /// <summary>
        /// Walks the menu tree depth first and yields every MI0301 entry at any depth; a null list
        /// or null child list counts as empty.
        /// </summary>
        private static IEnumerable<MenuParamModel> Find(List<MenuParamModel> menus)
        {
            foreach (MenuParamModel m in menus ?? new List<MenuParamModel>())
            {
                if (m.MenuNo == "MI0301") yield return m;
                foreach (MenuParamModel child in Find(m.menuParamModels)) yield return child;
            }
        }

        private dbHelper.DB Db { get { return new dbHelper.DB(ConnStr, DBIP); } }

        private void Reload()
        {
            // The two numbers are passed as they stand to GetWorkOrderList.
            dgv.DataSource = new AwsMainForm(ConnStr, DBIP).GetWorkOrderList(10, 50);
        }

        /// <summary>
        /// A new order for the formula, put last in the queue, with the formula's lines, mixing
        /// process and blow-down routing copied to it; an order number in use is refused.
        /// </summary>
        private void Add()
        {
            if (!Required(txtWorkOrderNo, "工单号")) return;
            if (cbFormula.SelectedValue == null) { Message("A0059", "请选择配方"); return; }
            string no = txtWorkOrderNo.Text.Trim(), guid = Convert.ToString(cbFormula.SelectedValue);
            object added = null;
            // The script returns 0 without writing if the number exists. Otherwise it inserts the
            // order in state 1 with SortID set to this machine's highest SortID plus 1, or 1 when
            // the machine has none (highest 7 gives 8). It then copies the formula's lines with
            // ValidFlag 1, its process steps and its blow-down routing. xact_abort makes any error
            // roll back the whole transaction, and 1 is returned after the commit.
            if (!Try(() => added = Db.ExecuteScalar(
                "if exists(select 1 from t_MFG_WorkOrder where WorkOrderNo=@No) begin select 0 return end; "
                + "set xact_abort on; begin tran; "
                + "insert into t_MFG_WorkOrder (WorkOrderNo, FormulaGUID, OrderState, SortID, TargetBatchNum, ProductNo, BU_Code, MachineID, UpdateTime) "
                + "select @No, @Guid, 1, ISNULL((select MAX(SortID) from t_MFG_WorkOrder where MachineID=@MachineID),0)+1, @Batch, ProductNo, @BU, @MachineID, getdate() from t_MFG_Formula where GUID=@Guid; "
                + "insert into t_MFG_WorkOrderFormula (WorkOrderNo, ScaleNo, StepNo, MaterialNo, MaterialWeight, Speed1, DropDiff, Tolerance, Inch, WeighingSequenceNo, UpdateTime) "
                + "select @No, ScaleNo, StepNo, MaterialNo, MaterialWeight, Speed1, DropDiff, Tolerance, Inch, WeighingSequenceNo, getdate() from t_MFG_FormulaEntry where MFormulaGUID=@Guid and ValidFlag=1; "
                + "insert into t_MFG_WorkOrderProcess (WorkOrderNo, SN, StepNo, ConfigCode, ActionID, MixingTime, MixingTemp, RotateSpeed, Pressure, ClosingConditionID, TurningTimes, FallingTime, RisingTime, PlatformID, HighLowSpeedID, IsLowMixer) "
                + "select @No, SN, StepNo, ConfigCode, ActionID, MixingTime, MixingTemp, RotateSpeed, Pressure, ClosingConditionID, TurningTimes, FallingTime, RisingTime, PlatformID, HighLowSpeedID, IsLowMixer from t_MFG_FormulaProcess where MFormulaGUID=@Guid; "
                + "insert into t_MFG_WorkOrderBlowdownRouting (WorkOrderNo, StepNo, ScaleNo, Interval) select @No, StepNo, ScaleNo, Interval from t_MFG_FormulaBlowdownRouting where MFormulaGUID=@Guid; "
                + "commit; select 1",
                new SqlParameter("@No", no), new SqlParameter("@Guid", guid), new SqlParameter("@Batch", (int)nudBatch.Value),
                new SqlParameter("@BU", Common.Mtd.BU_Code), new SqlParameter("@MachineID", int.Parse(Common.Mtd.MachineID))))) return;
            // A 0 means the order number was already taken and nothing was inserted.
            if (Convert.ToInt32(added) == 0) { Message("A0051", "编号已存在"); return; }
            Raise("RefreshWorkOrderList");
            Try(Reload);
        }

        private void ChangeBatch()
        {
            if (!Required(txtWorkOrderNo, "工单号")) return;
            string no = txtWorkOrderNo.Text.Trim();
            int batch = (int)nudBatch.Value;
            // For the running order, the batches are written and UpdateWorkOrderBatch carries the
            // number and new count; no list refresh is raised.
            if (no == RunningOrder)
            {
                // The running order's batches are written, then the production screen takes them over.
                if (Try(() => new AwsMainForm(ConnStr, DBIP).UpdateTargetBatchNum(no, batch.ToString())))
                    Raise("UpdateWorkOrderBatch", new Hashtable { { "WorkOrderNo", no }, { "TargetBatchNum", batch } });
                return;
            }
            // Any other order gets the same update, then the list is refreshed.
            if (Try(() => new AwsMainForm(ConnStr, DBIP).UpdateTargetBatchNum(no, batch.ToString())))
            {
                Raise("RefreshWorkOrderList");
                Try(Reload);
            }
        }

        /// <summary>Puts the chosen waiting order before the next one in the queue.</summary>
        private void Jump()
        {
            if (!Required(txtWorkOrderNo, "工单号")) return;
            string no = txtWorkOrderNo.Text.Trim();
            // The running order cannot be moved; RunningOrder is "" when none runs.
            if (no == RunningOrder) { Message("A0068", "生产中的工单不能修改"); return; }
            if (Try(() =>
            {
                DataTable next = new AwsMainForm(ConnStr, DBIP).GetNextWorkOrder();
                // When there is no next order, or the chosen order is already next, nothing is
                // written, yet the lambda returns normally and the list still refreshes.
                if (next.Rows.Count == 0 || Convert.ToString(next.Rows[0]["WorkOrderNo"]) == no) return;
                // The chosen order, the next order's number and the next order's SortID go to
                // UpdateSortIDForChaDan.
                new AwsMainForm(ConnStr, DBIP).UpdateSortIDForChaDan(no, Convert.ToString(next.Rows[0]["WorkOrderNo"]), Convert.ToInt32(next.Rows[0]["SortID"]));
            }))
            {
                Raise("RefreshWorkOrderList");
                Try(Reload);
            }
        }

        /// <summary>Deletes a waiting order (not one that is running or done).</summary>
        private void Delete()
        {
            if (!Required(txtWorkOrderNo, "工单号")) return;
            string no = txtWorkOrderNo.Text.Trim();
            // The running order cannot be deleted; the confirmation is asked after this check.
            if (no == RunningOrder) { Message("A0068", "生产中的工单不能修改"); return; }
            if (!Confirm("A0054", "确认删除?")) return;
            // Both deletes apply only while the order is in state 1. The formula lines go first,
            // and only if the order is still in that state, then the order itself. An order in any
            // other state is left whole, though the list still refreshes.
            if (Try(() => Db.ExecuteScalar("set xact_abort on; begin tran; delete from t_MFG_WorkOrderFormula where WorkOrderNo=@No and exists(select 1 from t_MFG_WorkOrder where WorkOrderNo=@No and OrderState=1); "
                + "delete from t_MFG_WorkOrder where WorkOrderNo=@No and OrderState=1; commit; select 1", new SqlParameter("@No", no))))
            {
                Raise("RefreshWorkOrderList");
                Try(Reload);
            }
        }
    }

    /// <summary>
    /// Chooses which of the bins holding the same material feeds a scale (MI0302): the chosen
    /// channel is enabled, the others of that scale and material disabled; the production screen
    /// then reads the bins again (BucketStock).
    /// </summary>
    [Export(typeof(IFormManageCompose)), ExportMetadata("name", "MI0302")]
    public class frm_MultiTankChoice : frmEventTemp
    {
        public frm_MultiTankChoice(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages, DictionaryEx<string, Hashtable> dicGlobalEvent)
        {
            Init(dicConfig, dicLanguages, dicFormLanguages, "frm_MultiTankChoice", "多料仓选择");
            this.dicGlobalEvent = dicGlobalEvent ?? this.dicGlobalEvent;
            DataGridView dgv = Grid("dgv", 100F);
            Button("btnChoose", "选用", () =>
            {
                if (dgv.CurrentRow == null) { Message("A0055", "请选择料仓"); return; }
                // The channel type and number of the selected row pick the scale channel to use.
                int channelType = Convert.ToInt32(Selected(dgv, "ChannelType")), channelNo = Convert.ToInt32(Selected(dgv, "ChannelNo"));
                // On this machine and channel type, every channel whose bin holds the same
                // material as the chosen channel's bin is updated: the chosen one is enabled and
                // the rest disabled. For example, choosing channel 5 when channels 2 and 5 both
                // feed material M01 sets 5 to 1 and 2 to 0. Channels of other materials are
                // untouched, and the returned row count is not used.
                if (Try(() => new dbHelper.DB(ConnStr, DBIP).ExecuteScalar(
                    "update c set IsEnabled = CASE WHEN c.ChannelNo=@ChannelNo THEN 1 ELSE 0 END from t_BAS_MachineChannels c join t_BAS_Buckets b on b.id=c.BucketID "
                    + "where c.MachineID=@MachineID and c.ChannelType=@ChannelType and b.MaterialNo=(select b2.MaterialNo from t_BAS_MachineChannels c2 join t_BAS_Buckets b2 on b2.id=c2.BucketID "
                    + "where c2.MachineID=@MachineID and c2.ChannelType=@ChannelType and c2.ChannelNo=@ChannelNo); select @@ROWCOUNT",
                    new SqlParameter("@ChannelNo", channelNo), new SqlParameter("@ChannelType", channelType), new SqlParameter("@MachineID", int.Parse(Common.Mtd.MachineID)))))
                {
                    // BucketStock is raised and the grid reloaded only after the update succeeds.
                    Raise("BucketStock");
                    Try(() => dgv.DataSource = new AutoScale.DAL.AWS.D_TanksConfig(ConnStr, DBIP).GetChannelsTanks());
                }
            });
            Load += (s, e) => Try(() => dgv.DataSource = new AutoScale.DAL.AWS.D_TanksConfig(ConnStr, DBIP).GetChannelsTanks());
        }
    }

    /// <summary>Edits a running order's speed, drop, tolerance and inch (MI0303); the production screen then takes them (WorkingParameter).</summary>
    [Export(typeof(IFormManageCompose)), ExportMetadata("name", "MI0303")]
    public class frm_WorkingParameterModify : frmEventTemp
    {
        /// <summary>
        /// Holds the last queried table, which the grid edits and Save reads; it is null until a
        /// query succeeds.
        /// </summary>
        private DataTable parameters;

        public frm_WorkingParameterModify(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages, Dictionary<string, string> dicLoginUser, DictionaryEx<string, Hashtable> dicGlobalEvent)
        {
            Init(dicConfig, dicLanguages, dicFormLanguages, "frm_WorkingParameterModify", "称量参数修改");
            this.dicLoginUser = dicLoginUser ?? this.dicLoginUser;
            this.dicGlobalEvent = dicGlobalEvent ?? this.dicGlobalEvent;
            // The box starts with the running order, read after dicGlobalEvent was replaced above,
            // so this line must stay after that assignment.
            TextBox txtWorkOrderNo = Field("工单号", new TextBox { Name = "txtWorkOrderNo", Text = RunningOrder });
            Button("btnLoad", "查询", () =>
            {
                if (!Required(txtWorkOrderNo, "工单号")) return;
                Try(() => parameters = new AwsMainForm(ConnStr, DBIP).GetWorkingParameter(txtWorkOrderNo.Text.Trim()));
                // The grid is rebound to parameters even when the query failed, so it then shows
                // the previous result, or nothing.
                dgvParameters.DataSource = parameters;
            });
            Button("btnSave", "保存", () =>
            {
                if (parameters == null) { Message("A0069", "请先查询"); return; }
                // EndEdit commits the cell still being edited, so its value reaches parameters
                // before the rows are read.
                dgvParameters.EndEdit();
                string no = txtWorkOrderNo.Text.Trim();
                // Builds one FormulaEntryModel per row. The formula GUID is taken only when the
                // column exists, a DBNull step stays null, and the four numeric cells go through
                // Number.
                var lines = parameters.AsEnumerable().Select(r => new FormulaEntryModel
                {
                    id = Convert.ToInt32(r["id"]), MaterialNo = Convert.ToString(r["MaterialNo"]),
                    MFormulaGUID = parameters.Columns.Contains("FormulaGUID") ? Convert.ToString(r["FormulaGUID"]) : null,
                    StepNo = r["StepNo"] == DBNull.Value ? (int?)null : Convert.ToInt32(r["StepNo"]),
                    Speed1 = Number(r["Speed1"]), DropDiff = Number(r["DropDiff"]), Tolerance = Number(r["Tolerance"]), Inch = Number(r["Inch"])
                }).ToList();
                // WorkingParameter carries the order number and is raised only after the update
                // succeeds.
                if (Try(() => new AwsMainForm(ConnStr, DBIP).UpdateWorkingParameter(lines)))
                    Raise("WorkingParameter", new Hashtable { { "WorkOrderNo", no } });
            });
            // Created after the buttons; their handlers read this field only when clicked, after
            // the constructor has assigned it.
            dgvParameters = Grid("dgv", 100F);
            dgvParameters.ReadOnly = false;
        }

        private readonly DataGridView dgvParameters;

        /// <summary>
        /// Turns a cell into a decimal with null or DBNull read as 0. For example, DBNull gives 0m
        /// and 1.5 gives 1.5.
        /// </summary>
        private static decimal Number(object value)
        {
            return value == null || value == DBNull.Value ? 0m : Convert.ToDecimal(value);
        }
    }
}
