/*
 * Checks each scale against a calibration weight. Load builds one grid row and one
 * AutoCheckSetting per character of ScaleType. It opens a session and read group for each scale
 * whose matching server has a ManualMode group. The button sends an asynchronous read to every
 * ticked scale. The read callback converts the weight, compares it with the calibration weight
 * within the tolerance, updates the row on the UI thread and hands the result to Keep for logging
 * and storage. Load must run before the button is used, and sessions are disposed when the form
 * closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Common;
using ControllerLib.Business.Component;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Device;
using ControllerLib.Business.Enum;

namespace AutoScale.Forms.ScaleConfig
{
    /// <summary>
    /// The scale check with standard weights (MI0514): with the AutoCheckScaleParam setting
    /// ("Y-20,10-0.5": on, powder and liquid calibration weights, tolerance) each scale's weight is
    /// read from its PLC and compared with its calibration weight; the result is shown and kept
    /// for the auto-calibration report (t_MFG_AutoCalibrateRecord).
    /// </summary>
    [Export(typeof(ComponentParts.IFormManageCompose)), ExportMetadata("name", "MI0514")]
    public class frmCheckScale : FormSystem.frmTemp
    {
        private readonly IOpcuaConfig OPCConfig;
        private readonly SystemStateModel SystemState;
        /// <summary>
        /// Every session opened in Load is disposed in the FormClosing handler.
        /// </summary>
        private readonly List<IOpcuaSession> sessions = new List<IOpcuaSession>();
        /// <summary>
        /// Filled in the same order as the grid rows, so check i always belongs to row i. The grid
        /// allows no adding or deleting of rows.
        /// </summary>
        private readonly List<AutoCheckSetting> checks = new List<AutoCheckSetting>();
        private readonly Dictionary<int, RealValueNotify> weights = new Dictionary<int, RealValueNotify>();
        /// <summary>
        /// Only scales that got a ManualMode read group appear here.
        /// </summary>
        private readonly Dictionary<int, IOpcuaGroup> groups = new Dictionary<int, IOpcuaGroup>();
        /// <summary>
        /// Set in Load and read by WeightRead and Keep.
        /// </summary>
        private decimal tolerance;
        private DataGridView dgv;
        private Button btnCheck;
        private Panel panel1;

        /// <summary>
        /// dicConfig and the language tables are fields of the base form. SetFormSize runs after
        /// the controls exist.
        /// </summary>
        public frmCheckScale(Dictionary<string, string> dicConfig, IOpcuaConfig OPCConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages, SystemStateModel SystemState)
        {
            InitializeComponent();
            this.dicConfig = dicConfig;
            this.OPCConfig = OPCConfig;
            this.dicLanguages = dicLanguages;
            this.dicFormLanguages = dicFormLanguages;
            this.SystemState = SystemState;
            SetFormSize();
        }

        /// <summary>
        /// The column Names are the keys that btnCheck_Click and WeightRead use to address cells.
        /// IsCheck is the only editable column.
        /// </summary>
        private void InitializeComponent()
        {
            panel1 = new Panel { Name = "panel1", Dock = DockStyle.Fill };
            dgv = new DataGridView
            {
                Name = "dgv", Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
                RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill, BackgroundColor = System.Drawing.Color.White
            };
            dgv.Columns.Add(new DataGridViewCheckBoxColumn { Name = "IsCheck", HeaderText = "检验" });
            dgv.Columns.Add(new DataGridViewTextBoxColumn { Name = "ScaleNo", HeaderText = "秤号", ReadOnly = true });
            dgv.Columns.Add(new DataGridViewTextBoxColumn { Name = "SetCheckValue", HeaderText = "砝码重量", ReadOnly = true });
            dgv.Columns.Add(new DataGridViewTextBoxColumn { Name = "RealValue", HeaderText = "实际重量", ReadOnly = true });
            dgv.Columns.Add(new DataGridViewTextBoxColumn { Name = "Result", HeaderText = "结果", ReadOnly = true });
            btnCheck = new Button { Name = "btnCheck", Text = "开始检验", Dock = DockStyle.Bottom, Height = 32 };
            btnCheck.Click += btnCheck_Click;
            panel1.Controls.Add(dgv);
            panel1.Controls.Add(btnCheck);
            ClientSize = new System.Drawing.Size(600, 325);
            Controls.Add(panel1);
            Controls.SetChildIndex(panel1, 0);
            Name = "frmCheckScale";
            Text = "秤校验";
            ShowIcon = false;
            Load += frmCheckScale_Load;
            FormClosing += (s, e) => sessions.ForEach(x => x.Dispose());
        }

        private void frmCheckScale_Load(object sender, EventArgs e)
        {
            try
            {
                setForm();
                int commType = 0;
                // CommType stays 0 when the key is missing or not an integer.
                if (dicConfig.ContainsKey("CommType")) int.TryParse(dicConfig["CommType"], out commType);
                // "Y-powder,liquid-tolerance": the liquid weight may be left out.
                string[] param = dicConfig.ContainsKey("AutoCheckScaleParam") ? dicConfig["AutoCheckScaleParam"].Split('-') : new[] { "N", "0", "0" };
                string[] calibration = param.Length > 1 ? param[1].Split(',') : new[] { "0" };
                // "Y-20,10-0.5" gives powder 20, liquid 10 and tolerance 0.5. If liquid is omitted
                // ("Y-20-0.5"), it equals powder. A non-number throws into the catch below, so
                // btnCheck.Enabled is never set.
                decimal powder = decimal.Parse(calibration[0], CultureInfo.InvariantCulture);
                decimal liquid = calibration.Length > 1 ? decimal.Parse(calibration[1], CultureInfo.InvariantCulture) : powder;
                tolerance = param.Length > 2 ? decimal.Parse(param[2], CultureInfo.InvariantCulture) : 0m;
                bool enabled = param[0] == "Y";
                // Each character is one scale, numbered from 1. 'P' means powder (CalibrateType 0)
                // and any other character liquid (1). So "PPL" checks scales 1 and 2 against 20
                // and scale 3 against 10.
                string scaleTypes = dicConfig.ContainsKey("ScaleType") && dicConfig["ScaleType"] != null ? dicConfig["ScaleType"] : string.Empty;
                for (int i = 0; i < scaleTypes.Length; i++)
                {
                    int scaleNo = i + 1;
                    bool isPowder = scaleTypes[i] == 'P';
                    AutoCheckSetting check = new AutoCheckSetting { ScaleNo = scaleNo, IsCheck = enabled, CalibrateType = (short)(isPowder ? 0 : 1), SetCheckValue = isPowder ? powder : liquid };
                    checks.Add(check);
                    weights[scaleNo] = new RealValueNotify();
                    dgv.Rows.Add(check.IsCheck, scaleNo, check.SetCheckValue, "", "");
                    Server server = global::AutoScale.SystemConfig.OPCServers.opcServices.FirstOrDefault(g => g.Name == "1" && g.CommType == commType && g.Num == scaleNo);
                    Group manual = server == null ? null : server.Groups.FirstOrDefault(g => g.Name == "ManualMode");
                    // A scale with no matching server or ManualMode group keeps its row but gets
                    // no group. Its read is then skipped and its Result stays blank.
                    if (manual == null) continue;
                    // WcfClient, or any comm type beyond OpcuaClient, uses ZJSession; all others
                    // use OpcuaSession.
                    IOpcuaSession session = server.CommType == CommTypeEnum.WcfClient || server.CommType > CommTypeEnum.OpcuaClient ? (IOpcuaSession)new ZJSession(OPCConfig, server) : new OpcuaSession(OPCConfig, server, "CheckScale" + scaleNo);
                    sessions.Add(session);
                    session.Create();
                    // Only items with ClientHandle 998 are read.
                    IOpcuaGroup group = session.CreateGroup(manual.Items.Where(it => it.ClientHandle == 998).ToList(), "CheckScale" + scaleNo);
                    // scaleNo is declared inside the loop, so each handler captures its own scale.
                    // The read handle is ignored.
                    group.AsyncReadComplete += (items, handle) => WeightRead(scaleNo, items);
                    groups[scaleNo] = group;
                }
                btnCheck.Enabled = enabled;
            }
            catch (Exception ex)
            {
                // On failure the error is logged, and the rows added so far stay.
                Log.GetIns().WriteErrorLog(ex, Log.LogType.Scale);
            }
        }

        /// <summary>Reads the weight on every scale chosen for the check; not while the machine is batching.</summary>
        private void btnCheck_Click(object sender, EventArgs e)
        {
            if (SystemState != null && SystemState.Running)
            {
                MessageBox.Show(LanguageTips("A0077", "机台正在运转,无法校验"));
                return;
            }
            // Commits a pending check-box edit so the IsCheck value read below matches the last
            // click.
            dgv.EndEdit();
            foreach (DataGridViewRow row in dgv.Rows)
            {
                // Relies on row index equalling the index in checks.
                AutoCheckSetting check = checks[row.Index];
                check.IsCheck = Convert.ToBoolean(row.Cells["IsCheck"].Value);
                // Clears the previous result before the new read.
                check.IsComplete = false;
                row.Cells["Result"].Value = "";
                IOpcuaGroup group;
                if (!check.IsCheck || !groups.TryGetValue(check.ScaleNo, out group)) continue;
                // The start time goes into the stored calibration record.
                check.CalibrateStartTime = DateTime.Now;
                group.AsyncRead(group.Items.ToArray(), check.ScaleNo);
            }
        }

        private void WeightRead(int scaleNo, Item[] items)
        {
            // Takes the first item with ResultID set and a value. If there is none, nothing
            // changes and the row's Result stays blank.
            Item weight = items.FirstOrDefault(i => i.ResultID && i.Value != null);
            if (weight == null) return;
            // The raw value is scaled by its decimal digits. For example, 2003 with DecimalDigit 2
            // gives 20.03.
            decimal actual = Convert.ToDecimal(weight.Value) / (decimal)Math.Pow(10, weight.DecimalDigit);
            AutoCheckSetting check = checks.First(c => c.ScaleNo == scaleNo);
            weights[scaleNo].RealValue = actual;
            // The bound is inclusive: with weight 20 and tolerance 0.5, 20.5 passes and 20.51
            // fails.
            bool pass = Math.Abs(actual - check.SetCheckValue) <= tolerance;
            check.IsComplete = true;
            // BeginInvoke posts the grid update to the form's UI thread and does not wait for it.
            BeginInvoke(new Action(() =>
            {
                DataGridViewRow row = dgv.Rows[checks.IndexOf(check)];
                row.Cells["RealValue"].Value = actual;
                row.Cells["Result"].Value = pass ? LanguageTips("W1460", "合格") : LanguageTips("W1461", "不合格");
            }));
            // Keep runs on the callback's thread after the grid update has been posted.
            Keep(check, actual, pass);
        }

        /// <summary>Keeps the check for the report; without a database it is only logged.</summary>
        private void Keep(AutoCheckSetting check, decimal actual, bool pass)
        {
            // The log line holds scale, calibration weight, actual weight, tolerance and pass, in
            // that order.
            ArrayList line = new ArrayList { string.Format("{0} {1} {2} {3} {4}", check.ScaleNo, check.SetCheckValue, actual, tolerance, pass) };
            Log.GetIns().WriteReadmeLog(line, Log.LogType.Scale, "CheckScale");
            // Without both connstring and DBIP, the result is only logged.
            if (!dicConfig.ContainsKey("connstring") || !dicConfig.ContainsKey("DBIP")) return;
            // The connstring template's placeholders are filled with DBIP and 15.
            string connStr = string.Format(dicConfig["connstring"], dicConfig["DBIP"], 15);
            // MachineID falls back to 1 when it is missing or not an integer.
            int machineId = dicConfig.ContainsKey("MachineID") && int.TryParse(dicConfig["MachineID"], out machineId) ? machineId : 1;
            // The database write runs on a pool thread. A failure is logged under DB and is not
            // shown to the user.
            Task.Run(() =>
            {
                try
                {
                    new ControllerDAL.D_AutoCalibrateRecord(connStr).AddRecord(machineId, check.ScaleNo, check.CalibrateType, check.SetCheckValue, actual, tolerance, pass, check.CalibrateStartTime);
                }
                catch (Exception ex)
                {
                    Log.GetIns().WriteErrorLog(ex, Log.LogType.DB);
                }
            });
        }
    }
}
