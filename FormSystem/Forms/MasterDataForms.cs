/*
 * Maintains the weighing system's master data: parts, the material held by each bin, bins and this
 * machine's scale channels, work groups, and bin parameters. Each form builds its controls in the
 * constructor, fills its grid on Load, and creates a new data-access object with ConnStr and DBIP
 * for every call. Writes follow one order: check the required fields, ask the data layer whether
 * the key exists or is in use, stop with a message if the answer forbids the write, write, then
 * reload the grid. Part and bin-material writes also call UpdateBasicDataChange inside the same
 * Try, and only after the write has returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using AutoScale.DAL;
using AutoScale.DAL.AWS;
using AutoScale.Model;
using AutoScale.Model.AWS;

namespace FormSystem.Forms
{
    /// <summary>The materials (parts, MI0101): list, add, edit, delete; every change flags the master data as changed.</summary>
    [Export(typeof(ComponentParts.IFormManageCompose)), ExportMetadata("name", "MI0101")]
    public class frm_Materials : frmListTemp
    {
        private readonly DataGridView dgv;
        private readonly TextBox txtPartNo, txtPartName, txtUnits, txtNotes;
        /// <summary>
        /// Bag weight keeps three decimals up to 100000; useful life shows whole days up to 10000,
        /// and Save casts it to int.
        /// </summary>
        private readonly NumericUpDown nudBagWeight, nudUsefulLife;

        public frm_Materials(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages, Dictionary<string, string> dicLoginUser)
        {
            Init(dicConfig, dicLanguages, dicFormLanguages, "frm_Materials", "原料资料");
            // A null dictionary keeps the inherited one; Save reads the user name from whichever
            // is used.
            this.dicLoginUser = dicLoginUser ?? this.dicLoginUser;
            dgv = Grid("dgv", 100F);
            txtPartNo = Field("原料编号", new TextBox { Name = "txtPartNo" });
            txtPartName = Field("原料名称", new TextBox { Name = "txtPartName" });
            txtUnits = Field("单位", new TextBox { Name = "txtUnits", Text = "kg" }, 60);
            nudBagWeight = Field("包重", new NumericUpDown { Name = "nudBagWeight", DecimalPlaces = 3, Maximum = 100000 }, 80);
            nudUsefulLife = Field("有效天数", new NumericUpDown { Name = "nudUsefulLife", Maximum = 10000 }, 70);
            txtNotes = Field("备注", new TextBox { Name = "txtNotes" });
            Button("btnAdd", "新增", () => Save(true));
            Button("btnSave", "保存", () => Save(false));
            Button("btnDelete", "删除", Delete);
            // Selecting a row copies its values into the edit fields, so Save with isNew false and
            // Delete act on the selected part's number unless the user types another.
            dgv.SelectionChanged += (s, e) =>
            {
                txtPartNo.Text = Selected(dgv, "PartNo");
                txtPartName.Text = Selected(dgv, "PartName");
                txtUnits.Text = Selected(dgv, "Units");
                decimal number;
                // A cell that does not parse, such as an empty or DBNull value read as "", sets
                // the box to 0 instead of throwing.
                nudBagWeight.Value = decimal.TryParse(Selected(dgv, "UnitBagWeight"), out number) ? number : 0;
                nudUsefulLife.Value = decimal.TryParse(Selected(dgv, "UsefulLife"), out number) ? number : 0;
                txtNotes.Text = Selected(dgv, "Notes");
            };
            Load += (s, e) => Reload();
        }

        /// <summary>
        /// Each use builds a new D_MasterData, so no state is carried from one call to the next.
        /// </summary>
        private D_MasterData Data { get { return new D_MasterData(ConnStr, DBIP); } }

        private void Reload()
        {
            Try(() => dgv.DataSource = Data.GetParts());
        }

        /// <summary>
        /// isNew is true for Add and false for Save. The existence check picks the case: Add with a
        /// number already present is refused, and Save with an unknown number is refused. For
        /// example, pressing Add with "P01" when P01 exists shows the A0051 message and writes
        /// nothing.
        /// </summary>
        private void Save(bool isNew)
        {
            if (!Required(txtPartNo, "原料编号") || !Required(txtPartName, "原料名称")) return;
            string partNo = txtPartNo.Text.Trim();
            bool exists = false;
            // When the check fails, the method stops, so the false default of exists is never
            // acted on.
            if (!Try(() => exists = Data.PartExists(partNo))) return;
            if (isNew && exists) { Message("A0051", "编号已存在"); return; }
            if (!isNew && !exists) { Message("A0052", "编号不存在"); return; }
            string user;
            // user stays null when the dictionary has no UserName key, and it is passed to
            // SavePart as it is.
            dicLoginUser.TryGetValue("UserName", out user);
            if (Try(() =>
            {
                Data.SavePart(partNo, txtPartName.Text.Trim(), txtUnits.Text.Trim(), nudBagWeight.Value, (int)nudUsefulLife.Value, txtNotes.Text, user, isNew);
                // The change flag is set only after SavePart has returned, so a save that throws
                // never flags a change.
                new D_Common(ConnStr, DBIP).UpdateBasicDataChange();
            }))
                Reload();
        }

        private void Delete()
        {
            if (!Required(txtPartNo, "原料编号")) return;
            string partNo = txtPartNo.Text.Trim();
            bool inUse = true;
            if (!Try(() => inUse = Data.PartInUse(partNo))) return;
            // A part still in use is refused before any confirmation is asked.
            if (inUse) { Message("A0053", "使用中，不能删除"); return; }
            // The && chain means a declined confirmation deletes nothing, and the grid reloads
            // only when the delete and the flag both succeed.
            if (Confirm("A0054", "确认删除?") && Try(() => { Data.DeletePart(partNo); new D_Common(ConnStr, DBIP).UpdateBasicDataChange(); }))
                Reload();
        }
    }

    /// <summary>Which material each bin holds (MI0102); a bin group holds one material only.</summary>
    [Export(typeof(ComponentParts.IFormManageCompose)), ExportMetadata("name", "MI0102")]
    public class frm_MaterialAndTanks : frmListTemp
    {
        private readonly DataGridView dgv;
        private readonly ComboBox cbMaterial;

        public frm_MaterialAndTanks(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages, Dictionary<string, string> dicLoginUser)
        {
            Init(dicConfig, dicLanguages, dicFormLanguages, "frm_MaterialAndTanks", "原料与料仓");
            dgv = Grid("dgv", 100F);
            cbMaterial = Field("原料", new ComboBox { Name = "cbMaterial", DropDownStyle = ComboBoxStyle.DropDownList }, 200);
            Button("btnSave", "保存", Assign);
            // Clearing passes an empty material number straight to Set and skips the group check
            // in Assign.
            Button("btnClear", "清空料仓", () => Set(string.Empty));
            Load += (s, e) => Try(() =>
            {
                dgv.DataSource = Data.GetBucketMaterials();
                // DisplayMember is set before DataSource, so the list shows part numbers from the
                // first binding.
                cbMaterial.DisplayMember = "PartNo";
                cbMaterial.DataSource = Data.GetParts();
            });
        }

        private D_MasterData Data { get { return new D_MasterData(ConnStr, DBIP); } }

        private void Assign()
        {
            // The selected bin row supplies the id and group that the check and Set use.
            if (dgv.CurrentRow == null) { Message("A0055", "请选择料仓"); return; }
            if (!Required(cbMaterial, "原料")) return;
            bool taken = true;
            // The data access compares a group's bins by material number and name ("M01-Carbon").
            DataRowView part = (DataRowView)cbMaterial.SelectedItem;
            string partNo = Convert.ToString(part["PartNo"]);
            // The selected bin's id and group are passed with the material key; a true answer
            // means another bin in the group holds a different material, and the assignment stops.
            if (!Try(() => taken = new D_TanksConfig(ConnStr, DBIP).IsBucketGroupExist(Selected(dgv, "id"), Selected(dgv, "BucketGroup"), partNo + "-" + Convert.ToString(part["PartName"])))) return;
            if (taken) { Message("A0056", "同组料仓已放其他原料"); return; }
            Set(partNo);
        }

        /// <summary>
        /// Shared by Assign and by clearing. It writes the material to the selected bin's id, flags
        /// the change, and reloads the grid only when both calls succeed.
        /// </summary>
        private void Set(string materialNo)
        {
            if (dgv.CurrentRow == null) { Message("A0055", "请选择料仓"); return; }
            int id = Convert.ToInt32(Selected(dgv, "id"));
            if (Try(() => { Data.SetBucketMaterial(id, materialNo); new D_Common(ConnStr, DBIP).UpdateBasicDataChange(); }))
                Try(() => dgv.DataSource = Data.GetBucketMaterials());
        }
    }

    /// <summary>The bins and this machine's scale channels (MI0512).</summary>
    [Export(typeof(ComponentParts.IFormManageCompose)), ExportMetadata("name", "MI0512")]
    public class frm_TanksConfig : frmListTemp
    {
        private readonly DataGridView dgvTanks, dgvChannels;
        private readonly NumericUpDown nudAreaNo, nudPlcBucketNo;
        private readonly TextBox txtBucketNo, txtBucketGroup;
        /// <summary>
        /// Holds the table bound to the channel grid, so SaveChannels receives the same rows and
        /// row states the user edited.
        /// </summary>
        private DataTable channels;

        public frm_TanksConfig(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages)
        {
            Init(dicConfig, dicLanguages, dicFormLanguages, "frm_TanksConfig", "料仓配置");
            dgvTanks = Grid("dgvTanks");
            nudAreaNo = Field("区域", new NumericUpDown { Name = "nudAreaNo", Minimum = 1, Maximum = 99 }, 60);
            txtBucketNo = Field("料仓号", new TextBox { Name = "txtBucketNo" }, 80);
            txtBucketGroup = Field("料仓组", new TextBox { Name = "txtBucketGroup" }, 80);
            nudPlcBucketNo = Field("PLC料仓号", new NumericUpDown { Name = "nudPlcBucketNo", Maximum = 32767 }, 70);
            Button("btnAdd", "新增", Add);
            Button("btnDelete", "删除", Delete);
            dgvChannels = Grid("dgvChannels");
            dgvChannels.ReadOnly = false;
            Button("btnSaveChannels", "保存通道", () => Try(() =>
            {
                // After saving, the table is reloaded so the grid shows the stored channels and
                // the bin column is set up again.
                new D_TanksConfig(ConnStr, DBIP).SaveChannels(channels, dgvChannels);
                LoadChannels();
            }));
            // Two separate Try calls let the channels load even when the bins fail to load.
            Load += (s, e) => { Try(LoadTanks); Try(LoadChannels); };
        }

        private D_TanksConfig Tanks { get { return new D_TanksConfig(ConnStr, DBIP); } }

        private void LoadTanks()
        {
            dgvTanks.DataSource = Tanks.GetTanks();
        }

        /// <summary>
        /// Replaces the generated BucketID column with a combo column at the same index and with
        /// the same DataPropertyName. The cell keeps the bin id, and the user picks from readable
        /// bin entries.
        /// </summary>
        private void LoadChannels()
        {
            channels = Tanks.GetChannels();
            dgvChannels.DataSource = channels;
            // The type check skips the swap when the column is already a combo column.
            if (dgvChannels.Columns.Contains("BucketID") && !(dgvChannels.Columns["BucketID"] is DataGridViewComboBoxColumn))
            {
                int index = dgvChannels.Columns["BucketID"].Index;
                dgvChannels.Columns.RemoveAt(index);
                DataTable tanks = Tanks.GetTanksForChannels();
                dgvChannels.Columns.Insert(index, new DataGridViewComboBoxColumn
                {
                    Name = "BucketID", DataPropertyName = "BucketID", HeaderText = "料仓", DataSource = tanks,
                    ValueMember = tanks.Columns[0].ColumnName, DisplayMember = tanks.Columns[tanks.Columns.Count - 1].ColumnName
                });
            }
        }

        private void Add()
        {
            if (!Required(txtBucketNo, "料仓号")) return;
            // Area, bin number, group and PLC number are taken from the fields, trimming the text
            // boxes; both numeric boxes fit in an int.
            BucketsModel bucket = new BucketsModel { AreaNo = (int)nudAreaNo.Value, BucketNo = txtBucketNo.Text.Trim(), BucketGroup = txtBucketGroup.Text.Trim(), PlcBucketNo = (int)nudPlcBucketNo.Value };
            bool exists = true;
            // exists starts true, but a failed check returns before it is read.
            if (!Try(() => exists = Tanks.IsBucketNoExist(bucket))) return;
            if (exists) { Message("A0051", "编号已存在"); return; }
            if (Try(() => Tanks.AddBucketNo(bucket))) Try(LoadTanks);
        }

        private void Delete()
        {
            // Selected gives null when no row is chosen, which is refused below.
            string id = Selected(dgvTanks, "id");
            if (id == null) { Message("A0055", "请选择料仓"); return; }
            bool free = false;
            // BucketNoCanBeDelete must answer true before confirmation is asked.
            if (!Try(() => free = Tanks.BucketNoCanBeDelete(id))) return;
            if (!free) { Message("A0053", "使用中，不能删除"); return; }
            if (Confirm("A0054", "确认删除?") && Try(() => Tanks.DeleteBucketNo(id))) Try(LoadTanks);
        }
    }

    /// <summary>The work groups (MI0104).</summary>
    [Export(typeof(ComponentParts.IFormManageCompose)), ExportMetadata("name", "MI0104")]
    public class frm_Groups : frmListTemp
    {
        private readonly DataGridView dgv;
        private readonly TextBox txtGroupNo, txtNotes;

        public frm_Groups(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages, Dictionary<string, string> dicLoginUser)
        {
            Init(dicConfig, dicLanguages, dicFormLanguages, "frm_Groups", "班组");
            dgv = Grid("dgv", 100F);
            txtGroupNo = Field("班组", new TextBox { Name = "txtGroupNo" });
            txtNotes = Field("备注", new TextBox { Name = "txtNotes" }, 200);
            Button("btnAdd", "新增", Add);
            Button("btnDelete", "删除", Delete);
            // Only the group number is copied from the grid; the notes box is left as it is.
            dgv.SelectionChanged += (s, e) => txtGroupNo.Text = Selected(dgv, "GroupNo");
            Load += (s, e) => Reload();
        }

        private D_Groups Groups { get { return new D_Groups(ConnStr, DBIP); } }

        private void Reload()
        {
            Try(() => dgv.DataSource = Groups.GetGroups());
        }

        private void Add()
        {
            if (!Required(txtGroupNo, "班组")) return;
            bool exists = true;
            if (!Try(() => exists = Groups.isGroupExisting(txtGroupNo.Text.Trim()))) return;
            if (exists) { Message("A0051", "编号已存在"); return; }
            // The group number is trimmed and the notes are stored as typed.
            if (Try(() => Groups.AddGroups(new GroupsModel { GroupNo = txtGroupNo.Text.Trim(), Notes = txtNotes.Text }))) Reload();
        }

        private void Delete()
        {
            if (!Required(txtGroupNo, "班组")) return;
            bool free = false;
            // A group the data layer reports as not deletable is refused before confirmation.
            if (!Try(() => free = Groups.CanBeDeleteGroups(txtGroupNo.Text.Trim()))) return;
            if (!free) { Message("A0053", "使用中，不能删除"); return; }
            if (Confirm("A0054", "确认删除?") && Try(() => Groups.DeleteGroups(txtGroupNo.Text.Trim()))) Reload();
        }
    }

    /// <summary>The bins' parameters (MI0516): group, PLC number and shared pipeline, edited in the grid.</summary>
    [Export(typeof(ComponentParts.IFormManageCompose)), ExportMetadata("name", "MI0516")]
    public class frm_BucketParamSetting : frmListTemp
    {
        private readonly DataGridView dgv;
        /// <summary>
        /// Kept so Save passes the exact DataTable the grid edits, with its row states, to
        /// SaveBucketParams.
        /// </summary>
        private DataTable table;

        public frm_BucketParamSetting(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages)
        {
            Init(dicConfig, dicLanguages, dicFormLanguages, "frm_BucketParamSetting", "料斗参数");
            dgv = Grid("dgv", 100F);
            dgv.ReadOnly = false;
            Button("btnSave", "保存", Save);
            // The chained assignment stores the table and binds it in one step; if loading fails,
            // table stays null.
            Load += (s, e) => Try(() => dgv.DataSource = table = new D_MasterData(ConnStr, DBIP).GetBucketParams());
        }

        private void Save()
        {
            // Nothing is saved before a successful load.
            if (table == null) return;
            // EndEdit commits the cell still being edited, so its value is in the table before the
            // check.
            dgv.EndEdit();
            foreach (DataRow row in table.Rows)
            {
                // Deleted rows are skipped because reading a field of a deleted DataRow throws;
                // any other row with an empty or blank BucketNo, such as "  ", stops the whole
                // save.
                if (row.RowState != DataRowState.Deleted && string.IsNullOrWhiteSpace(Convert.ToString(row["BucketNo"])))
                {
                    Message("A0050", "料仓号不能为空");
                    return;
                }
            }
            Try(() => new D_MasterData(ConnStr, DBIP).SaveBucketParams(table, dgv));
        }
    }
}
