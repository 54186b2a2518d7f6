/*
 * Keeps the AMMWS database within a size and offers clean-up and backup screens. DataClear.Size
 * adds up the rows of the table D_MainForm.getAMMWSSize returns, and Delete sends one batch of
 * deletes bound to a single @Before parameter. Action drives both from the VerifyCapacity setting,
 * while the DBDataClear form calls the same two statics with a date the user picks.
 * PCDataBackRestore runs a BACKUP or RESTORE batch through dbHelper.DB, passing the chosen file as
 * @File. Both forms read connstring and DBIP from _systemConfig.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using ComponentParts;

namespace SystemSettings.Class
{
    /// <summary>
    /// Keeps the database within its size: with the VerifyCapacity setting ("limit in MB,days to
    /// keep", e.g. "8000,90"), production data older than the days kept is deleted once the
    /// AMMWS files pass the limit.
    /// </summary>
    public class DataClear : IActionCompose
    {
        /// <summary>The tables of production data, each with the column that dates its rows.</summary>
        private static readonly string[][] Tables =
        {
            new[] { "t_MFG_WeighingRecord", "WeighTime" }, new[] { "t_MFG_WeighingRecheckRecord", "CreateTime" },
            new[] { "t_MFG_WeighingRecordBarcode", "CreateTime" }, new[] { "t_MFG_WorkOrderCompletionBarcode", "CreateTime" },
            new[] { "t_MFG_ProcessTypeRecord", "CreateTime" }, new[] { "t_MFG_ProcessDataCollection", "CreateTime" },
            new[] { "t_MFG_AutoCalibrateRecord", "CheckTime" }, new[] { "t_SYS_AlarmLog", "AlarmTime" }, new[] { "t_SYS_OperationLog", "OperatingTime" }
        };

        private readonly Dictionary<string, string> dicConfig;

        public DataClear(Dictionary<string, string> dicConfig, Dictionary<string, string> dicLoginUser, Dictionary<string, Hashtable> dicLanguages)
        {
            // A null configuration becomes an empty one, so Setting never throws; Action then
            // returns null because VerifyCapacity is missing.
            this.dicConfig = dicConfig ?? new Dictionary<string, string>();
        }

        private string Setting(string key)
        {
            string value;
            // A missing key gives null, which Action reads as "no setting".
            return dicConfig.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>The database's size in MB (the AMMWS files).</summary>
        public static double Size(Dictionary<string, string> dicConfig)
        {
            string conn, ip;
            // An absent key leaves conn or ip null, and they are passed on to D_MainForm as they
            // are.
            dicConfig.TryGetValue("connstring", out conn);
            dicConfig.TryGetValue("DBIP", out ip);
            DataTable files = new AutoScale.DAL.D_MainForm(conn, ip).getAMMWSSize();
            return files.AsEnumerable().Sum(r => Convert.ToDouble(r[files.Columns.Count - 1]));
        }

        /// <summary>Deletes the production data dated before <paramref name="before"/>, and the finished orders last changed then.</summary>
        public static int Delete(Dictionary<string, string> dicConfig, DateTime before)
        {
            string conn, ip;
            dicConfig.TryGetValue("connstring", out conn);
            dicConfig.TryGetValue("DBIP", out ip);
            // Only table and column names from the fixed Tables list are formatted into the text;
            // the date goes in as @Before, shared by every statement. Rows dated exactly at the
            // cut-off are kept, because the test is strict. Formulas and processes of finished
            // orders (OrderState 3) are found through a subquery on t_MFG_WorkOrder, so they must
            // be deleted before the orders themselves. @@ROWCOUNT reports only the last delete, so
            // the returned int counts just the orders removed.
            string sql = string.Join("; ", Tables.Select(t => string.Format("delete from {0} where {1} < @Before", t[0], t[1])))
                + "; delete from t_MFG_WorkOrderFormula where WorkOrderNo in (select WorkOrderNo from t_MFG_WorkOrder where OrderState=3 and UpdateTime < @Before)"
                + "; delete from t_MFG_WorkOrderProcess where WorkOrderNo in (select WorkOrderNo from t_MFG_WorkOrder where OrderState=3 and UpdateTime < @Before)"
                + "; delete from t_MFG_WorkOrder where OrderState=3 and UpdateTime < @Before; select @@ROWCOUNT";
            return Convert.ToInt32(new dbHelper.DB(conn, ip).ExecuteScalar(sql, new SqlParameter("@Before", before)));
        }

        /// <summary>Checks the size against VerifyCapacity and clears when it is passed; nothing without the setting. Returns what it did.</summary>
        public object Action(params object[] args)
        {
            // "8000,90" gives a limit of 8000 and 90 days. The limit is parsed with the invariant
            // culture, so a decimal point must be a dot. "8000" alone, or a second part that is
            // not an integer, keeps 90 days.
            string[] limits = (Setting("VerifyCapacity") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            double limit;
            // No setting or an unreadable limit returns null, the same result as a failure inside
            // the try.
            if (limits.Length == 0 || !double.TryParse(limits[0], NumberStyles.Number, CultureInfo.InvariantCulture, out limit)) return null;
            int days;
            if (limits.Length < 2 || !int.TryParse(limits[1], out days)) days = 90;
            try
            {
                double size = Size(dicConfig);
                // At or under the limit, Action returns an empty string. A caller can therefore
                // tell "checked, nothing to do" from null (no setting or failed) and "cleared".
                if (size <= limit) return string.Empty;
                // The cut-off is midnight at the start of the day, that many days back. With 90
                // days, everything dated before that midnight goes.
                Delete(dicConfig, DateTime.Today.AddDays(-days));
                Common.Log.GetIns().WriteReadmeLog(new ArrayList { string.Format("database {0} MB > {1} MB: data before {2:yyyy-MM-dd} deleted", size, limit, DateTime.Today.AddDays(-days)) }, Common.Log.LogType.DB, "DataClear");
                return "cleared";
            }
            catch (Exception ex)
            {
                // Any failure, whether in the size query or the delete, is logged and gives null
                // rather than an exception.
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.DB);
                return null;
            }
        }

        public Dictionary<string, Hashtable> GetMultilingual()
        {
            return new Dictionary<string, Hashtable>();
        }
    }
}

namespace SystemSettings
{
    /// <summary>Data clean-up (MI0509): the database's size, and deleting production data older than a date.</summary>
    public class DBDataClear : FrmTemp
    {
        public DBDataClear(Dictionary<string, string> dicConfig, Dictionary<string, string> dicLoginUser, Dictionary<string, Hashtable> dicLanguages)
            : base(dicConfig, dicLoginUser, dicLanguages)
        {
            Name = "DBDataClear";
            Text = "数据清理";
            ClientSize = new System.Drawing.Size(420, 160);
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, Padding = new Padding(10) };
            Label lblSize = new Label { Name = "lblSize", AutoSize = true, Width = 380 };
            // The default of 90 days back matches the default days that Action uses.
            DateTimePicker dtpBefore = new DateTimePicker { Name = "dtpBefore", Format = DateTimePickerFormat.Short, Value = DateTime.Today.AddDays(-90) };
            Button btnClear = new Button { Name = "btnClear", Text = "清理" };
            panel.Controls.AddRange(new Control[] { lblSize, new Label { Text = "清理此日期之前的数据", AutoSize = true }, dtpBefore, btnClear });
            Controls.Add(panel);
            // Index 0 brings the panel to the front of the z-order. WinForms docks that control
            // last, so its Fill takes only the space left by any docked controls the base form
            // adds.
            Controls.SetChildIndex(panel, 0);
            btnClear.Click += (s, e) =>
            {
                // Yesterday is the latest date accepted. Delete keeps rows on or after the cut-off
                // midnight, so today's data can never be removed from this form.
                if (dtpBefore.Value.Date > DateTime.Today.AddDays(-1)) { MessageBox.Show(this, GetFrmMappingCtrlName("A0071", "只能清理今天以前的数据"), Text); return; }
                if (MessageBox.Show(this, GetFrmMappingCtrlName("A0054", "确认删除?"), Text, MessageBoxButtons.YesNo) != DialogResult.Yes) return;
                try
                {
                    // Only the date part is passed, so the cut-off is midnight of the picked day.
                    // The deleted count is not used; the size label is read again afterwards.
                    SystemSettings.Class.DataClear.Delete(_systemConfig, dtpBefore.Value.Date);
                    lblSize.Text = string.Format("AMMWS: {0:0.0} MB", SystemSettings.Class.DataClear.Size(_systemConfig));
                }
                catch (Exception ex) { MessageBox.Show(this, ex.Message, Text); }
            };
            Load += (s, e) =>
            {
                fromInitialize();
                // A failure here is shown in the label itself instead of a dialog, so the form
                // still opens.
                try { lblSize.Text = string.Format("AMMWS: {0:0.0} MB", SystemSettings.Class.DataClear.Size(_systemConfig)); }
                catch (Exception ex) { lblSize.Text = ex.Message; }
            };
            SetFormSize();
        }
    }

    /// <summary>Database backup and restore (MI0508): AMMWS to a .bak file the user picks, and back.</summary>
    public class PCDataBackRestore : FrmTemp
    {
        public PCDataBackRestore(Dictionary<string, string> dicConfig, Dictionary<string, string> dicLoginUser, Dictionary<string, Hashtable> dicLanguages)
            : base(dicConfig, dicLoginUser, dicLanguages)
        {
            Name = "PCDataBackRestore";
            Text = "数据备份与还原";
            ClientSize = new System.Drawing.Size(320, 110);
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, Padding = new Padding(10) };
            Button btnBackup = new Button { Name = "btnBackup", Text = "备份", Width = 120 }, btnRestore = new Button { Name = "btnRestore", Text = "还原", Width = 120 };
            panel.Controls.AddRange(new Control[] { btnBackup, btnRestore });
            Controls.Add(panel);
            Controls.SetChildIndex(panel, 0);
            btnBackup.Click += (s, e) =>
            {
                // The suggested name carries the time to the minute. WITH INIT overwrites any
                // backup sets already in that file. SQL Server opens the path on its own machine,
                // so the chosen path must be valid where the server runs.
                using (var dialog = new SaveFileDialog { Filter = "*.bak|*.bak", FileName = "AMMWS_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".bak" })
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        Run("BACKUP DATABASE [AMMWS] TO DISK = @File WITH INIT", dialog.FileName);
            };
            btnRestore.Click += (s, e) =>
            {
                using (var dialog = new OpenFileDialog { Filter = "*.bak|*.bak" })
                    if (dialog.ShowDialog(this) == DialogResult.OK && MessageBox.Show(this, GetFrmMappingCtrlName("A0072", "还原将覆盖当前数据，确认?"), Text, MessageBoxButtons.YesNo) == DialogResult.Yes)
                        Run("USE [master]; ALTER DATABASE [AMMWS] SET SINGLE_USER WITH ROLLBACK IMMEDIATE; RESTORE DATABASE [AMMWS] FROM DISK = @File WITH REPLACE; ALTER DATABASE [AMMWS] SET MULTI_USER", dialog.FileName);
            };
            Load += (s, e) => fromInitialize();
            SetFormSize();
        }

        private void Run(string sql, string file)
        {
            string conn, ip;
            _systemConfig.TryGetValue("connstring", out conn);
            _systemConfig.TryGetValue("DBIP", out ip);
            try
            {
                // A trailing select 1 gives the batch a scalar result. The success message appears
                // only when no exception is raised.
                new dbHelper.DB(conn, ip).ExecuteScalar(sql + "; select 1", new SqlParameter("@File", file));
                MessageBox.Show(this, GetFrmMappingCtrlName("A0047", "执行成功"), Text);
            }
            catch (Exception ex)
            {
                Common.Log.GetIns().WriteErrorLog(ex, Common.Log.LogType.DB);
                MessageBox.Show(this, ex.Message, Text);
            }
        }
    }
}
