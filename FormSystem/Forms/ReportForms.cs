/*
 * Puts each stored report behind one shared query form. The form offers a date range, an optional
 * text filter, a query button and a grid. Each exported report form sets up that template through
 * Report with a query delegate. The delegate usually comes from Rows, or is a lambda around
 * Select, which adds the time range and filter conditions before the caller's grouping and order.
 * Query checks the range, turns the end date into an exclusive next-day bound, and binds the
 * returned table to the grid. frm_ReportView opens any of these reports from a single list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using ComponentParts;

namespace FormSystem.Forms
{
    /// <summary>
    /// Template of the reports: a date range, a text filter where the report has one, a query
    /// button and the grid. A range that starts after it ends is refused before querying.
    /// </summary>
    public class frmReportTemp : frmListTemp
    {
        /// <summary>
        /// The pickers default to the last seven days up to today; only their date parts are used
        /// when querying.
        /// </summary>
        protected readonly DateTimePicker dtpFrom, dtpTo;
        protected readonly TextBox txtFilter;
        protected readonly DataGridView dgv;
        /// <summary>
        /// Set by Report and called on each query click; it receives the start date, the exclusive
        /// end and the trimmed filter text.
        /// </summary>
        private Func<DateTime, DateTime, string, DataTable> query;

        public frmReportTemp()
        {
            dtpFrom = Field("从", new DateTimePicker { Name = "dtpFrom", Format = DateTimePickerFormat.Short, Value = DateTime.Today.AddDays(-7) }, 110);
            dtpTo = Field("到", new DateTimePicker { Name = "dtpTo", Format = DateTimePickerFormat.Short, Value = DateTime.Today }, 110);
            txtFilter = Field(null, new TextBox { Name = "txtFilter" });
            Button("btnQuery", "查询", Query);
            dgv = Grid("dgv", 100F);
        }

        /// <summary>Sets the report up with its query; without a <paramref name="filter"/> caption there is no text filter.</summary>
        protected void Report(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages,
            string name, string title, string filter, Func<DateTime, DateTime, string, DataTable> query)
        {
            // Init comes first so the base form has its configuration and captions before the
            // query and filter box are set.
            Init(dicConfig, dicLanguages, dicFormLanguages, name, title);
            this.query = query;
            // A null caption hides the filter box; its text is still passed to the query, but Rows
            // and Select ignore it when no filter columns are given.
            txtFilter.Visible = filter != null;
            new ToolTip().SetToolTip(txtFilter, filter);
        }

        /// <summary>
        /// Gets its result from the delegate set by Report; the button wired in the constructor is
        /// its only caller.
        /// </summary>
        private void Query()
        {
            // Compares dates only, so the same day in both pickers is a valid one-day range.
            if (dtpFrom.Value.Date > dtpTo.Value.Date)
            {
                Message("A0070", "开始日期不能晚于结束日期");
                return;
            }
            // The end becomes midnight after the chosen day, so the whole last day is included:
            // 1st to 3rd queries from 1st 00:00 up to but not including 4th 00:00.
            DateTime from = dtpFrom.Value.Date, to = dtpTo.Value.Date.AddDays(1);
            string filter = txtFilter.Text.Trim();
            // Try runs the query and sets the grid source only if nothing throws; a failed query
            // leaves the previous rows on screen.
            Try(() => dgv.DataSource = query(from, to, filter));
        }

        /// <summary>
        /// Runs <paramref name="select"/> on the rows whose <paramref name="time"/> falls in the
        /// range and, with a filter, whose <paramref name="filterColumns"/> contain it; then
        /// <paramref name="tail"/> (grouping and order).
        /// </summary>
        protected DataTable Select(string select, string time, string tail, DateTime from, DateTime to, string filter, params string[] filterColumns)
        {
            // Half-open range on the time column, matching the exclusive end built in Query.
            string where = " where " + time + " >= @From and " + time + " < @To";
            // With columns WorkOrderNo and MaterialNo and filter "A1", this adds " and
            // (WorkOrderNo like @Filter or MaterialNo like @Filter)"; an empty filter adds
            // nothing.
            if (filterColumns.Length > 0 && !string.IsNullOrEmpty(filter))
                where += " and (" + string.Join(" or ", filterColumns.Select(c => c + " like @Filter")) + ")";
            // The tail is appended after a space, so a tail starting with "and" extends the where
            // clause before its own group by or order by; @Filter is always sent, as "%…%", even
            // when the clause does not use it.
            return new dbHelper.DB(ConnStr, DBIP).ExecuteDataTable(select + where + " " + tail,
                new SqlParameter("@From", from), new SqlParameter("@To", to), new SqlParameter("@Filter", "%" + filter + "%"));
        }

        /// <summary>The rows of one table in the range, newest first.</summary>
        protected Func<DateTime, DateTime, string, DataTable> Rows(string table, string time, params string[] filterColumns)
        {
            // Every row of the table in the range, newest first; the filter matches any of the
            // given columns as a substring.
            return (from, to, filter) => Select("select * from " + table, time, "order by " + time + " desc", from, to, filter, filterColumns);
        }
    }

    /// <summary>
    /// Exported for composition as IFormManageCompose under the metadata name; the other report
    /// forms are exported the same way under their own names.
    /// </summary>
    [Export(typeof(IFormManageCompose)), ExportMetadata("name", "MI0401")]
    public class frm_Rpt_WeighingRecord : frmReportTemp
    {
        public frm_Rpt_WeighingRecord(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages)
        {
            // Weighing records filtered on work order or material number.
            Report(dicConfig, dicLanguages, dicFormLanguages, "frm_Rpt_WeighingRecord", "称量记录", "工单/原料", Rows("t_MFG_WeighingRecord", "WeighTime", "WorkOrderNo", "MaterialNo"));
        }
    }

    [Export(typeof(IFormManageCompose)), ExportMetadata("name", "MI0403")]
    public class frm_Rpt_ErrorLog : frmReportTemp
    {
        public frm_Rpt_ErrorLog(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages)
        {
            // Alarm log filtered on alarm code or message.
            Report(dicConfig, dicLanguages, dicFormLanguages, "frm_Rpt_ErrorLog", "报警记录", "报警代码/内容", Rows("t_SYS_AlarmLog", "AlarmTime", "AlarmCode", "AlarmMsg"));
        }
    }

    /// <summary>Each work order's batches: how many materials, the weight, first and last weighing.</summary>
    [Export(typeof(IFormManageCompose)), ExportMetadata("name", "MI0405")]
    public class frm_Rpt_WorkOrderBatch : frmReportTemp
    {
        public frm_Rpt_WorkOrderBatch(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages, Dictionary<string, string> dicLoginUser)
        {
            // Groups valid weighings per work order and batch; the left joins keep batches whose
            // work order or formula row is missing, with those columns null.
            Report(dicConfig, dicLanguages, dicFormLanguages, "frm_Rpt_WorkOrderBatch", "工单批次", "工单", (from, to, filter) => Select(
                "select r.WorkOrderNo, f.FormulaCode, f.FormulaName, w.TargetBatchNum, r.Batch, COUNT(*) Materials, SUM(r.WeighingValue) Weight, MIN(r.WeighTime) StartTime, MAX(r.WeighTime) EndTime "
                + "from t_MFG_WeighingRecord r left join t_MFG_WorkOrder w on w.WorkOrderNo=r.WorkOrderNo left join t_MFG_Formula f on f.GUID=w.FormulaGUID",
                "r.WeighTime", "and r.IsValid=1 group by r.WorkOrderNo, f.FormulaCode, f.FormulaName, w.TargetBatchNum, r.Batch order by r.WorkOrderNo, r.Batch", from, to, filter, "r.WorkOrderNo"));
        }
    }

    [Export(typeof(IFormManageCompose)), ExportMetadata("name", "MI0406")]
    public class frm_Rpt_WeighingRecheckRecord : frmReportTemp
    {
        public frm_Rpt_WeighingRecheckRecord(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages)
        {
            // Recheck records filtered on work order only.
            Report(dicConfig, dicLanguages, dicFormLanguages, "frm_Rpt_WeighingRecheckRecord", "复检记录", "工单", Rows("t_MFG_WeighingRecheckRecord", "CreateTime", "WorkOrderNo"));
        }
    }

    /// <summary>The weight of each material used in the range.</summary>
    [Export(typeof(IFormManageCompose)), ExportMetadata("name", "MI0407")]
    public class frm_Rpt_MaterialConsumption : frmReportTemp
    {
        public frm_Rpt_MaterialConsumption(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages)
        {
            // Counts and sums valid weighings per material, filtered on material number or part
            // name; the left join keeps materials with no part row.
            Report(dicConfig, dicLanguages, dicFormLanguages, "frm_Rpt_MaterialConsumption", "原料消耗", "原料", (from, to, filter) => Select(
                "select r.MaterialNo, p.PartName, COUNT(*) Weighings, SUM(r.WeighingValue) Weight from t_MFG_WeighingRecord r left join t_BAS_Parts p on p.PartNo=r.MaterialNo",
                "r.WeighTime", "and r.IsValid=1 group by r.MaterialNo, p.PartName order by r.MaterialNo", from, to, filter, "r.MaterialNo", "p.PartName"));
        }
    }

    /// <summary>The stock received into bins: the barcodes taken in, with their material and weight.</summary>
    [Export(typeof(IFormManageCompose)), ExportMetadata("name", "MI0408")]
    public class frm_Rpt_MaterialStoring : frmReportTemp
    {
        public frm_Rpt_MaterialStoring(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages)
        {
            // Rows with a null barcode are left out by the tail; the filter matches material or
            // bin number.
            Report(dicConfig, dicLanguages, dicFormLanguages, "frm_Rpt_MaterialStoring", "原料入库", "原料/料仓", (from, to, filter) => Select(
                "select s.AreaNo, s.BucketNo, s.MaterialNo, s.Barcode, s.Qty, s.op1 Operator, s.CreateTime from"
                + new AutoScale.DAL.CommonClass.D_Mtd(ConnStr, DBIP).GetTanks() + "LineInventory.dbo.t_BAS_BucketStock s",
                "s.CreateTime", "and s.Barcode is not null order by s.CreateTime desc", from, to, filter, "s.MaterialNo", "s.BucketNo"));
        }
    }

    /// <summary>Set against weighed weight per formula and material, with the deviation.</summary>
    [Export(typeof(IFormManageCompose)), ExportMetadata("name", "MI0409")]
    public class frm_Rpt_DataAnalyse : frmReportTemp
    {
        public frm_Rpt_DataAnalyse(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages)
        {
            // The inner join drops weighings with no matching set line. ISNULL maps a null step to
            // 0 on both sides, so null steps match each other.
            Report(dicConfig, dicLanguages, dicFormLanguages, "frm_Rpt_DataAnalyse", "数据分析", "配方/原料", (from, to, filter) => Select(
                "select f.FormulaCode, r.MaterialNo, COUNT(*) Weighings, AVG(o.MaterialWeight) SetWeight, AVG(r.WeighingValue) ActualWeight, "
                + "AVG(r.WeighingValue - o.MaterialWeight) Deviation, MAX(ABS(r.WeighingValue - o.MaterialWeight)) MaxDeviation "
                + "from t_MFG_WeighingRecord r join t_MFG_WorkOrderFormula o on o.WorkOrderNo=r.WorkOrderNo and o.MaterialNo=r.MaterialNo and ISNULL(o.StepNo,0)=ISNULL(r.StepNo,0) "
                + "left join t_MFG_WorkOrder w on w.WorkOrderNo=r.WorkOrderNo left join t_MFG_Formula f on f.GUID=w.FormulaGUID",
                "r.WeighTime", "and r.IsValid=1 group by f.FormulaCode, r.MaterialNo order by f.FormulaCode, r.MaterialNo", from, to, filter, "f.FormulaCode", "r.MaterialNo"));
        }
    }

    [Export(typeof(IFormManageCompose)), ExportMetadata("name", "MI0411")]
    public class frm_Rpt_AutoCalibrateRecord : frmReportTemp
    {
        public frm_Rpt_AutoCalibrateRecord(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages, Dictionary<string, string> dicLoginUser)
        {
            // No filter caption and no filter columns, so only the date range applies.
            Report(dicConfig, dicLanguages, dicFormLanguages, "frm_Rpt_AutoCalibrateRecord", "自动标定记录", null, Rows("t_MFG_AutoCalibrateRecord", "CheckTime"));
        }
    }

    /// <summary>The operation log, filtered by the screen it was made on (the operation types of the log).</summary>
    [Export(typeof(IFormManageCompose)), ExportMetadata("name", "MI0412")]
    public class frm_Rpt_OperationLog : frmReportTemp
    {
        public frm_Rpt_OperationLog(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages)
        {
            // Added before Report, so the combo box sits ahead of the hidden text filter in the
            // form's layout.
            ComboBox cbForm = Field("画面", new ComboBox { Name = "cbForm", DropDownStyle = ComboBoxStyle.DropDownList }, 160);
            // The query ignores the text filter and uses the selected value of the combo box,
            // matched as a substring of OperatingForm; a null selection gives an empty string and
            // therefore no filter.
            Report(dicConfig, dicLanguages, dicFormLanguages, "frm_Rpt_OperationLog", "操作日志", null, (from, to, filter) => Select("select * from t_SYS_OperationLog", "OperatingTime",
                "order by OperatingTime desc", from, to, Convert.ToString(cbForm.SelectedValue), "OperatingForm"));
            // The screen list is filled when the form loads; if the lookup throws, Try handles it
            // and the combo box stays empty.
            Load += (s, e) => Try(() =>
            {
                DataTable types = new AutoScale.DAL.AWS.D_AppConfig(ConnStr, DBIP).getOperationType();
                // The blank first row has an empty code, so choosing it queries every screen.
                DataRow all = types.NewRow();
                all["OperatingForm"] = "";
                all["OperatingFormcode"] = "";
                types.Rows.InsertAt(all, 0);
                // Display and value members are set before the data source, so binding uses the
                // right columns from the start.
                cbForm.DisplayMember = "OperatingForm";
                cbForm.ValueMember = "OperatingFormcode";
                cbForm.DataSource = types;
            });
        }
    }

    [Export(typeof(IFormManageCompose)), ExportMetadata("name", "MI0413")]
    public class frm_Rpt_ProductionStatistics : frmReportTemp
    {
        public frm_Rpt_ProductionStatistics(Dictionary<string, string> dicConfig, Dictionary<string, string> dicLoginUser, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages)
        {
            // Uses its own data access instead of Select. AddDays(-1) turns the exclusive end back
            // into the chosen last day: picking the 3rd passes 3rd 00:00. The text filter is
            // ignored.
            Report(dicConfig, dicLanguages, dicFormLanguages, "frm_Rpt_ProductionStatistics", "生产统计", null,
                (from, to, filter) => new AutoScale.DAL.Forms.D_Rpt_WeighingRecord(ConnStr, DBIP).GetProductionStatistics(from, to.AddDays(-1)));
        }
    }

    /// <summary>The batches the mixer discharged: the completion barcode written at each discharge.</summary>
    [Export(typeof(IFormManageCompose)), ExportMetadata("name", "MI0414")]
    public class frm_Rpt_DischargeCompleteRecord : frmReportTemp
    {
        public frm_Rpt_DischargeCompleteRecord(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages)
        {
            // Completion barcodes filtered on work order or barcode.
            Report(dicConfig, dicLanguages, dicFormLanguages, "frm_Rpt_DischargeCompleteRecord", "排胶完成记录", "工单/条码", Rows("t_MFG_WorkOrderCompletionBarcode", "CreateTime", "WorkOrderNo", "Barcode"));
        }
    }

    /// <summary>The reports from one list (MI0510).</summary>
    [Export(typeof(IFormManageCompose)), ExportMetadata("name", "MI0510")]
    public class frm_ReportView : frmListTemp
    {
        public frm_ReportView(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages)
        {
            Init(dicConfig, dicLanguages, dicFormLanguages, "frm_ReportView", "报表查看");
            // An empty login-user dictionary, passed only to the report constructors that take
            // one.
            var dicLoginUser = new Dictionary<string, string>();
            // Captions and factories in display order; list positions map one to one onto these
            // entries, so both must keep the same order.
            var reports = new List<KeyValuePair<string, Func<Form>>>
            {
                new KeyValuePair<string, Func<Form>>("称量记录", () => new frm_Rpt_WeighingRecord(dicConfig, dicLanguages, dicFormLanguages)),
                new KeyValuePair<string, Func<Form>>("报警记录", () => new frm_Rpt_ErrorLog(dicConfig, dicLanguages, dicFormLanguages)),
                new KeyValuePair<string, Func<Form>>("工单批次", () => new frm_Rpt_WorkOrderBatch(dicConfig, dicLanguages, dicFormLanguages, dicLoginUser)),
                new KeyValuePair<string, Func<Form>>("复检记录", () => new frm_Rpt_WeighingRecheckRecord(dicConfig, dicLanguages, dicFormLanguages)),
                new KeyValuePair<string, Func<Form>>("原料消耗", () => new frm_Rpt_MaterialConsumption(dicConfig, dicLanguages, dicFormLanguages)),
                new KeyValuePair<string, Func<Form>>("原料入库", () => new frm_Rpt_MaterialStoring(dicConfig, dicLanguages, dicFormLanguages)),
                new KeyValuePair<string, Func<Form>>("数据分析", () => new frm_Rpt_DataAnalyse(dicConfig, dicLanguages, dicFormLanguages)),
                new KeyValuePair<string, Func<Form>>("自动标定记录", () => new frm_Rpt_AutoCalibrateRecord(dicConfig, dicLanguages, dicFormLanguages, dicLoginUser)),
                new KeyValuePair<string, Func<Form>>("操作日志", () => new frm_Rpt_OperationLog(dicConfig, dicLanguages, dicFormLanguages)),
                new KeyValuePair<string, Func<Form>>("生产统计", () => new frm_Rpt_ProductionStatistics(dicConfig, dicLoginUser, dicLanguages, dicFormLanguages)),
                new KeyValuePair<string, Func<Form>>("排胶完成记录", () => new frm_Rpt_DischargeCompleteRecord(dicConfig, dicLanguages, dicFormLanguages))
            };
            ListBox list = Field(null, new ListBox { Name = "lbReports", Height = 300 }, 300);
            // Adding the keys in list order keeps SelectedIndex valid as an index into reports.
            list.Items.AddRange(reports.Select(r => (object)r.Key).ToArray());
            Button("btnOpen", "打开", () =>
            {
                // With nothing selected the button does nothing.
                if (list.SelectedIndex < 0) return;
                // A new report form is built on each click, shown modally over this form and
                // disposed once it closes.
                using (Form report = reports[list.SelectedIndex].Value()) report.ShowDialog(this);
            });
        }
    }
}
