/*
 * Reads formula CSV files and provides two management screens: one for formulas with their
 * ingredient lines, mixing steps, blow-down routing and constant-temperature parameters, and one
 * for formula groups. Both screens build their controls through the base form's Field, Grid and
 * Button helpers, and they use a fresh D_Formula for every data call. On the formula screen,
 * selecting a row loads its details into the other grids. Each change runs through FormulaJob,
 * which applies the change, runs the upload tasks and reloads the details. Import parses a file
 * with FormulaImport, then adds or updates each formula.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using AutoScale.DAL.AWS;
using AutoScale.DAL.CommonClass;
using AutoScale.Model.AWS;

namespace FormSystem.Forms
{
    /// <summary>
    /// A formula file to import: CSV lines "FormulaCode,FormulaName,FormulaVersion,MaterialNo,
    /// ScaleNo,StepNo,MaterialWeight" (a header line is skipped), one line per ingredient.
    /// </summary>
    public static class FormulaImport
    {
        /// <summary>The formulas of the lines, their ingredients in file order; a line that does not read throws with its number.</summary>
        public static List<FormulaModel> Read(IEnumerable<string> lines)
        {
            var formulas = new List<FormulaModel>();
            // Counts every line, blank ones included, so the number in an error is the line's
            // position in the file.
            int number = 0;
            foreach (string line in lines)
            {
                number++;
                if (string.IsNullOrWhiteSpace(line)) continue;
                // A plain comma split with no quoting, so no field may contain a comma; each field
                // is trimmed.
                string[] f = line.Split(',').Select(x => x.Trim()).ToArray();
                // The header is recognised only on the first line; a header line anywhere else
                // fails the checks below and throws.
                if (number == 1 && f[0] == "FormulaCode") continue;
                int scaleNo, stepNo;
                decimal weight;
                // A line needs exactly seven fields: a formula code, a material, integer scale and
                // step numbers, and a weight above zero written with a dot as the decimal
                // separator. Otherwise the whole read stops. Name and version may be empty.
                if (f.Length != 7 || f[0].Length == 0 || f[3].Length == 0 || !int.TryParse(f[4], out scaleNo) || !int.TryParse(f[5], out stepNo)
                    || !decimal.TryParse(f[6], NumberStyles.Number, CultureInfo.InvariantCulture, out weight) || weight <= 0)
                    throw new FormatException(string.Format("line {0}: {1}", number, line));
                // Lines are grouped by code wherever they appear: "A,Mix,1,M1,1,1,2.5" and a later
                // "A,Mix,1,M2,2,1,3" give one formula A with two entries. Name and version come
                // from the code's first line, and later lines' values for them are ignored.
                FormulaModel formula = formulas.FirstOrDefault(x => x.FormulaCode == f[0]);
                if (formula == null)
                {
                    formula = new FormulaModel { FormulaCode = f[0], FormulaName = f[1], FormulaVersion = f[2], FormulaEntryList = new List<FormulaEntryModel>() };
                    formulas.Add(formula);
                }
                formula.FormulaEntryList.Add(new FormulaEntryModel { MaterialNo = f[3], ScaleNo = scaleNo, StepNo = stepNo, MaterialWeight = weight });
            }
            // Empty input, or a header alone, gives an empty list.
            return formulas;
        }
    }

    /// <summary>
    /// The formulas (MI0103): list by group, add, copy, delete, review; their ingredient lines,
    /// mixing steps (checked before they are saved), blow-down routing, constant-temperature
    /// parameters, and import from a file.
    /// </summary>
    [Export(typeof(ComponentParts.IFormManageCompose)), ExportMetadata("name", "MI0103")]
    public class frm_Formula : frmListTemp
    {
        private readonly DataGridView dgvFormula, dgvEntry, dgvProcess, dgvRouting;
        private readonly ComboBox cbGroup, cbFormulaGroup, cbAction;
        private readonly TextBox txtCode, txtName, txtVersion, txtMaterial;
        private readonly NumericUpDown nudScale, nudStep, nudWeight, nudP, nudI, nudD, nudMin, nudMax;
        private readonly CheckBox chkLowMixer;
        private readonly bool highLowMixer, constantTemp;
        /// <summary>
        /// The tables behind the entry, step and routing grids, set by LoadDetails; the save
        /// buttons send these same tables back with their edits.
        /// </summary>
        private DataTable entries, process, routing;

        public frm_Formula(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages, Dictionary<string, string> dicLoginUser)
        {
            Init(dicConfig, dicLanguages, dicFormLanguages, "frm_Formula", "配方");
            ClientSize = new System.Drawing.Size(1000, 760);
            cbGroup = Field("配方组", new ComboBox { Name = "cbGroup", DropDownStyle = ComboBoxStyle.DropDownList });
            cbGroup.SelectedIndexChanged += (s, e) => Try(LoadFormulas);
            dgvFormula = Grid("dgvFormula", 25F);
            txtCode = Field("配方编号", new TextBox { Name = "txtCode" });
            txtName = Field("配方名称", new TextBox { Name = "txtName" });
            txtVersion = Field("版本", new TextBox { Name = "txtVersion" }, 50);
            cbFormulaGroup = Field("组", new ComboBox { Name = "cbFormulaGroup" }, 80);
            Button("btnAdd", "新增", Add);
            Button("btnCopy", "复制", Copy);
            Button("btnDelete", "删除", Delete);
            Button("btnVerify", "审核", Verify);
            Button("btnImport", "导入", Import);
            dgvEntry = Grid("dgvEntry", 25F);
            dgvEntry.ReadOnly = false;
            txtMaterial = Field("原料", new TextBox { Name = "txtMaterial" }, 90);
            // Scale numbers run from 0 to 4, steps from 1 to 99, and weights up to 100000 with
            // three decimals.
            nudScale = Field("秤号", new NumericUpDown { Name = "nudScale", Maximum = 4 }, 45);
            nudStep = Field("步序", new NumericUpDown { Name = "nudStep", Minimum = 1, Maximum = 99 }, 45);
            nudWeight = Field("重量", new NumericUpDown { Name = "nudWeight", DecimalPlaces = 3, Maximum = 100000 }, 80);
            Button("btnAddEntry", "新增原料", AddEntry);
            Button("btnDelEntry", "删除原料", DelEntry);
            // Sends the whole edited entries table with its grid, together with the selected
            // formula's GUID.
            Button("btnSaveEntry", "保存原料", () => FormulaJob(guid => Formula.SaveFormulaEntry(entries, dgvEntry, guid)));
            dgvProcess = Grid("dgvProcess", 25F);
            dgvProcess.ReadOnly = false;
            cbAction = Field("动作", new ComboBox { Name = "cbAction", DropDownStyle = ComboBoxStyle.DropDownList }, 140);
            // High/low-speed mode needs both the HighLowMixerConfig setting and
            // UseHighMixerControl; without it the low-mixer box stays hidden and steps load with
            // an empty mixer type.
            highLowMixer = Setting("HighLowMixerConfig") != null && Common.Mtd.UseHighMixerControl;
            chkLowMixer = Field(null, new CheckBox { Name = "chkLowMixer", Text = "低速机", Visible = highLowMixer }, 70);
            chkLowMixer.CheckedChanged += (s, e) => Try(LoadDetails);
            Button("btnAddProcess", "新增步骤", AddProcess);
            Button("btnDelProcess", "删除步骤", DelProcess);
            Button("btnUp", "上移", () => MoveProcess(-1));
            Button("btnDown", "下移", () => MoveProcess(1));
            Button("btnSaveProcess", "保存步骤", SaveProcess);
            dgvRouting = Grid("dgvRouting", 25F);
            dgvRouting.ReadOnly = false;
            // The GUID handed in is not passed on; the save works on the routing table that
            // LoadDetails last loaded.
            Button("btnSaveRouting", "保存排料", () => FormulaJob(guid => Formula.SaveBlowdownRouting(routing, dgvRouting)));
            // The PID and speed fields and their save button show only when UseConstantTempMixing
            // is exactly Y.
            constantTemp = Setting("UseConstantTempMixing") == "Y";
            nudP = Field("P", new NumericUpDown { Name = "nudP", DecimalPlaces = 2, Maximum = 10000, Visible = constantTemp }, 60);
            nudI = Field("I", new NumericUpDown { Name = "nudI", DecimalPlaces = 2, Maximum = 10000, Visible = constantTemp }, 60);
            nudD = Field("D", new NumericUpDown { Name = "nudD", DecimalPlaces = 2, Maximum = 10000, Visible = constantTemp }, 60);
            nudMin = Field("最低转速", new NumericUpDown { Name = "nudMin", Maximum = 1000, Visible = constantTemp }, 60);
            nudMax = Field("最高转速", new NumericUpDown { Name = "nudMax", Maximum = 1000, Visible = constantTemp }, 60);
            Button("btnSaveTemp", "保存恒温参数", SaveConstantTemp).Visible = constantTemp;
            // The text boxes follow the selected row, so Copy starts from its code and name;
            // details load only while a row with a GUID is selected.
            dgvFormula.SelectionChanged += (s, e) =>
            {
                txtCode.Text = Selected(dgvFormula, "FormulaCode");
                txtName.Text = Selected(dgvFormula, "FormulaName");
                if (FormulaGuid != null) Try(LoadDetails);
            };
            // Both group lists get the same group numbers, and the action list is bound with id as
            // the value AddProcess sends. Formulas load last; with no group chosen yet, the filter
            // is an empty string.
            Load += (s, e) => Try(() =>
            {
                DataTable groups = Formula.GetFormulaGroup(true);
                cbGroup.Items.AddRange(groups.AsEnumerable().Select(r => (object)Convert.ToString(r["GroupNo"])).ToArray());
                cbFormulaGroup.Items.AddRange(groups.AsEnumerable().Select(r => (object)Convert.ToString(r["GroupNo"])).ToArray());
                DataTable actions = Formula.GetProcessConfig();
                cbAction.DisplayMember = "ConfigName";
                cbAction.ValueMember = "id";
                cbAction.DataSource = actions;
                LoadFormulas();
            });
        }

        /// <summary>
        /// A new data access object on every use, built from the form's connection settings.
        /// </summary>
        private D_Formula Formula { get { return new D_Formula(ConnStr, DBIP); } }

        /// <summary>
        /// The GUID of the selected formula row; the checks below treat null as no selection.
        /// </summary>
        private string FormulaGuid { get { return Selected(dgvFormula, "GUID"); } }

        private FormulaModel Current
        {
            // Code and name come from the selected row, not from the text boxes; callers that need
            // the typed values overwrite them.
            get { return new FormulaModel { GUID = FormulaGuid, FormulaCode = Selected(dgvFormula, "FormulaCode"), FormulaName = Selected(dgvFormula, "FormulaName") }; }
        }

        private void LoadFormulas()
        {
            dgvFormula.DataSource = Formula.GetFormula(Convert.ToString(cbGroup.SelectedItem));
        }

        private void LoadDetails()
        {
            string guid = FormulaGuid;
            // Ingredient lines are fetched by formula code, while steps, routing and temperature
            // parameters are fetched by GUID.
            entries = Formula.GetFormulaEntryParam(Selected(dgvFormula, "FormulaCode"));
            dgvEntry.DataSource = entries;
            // With the high/low-speed mixer the tab shows the steps of one of them: HM or LM.
            process = Formula.GetProcessEntry(guid, !highLowMixer ? "" : chkLowMixer.Checked ? "LM" : "HM");
            dgvProcess.DataSource = process;
            routing = Formula.GetBlowdownRouting(guid);
            dgvRouting.DataSource = routing;
            if (!constantTemp) return;
            // Only the first parameter row is used; with none, the fields keep the values of the
            // formula shown before.
            DataRow temp = Formula.GetFormulaConstantTemperatureParam(guid).AsEnumerable().FirstOrDefault();
            if (temp == null) return;
            nudP.Value = Convert.ToDecimal(temp["P"]);
            nudI.Value = Convert.ToDecimal(temp["I"]);
            nudD.Value = Convert.ToDecimal(temp["D"]);
            nudMin.Value = Convert.ToDecimal(temp["MinRotatingSpeed"]);
            nudMax.Value = Convert.ToDecimal(temp["MaxRotatingSpeed"]);
        }

        /// <summary>Runs a change of the chosen formula; the upload tasks follow every change.</summary>
        private void FormulaJob(Action<string> job)
        {
            if (FormulaGuid == null) { Message("A0059", "请选择配方"); return; }
            // The GUID is read once before the job runs, so every step of the job works on the
            // same formula.
            string guid = FormulaGuid;
            // The job and the upload tasks share one Try, so a failing job skips the upload;
            // details reload only when both succeeded.
            if (Try(() => { job(guid); new D_Mtd(ConnStr, DBIP); D_Mtd.ExecuteUploadTasks(); })) Try(LoadDetails);
        }

        private void Add()
        {
            if (!Required(txtCode, "配方编号") || !Required(txtName, "配方名称")) return;
            // MachineCode ties the new formula to this machine, and ProcCode starts empty.
            FormulaModel fm = new FormulaModel
            {
                FormulaCode = txtCode.Text.Trim(), FormulaName = txtName.Text.Trim(), FormulaVersion = txtVersion.Text.Trim(),
                FormulaGroupNo = cbFormulaGroup.Text.Trim(), MachineCode = Common.Mtd.MachineID, ProcCode = ""
            };
            // Starts true so that a failed lookup can never lead to an insert.
            bool exists = true;
            if (!Try(() => exists = Formula.isFormulaExisting(fm))) return;
            if (exists) { Message("A0051", "编号已存在"); return; }
            if (Try(() => Formula.AddFormula(fm))) Try(LoadFormulas);
        }

        private void Copy()
        {
            if (FormulaGuid == null) { Message("A0059", "请选择配方"); return; }
            if (!Required(txtCode, "配方编号")) return;
            FormulaModel fm = Current;
            // The copy's source is the selected GUID, while the new code, name and version come
            // from the text boxes. The selection fills those boxes, so the code must be changed
            // before the copy can pass the existence check.
            fm.FormulaCode = txtCode.Text.Trim();
            fm.FormulaName = txtName.Text.Trim();
            fm.FormulaVersion = txtVersion.Text.Trim();
            bool exists = true;
            if (!Try(() => exists = Formula.isFormulaExisting(fm))) return;
            if (exists) { Message("A0051", "编号已存在"); return; }
            if (Try(() => Formula.CopyFormula(fm))) Try(LoadFormulas);
        }

        private void Delete()
        {
            if (FormulaGuid == null) { Message("A0059", "请选择配方"); return; }
            // AllowDeleteFormula 0 forbids deletion, 2 skips the in-use check, and any other value
            // lets CanBeDeleteFormula decide.
            if (Common.Mtd.AllowDeleteFormula == "0") { Message("A0060", "不允许删除配方"); return; }
            FormulaModel fm = Current;
            // With AllowDeleteFormula 2 a formula goes with its work orders and their records.
            bool free = Common.Mtd.AllowDeleteFormula == "2";
            if (!free && !Try(() => free = Formula.CanBeDeleteFormula(fm))) return;
            if (!free) { Message("A0053", "使用中，不能删除"); return; }
            if (Confirm("A0054", "确认删除?") && Try(() => Formula.DeleteFormula(fm))) Try(LoadFormulas);
        }

        /// <summary>Switches the formula's review; a formula whose steps do not check out is not passed.</summary>
        private void Verify()
        {
            if (FormulaGuid == null) { Message("A0059", "请选择配方"); return; }
            FormulaModel fm = Current;
            int check = 0;
            // The step check runs only when FormulaNeedVerify is set; otherwise check stays 0 and
            // the review switch goes through.
            if (Common.Mtd.FormulaNeedVerify && !Try(() => check = Formula.CheckFormulaProcess(fm))) return;
            if (check != 0) { ProcessRefused(check); return; }
            if (Try(() => Formula.VerifyFormula(fm))) Try(LoadFormulas);
        }

        private void ProcessRefused(int check)
        {
            // Code 1 means the steps do not end with a stop; any other non-zero code is reported
            // as a feed step that does not fit its scale type.
            if (check == 1) Message("A0061", "配方步骤必须以停止结束");
            else Message("A0062", "投料步骤与秤类型不符");
        }

        private void AddEntry()
        {
            if (FormulaGuid == null) { Message("A0059", "请选择配方"); return; }
            if (!Required(txtMaterial, "原料")) return;
            if (nudWeight.Value <= 0) { Message("A0063", "重量必须大于0"); return; }
            FormulaEntryModel fem = new FormulaEntryModel { MFormulaGUID = FormulaGuid, MaterialNo = txtMaterial.Text.Trim(), ScaleNo = (int)nudScale.Value, StepNo = (int)nudStep.Value, MaterialWeight = nudWeight.Value };
            // Both flags start true, so a lookup that throws stops the add.
            bool exists = true, serial = true;
            // Step 1 needs no continuity check; any other step number goes to IsSerialStepNo.
            if (!Try(() => { exists = Formula.IsExistFormulaEntry(fem); serial = fem.StepNo == 1 || Formula.IsSerialStepNo(fem); })) return;
            if (exists) { Message("A0051", "原料已存在"); return; }
            if (!serial) { Message("A0064", "步序必须连续"); return; }
            FormulaJob(guid => Formula.AddFormulaEntry(fem));
        }

        private void DelEntry()
        {
            string id = Selected(dgvEntry, "id");
            if (id == null) return;
            // The row id must parse as an integer; the material number is sent along with it.
            FormulaEntryModel fem = new FormulaEntryModel { id = int.Parse(id), MFormulaGUID = FormulaGuid, MaterialNo = Selected(dgvEntry, "MaterialNo") };
            if (Confirm("A0054", "确认删除?")) FormulaJob(guid => Formula.DelFormulaEntry(fem));
        }

        /// <summary>
        /// A new step after the last (the data access numbers it sn + 1); with the high/low-speed
        /// mixer a high-mixer step gets its speed, and the low mixer gets its standard feed steps.
        /// </summary>
        private void AddProcess()
        {
            // The low mixer's steps come as a standard set from AddLowMixerProcess, so the chosen
            // action is not used in this branch.
            if (highLowMixer && chkLowMixer.Checked)
            {
                FormulaJob(guid => Formula.AddLowMixerProcess(new FormulaEntryModel { MFormulaGUID = guid }));
                return;
            }
            if (cbAction.SelectedValue == null) return;
            // sn is the number of steps shown before the add, for example "3" with three rows;
            // with no table loaded it is "0".
            string action = Convert.ToString(cbAction.SelectedValue), sn = (process == null ? 0 : process.Rows.Count).ToString();
            FormulaJob(guid =>
            {
                Formula.AddFormulaProcess(guid, action, sn);
                // With the high/low-speed mixer, each new high-mixer step is followed by
                // UpdateHighLowMixerProcess for the formula's GUID.
                if (highLowMixer) Formula.UpdateHighLowMixerProcess(new FormulaEntryModel { MFormulaGUID = guid });
            });
        }

        private void DelProcess()
        {
            string id = Selected(dgvProcess, "id");
            if (id == null) return;
            string sn = Selected(dgvProcess, "SN");
            if (Confirm("A0054", "确认删除?")) FormulaJob(guid => Formula.DeleteFormulaProcess(id, sn, guid));
        }

        private void MoveProcess(int by)
        {
            if (dgvProcess.CurrentRow == null) return;
            // by is -1 for up and 1 for down; moving row 2 up pairs it with row 1, and a move past
            // the first or last row does nothing.
            int index = dgvProcess.CurrentRow.Index, other = index + by;
            if (other < 0 || other >= dgvProcess.Rows.Count) return;
            Func<int, string, int> cell = (row, column) => Convert.ToInt32(dgvProcess.Rows[row].Cells[column].Value);
            int id1 = cell(index, "id"), sn1 = cell(index, "SN"), id2 = cell(other, "id"), sn2 = cell(other, "SN");
            // Sends both rows' ids and SN values to SortingFormulaProcess.
            FormulaJob(guid => Formula.SortingFormulaProcess(id1, sn1, id2, sn2));
        }

        /// <summary>The steps are saved only when the formula checks out (ends with a stop, feeds fit the scales).</summary>
        private void SaveProcess()
        {
            if (FormulaGuid == null) { Message("A0059", "请选择配方"); return; }
            FormulaModel fm = Current;
            int check = 0;
            if (!Try(() => check = Formula.CheckFormulaProcess(fm))) return;
            if (check != 0) { ProcessRefused(check); return; }
            // Commits the cell being edited into the table, so its change shows in the row states
            // read next and in the save.
            dgvProcess.EndEdit();
            // With the high/low-speed mixer a step whose feed type (ConfigCode) changed takes that type's action.
            List<DataRow> switched = !highLowMixer || process == null ? new List<DataRow>() : process.AsEnumerable()
                .Where(r => r.RowState == DataRowState.Modified && !Equals(r["ConfigCode", DataRowVersion.Original], r["ConfigCode"])).ToList();
            // Only the row id and its new ConfigCode are kept, for example ("12", new code) for
            // row 12. The list is built before the save, so it does not depend on the rows' state
            // after SaveFormulaProcess.
            List<KeyValuePair<string, string>> feeds = switched.Select(r => new KeyValuePair<string, string>(Convert.ToString(r["id"]), Convert.ToString(r["ConfigCode"]))).ToList();
            FormulaJob(guid =>
            {
                Formula.SaveFormulaProcess(process, dgvProcess);
                // Feed-type switches run after the steps are saved, inside the same Try as the
                // save.
                foreach (KeyValuePair<string, string> feed in feeds) Formula.SwitchFeedType(feed.Key, feed.Value);
            });
        }

        private void SaveConstantTemp()
        {
            ConstantTemperatureParamModel param = new ConstantTemperatureParamModel { FormulaGUID = FormulaGuid, P = nudP.Value, I = nudI.Value, D = nudD.Value, MinRotatingSpeed = nudMin.Value, MaxRotatingSpeed = nudMax.Value };
            // Equal speeds are accepted; only a minimum above the maximum is refused.
            if (param.MinRotatingSpeed > param.MaxRotatingSpeed) { Message("A0065", "最低转速不能大于最高转速"); return; }
            FormulaJob(guid => Formula.UpdateFormulaConstantTemperatureParam(param));
        }

        /// <summary>Imports the formulas of a CSV file: new ones are added, existing ones get their ingredient lines updated.</summary>
        private void Import()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "CSV|*.csv", InitialDirectory = Common.Mtd.ImportPath })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                List<FormulaModel> formulas = null;
                // The file is read as UTF-8. A format error on any line stops the import before
                // anything is saved, and Try reports it.
                if (!Try(() => formulas = FormulaImport.Read(File.ReadAllLines(dialog.FileName, Encoding.UTF8)))) return;
                List<string> failed = new List<string>();
                if (Try(() =>
                {
                    foreach (FormulaModel fm in formulas)
                    {
                        fm.MachineCode = Common.Mtd.MachineID;
                        bool saved;
                        // An existing code is updated in place, so its GUID is looked up first;
                        // new codes are added.
                        if (Formula.isFormulaExisting(fm))
                        {
                            // With IntegratedDbMode 0, any formula with the code matches;
                            // otherwise only one with this BU_Code and machine matches. top 1
                            // picks one row when several match.
                            fm.GUID = Convert.ToString(new dbHelper.DB(ConnStr, DBIP).ExecuteScalar(
                                "select top 1 [GUID] from t_MFG_Formula where FormulaCode=@Code and (@Integrated=0 or (Corp=@Corp and MachineCode=@MachineCode))",
                                new System.Data.SqlClient.SqlParameter("@Code", fm.FormulaCode), new System.Data.SqlClient.SqlParameter("@Integrated", Common.Mtd.IntegratedDbMode),
                                new System.Data.SqlClient.SqlParameter("@Corp", (object)Common.Mtd.BU_Code ?? DBNull.Value), new System.Data.SqlClient.SqlParameter("@MachineCode", (object)Common.Mtd.MachineID ?? DBNull.Value)));
                            saved = Formula.UpdateFormulaByImport(fm);
                        }
                        else saved = Formula.AddFormulaByImport(fm);
                        // A false result is collected without stopping the loop. An exception does
                        // stop it, and formulas saved before the exception stay saved.
                        if (!saved) failed.Add(fm.FormulaCode);
                    }
                    // Upload tasks run once after the whole file, not once per formula.
                    new D_Mtd(ConnStr, DBIP);
                    D_Mtd.ExecuteUploadTasks();
                }))
                    Try(LoadFormulas);
                // Failed codes are listed even when a later formula threw.
                if (failed.Count > 0) MessageBox.Show(this, LanguageTips("W0172", "执行失败") + ": " + string.Join(", ", failed), Text);
            }
        }
    }

    /// <summary>The formula groups (MI0109).</summary>
    [Export(typeof(ComponentParts.IFormManageCompose)), ExportMetadata("name", "MI0109")]
    public class frm_FormulaGroup : frmListTemp
    {
        private readonly DataGridView dgv;
        private readonly TextBox txtGroupNo, txtFormulaCode;

        public frm_FormulaGroup(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages, Dictionary<string, string> dicLoginUser)
        {
            Init(dicConfig, dicLanguages, dicFormLanguages, "frm_FormulaGroup", "配方组");
            dgv = Grid("dgv", 100F);
            txtGroupNo = Field("配方组", new TextBox { Name = "txtGroupNo" });
            Button("btnAdd", "新增", Add);
            txtFormulaCode = Field("配方编号", new TextBox { Name = "txtFormulaCode" });
            Button("btnAssign", "配方归组", Assign);
            Button("btnDelete", "删除", Delete);
            Load += (s, e) => Reload();
        }

        private D_Formula Formula { get { return new D_Formula(ConnStr, DBIP); } }

        /// <summary>
        /// Every change reloads the whole group grid, and a load error is reported through Try.
        /// </summary>
        private void Reload()
        {
            Try(() => dgv.DataSource = Formula.GetFormulaGroup());
        }

        private void Add()
        {
            if (!Required(txtGroupNo, "配方组")) return;
            bool exists = true;
            // Starts true so that a failed lookup adds nothing.
            if (!Try(() => exists = Formula.isFormulaGroupExisting(txtGroupNo.Text.Trim()))) return;
            if (exists) { Message("A0051", "编号已存在"); return; }
            if (Try(() => Formula.AddFormulaGroup(txtGroupNo.Text.Trim()))) Reload();
        }

        /// <summary>Puts a formula in the chosen group.</summary>
        private void Assign()
        {
            // The group comes from the grid's selected row, and the formula from the typed code.
            string group = Selected(dgv, "GroupNo");
            if (group == null) { Message("A0066", "请选择配方组"); return; }
            if (!Required(txtFormulaCode, "配方编号")) return;
            // The success message shows whenever the update call did not throw; whether the code
            // names an existing formula is not checked here.
            if (Try(() => Formula.UpdataFormulaGroup(new FormulaModel { FormulaCode = txtFormulaCode.Text.Trim(), FormulaGroupNo = group })))
                Message("A0047", "执行成功");
        }

        private void Delete()
        {
            string group = Selected(dgv, "GroupNo");
            if (group == null) return;
            bool used = true;
            if (!Try(() => used = Formula.CanDeleteFormulaGroup(group))) return;
            // The data access answers whether the group is still used by a formula.
            if (used) { Message("A0053", "使用中，不能删除"); return; }
            if (Confirm("A0054", "确认删除?") && Try(() => Formula.DeleteFormulaGroup(group))) Reload();
        }
    }
}
