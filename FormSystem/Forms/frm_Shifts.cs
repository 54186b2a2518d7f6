/*
 * Maintains shifts and the time slots of the selected shift through the D_Shifts data access. The
 * upper grid lists shifts, and selecting one fills the shift number box and loads its slots into
 * an editable lower grid. Shift actions read the selected row's Guid and reload the shift list
 * only after the data call succeeds. Slot times are checked as HH:mm and stored both as text and
 * as minutes after midnight. A slot that ends at or before its start has its end moved to the next
 * day.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using AutoScale.DAL.AWS;
using AutoScale.Model.AWS;

namespace FormSystem.Forms
{
    /// <summary>
    /// The shifts (MI0105) and their time slots: a shift number is unique, a shift that was ever
    /// in effect is not deleted, slot names are unique within a shift.
    /// </summary>
    [Export(typeof(ComponentParts.IFormManageCompose)), ExportMetadata("name", "MI0105")]
    public class frm_Shifts : frmListTemp
    {
        /// <summary>
        /// dgvShifts lists the shifts, and dgvEntries lists the slots of the shift selected there.
        /// </summary>
        private readonly DataGridView dgvShifts, dgvEntries;
        private readonly TextBox txtShiftNo, txtNotes, txtShiftName, txtStart, txtEnd, txtGroupNo;
        /// <summary>
        /// The slot table last loaded for the selected shift and bound to dgvEntries; grid edits go
        /// into it, and SaveEntries reads it back. It stays null until a shift has been selected.
        /// </summary>
        private DataTable entries;

        public frm_Shifts(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages, Dictionary<string, string> dicLoginUser)
        {
            Init(dicConfig, dicLanguages, dicFormLanguages, "frm_Shifts", "班次");
            dgvShifts = Grid("dgvShifts");
            txtShiftNo = Field("班次", new TextBox { Name = "txtShiftNo" });
            txtNotes = Field("备注", new TextBox { Name = "txtNotes" });
            Button("btnAdd", "新增", AddShift);
            Button("btnDelete", "删除", DeleteShift);
            // The data access acts from the state the shift is in: not default (false) becomes the
            // default; not in effect (false) comes into effect; in effect (true) goes out of it.
            Button("btnDefault", "设为默认", () => ShiftJob(guid => Shifts.SetShiftDefault(guid, false)));
            Button("btnEffect", "生效", () => ShiftJob(guid => Shifts.SetShiftEffect(guid, false)));
            Button("btnNoEffect", "失效", () => ShiftJob(guid => Shifts.SetShiftEffect(guid, true)));
            dgvEntries = Grid("dgvEntries");
            // Slots are edited in place in the grid, and SaveEntries writes the whole table back.
            dgvEntries.ReadOnly = false;
            txtShiftName = Field("时段", new TextBox { Name = "txtShiftName" }, 80);
            txtStart = Field("开始(HH:mm)", new TextBox { Name = "txtStart" }, 60);
            txtEnd = Field("结束(HH:mm)", new TextBox { Name = "txtEnd" }, 60);
            txtGroupNo = Field("班组", new TextBox { Name = "txtGroupNo" }, 80);
            Button("btnAddEntry", "新增时段", AddEntry);
            Button("btnDeleteEntry", "删除时段", DeleteEntry);
            Button("btnSaveEntries", "保存时段", SaveEntries);
            dgvShifts.SelectionChanged += (s, e) =>
            {
                // Copies the selected shift number into the text box; slots are loaded only when a
                // row with a Guid is selected.
                txtShiftNo.Text = Selected(dgvShifts, "ShiftNo");
                if (ShiftGuid != null) Try(LoadEntries);
            };
            Load += (s, e) => Try(LoadShifts);
        }

        /// <summary>
        /// A new data access object is made on each use, so no connection state is shared between
        /// calls.
        /// </summary>
        private D_Shifts Shifts { get { return new D_Shifts(ConnStr, DBIP); } }

        /// <summary>
        /// Read from the current selection each time; null is treated as no shift selected.
        /// </summary>
        private string ShiftGuid { get { return Selected(dgvShifts, "Guid"); } }

        private void LoadShifts()
        {
            dgvShifts.DataSource = Shifts.GetShifts();
        }

        private void LoadEntries()
        {
            entries = Shifts.GetShiftEntry(ShiftGuid);
            dgvEntries.DataSource = entries;
        }

        /// <summary>
        /// The selection is read once into a local, so the check and the job act on the same shift;
        /// the list reloads only when the job succeeds.
        /// </summary>
        private void ShiftJob(Action<string> job)
        {
            if (ShiftGuid == null) { Message("A0057", "请选择班次"); return; }
            string guid = ShiftGuid;
            if (Try(() => job(guid))) Try(LoadShifts);
        }

        private void AddShift()
        {
            if (!Required(txtShiftNo, "班次")) return;
            // Starts true so that, if the check cannot run, no shift is added; Try failing returns
            // first.
            bool exists = true;
            if (!Try(() => exists = Shifts.isShiftExisting(txtShiftNo.Text.Trim()))) return;
            if (exists) { Message("A0051", "编号已存在"); return; }
            if (Try(() => Shifts.AddShifts(new ShiftsModel { ShiftNo = txtShiftNo.Text.Trim(), Notes = txtNotes.Text }))) Try(LoadShifts);
        }

        private void DeleteShift()
        {
            if (ShiftGuid == null) { Message("A0057", "请选择班次"); return; }
            bool free = false;
            // The in-use check goes by shift number, and the delete by Guid.
            if (!Try(() => free = Shifts.CanBeDeleteShifts(Selected(dgvShifts, "ShiftNo")))) return;
            if (!free) { Message("A0053", "使用中，不能删除"); return; }
            string guid = ShiftGuid;
            if (Confirm("A0054", "确认删除?") && Try(() => Shifts.DeleteShifts(guid))) Try(LoadShifts);
        }

        /// <summary>Minutes after midnight of "HH:mm", or -1 when the text is no time of day.</summary>
        public static int Minutes(string time)
        {
            TimeSpan span;
            // Needs an exact two-part time such as "07:30", which gives 450; null, blank or badly
            // formed text gives -1, and any result lies between 0 and 1439.
            return TimeSpan.TryParseExact((time ?? string.Empty).Trim(), @"hh\:mm", null, out span) && span.TotalDays < 1 ? (int)span.TotalMinutes : -1;
        }

        private void AddEntry()
        {
            if (ShiftGuid == null) { Message("A0057", "请选择班次"); return; }
            if (!Required(txtShiftName, "时段") || !Required(txtStart, "开始") || !Required(txtEnd, "结束")) return;
            int start = Minutes(txtStart.Text), end = Minutes(txtEnd.Text);
            if (start < 0 || end < 0) { Message("A0058", "时间格式为 HH:mm"); return; }
            bool exists = true;
            string guid = ShiftGuid;
            // Slot names are checked for duplicates within the selected shift only.
            if (!Try(() => exists = Shifts.isShiftNameExisting(guid, txtShiftName.Text.Trim()))) return;
            if (exists) { Message("A0076", "名称已存在"); return; }
            // A slot that ends before it starts runs over midnight: its end counts on the next day.
            bool morrow = end <= start;
            var entry = new AutoScale.Model.ShiftsEntryModel
            {
                ShiftGuid = guid, ShiftName = txtShiftName.Text.Trim(), GroupNo = txtGroupNo.Text.Trim(),
                StartTime = txtStart.Text.Trim(), EndTime = txtEnd.Text.Trim(),
                StartTimeMinutes = start, EndTimeMinutes = morrow ? end + 1440 : end, IsMorrow = morrow
            };
            if (Try(() => Shifts.AddShiftEntry(entry))) Try(LoadEntries);
        }

        private void DeleteEntry()
        {
            string id = Selected(dgvEntries, "id");
            // Without a selected slot the delete does nothing.
            if (id == null) return;
            if (Confirm("A0054", "确认删除?") && Try(() => Shifts.DeleteShiftEntry(id))) Try(LoadEntries);
        }

        private void SaveEntries()
        {
            if (entries == null) return;
            // Commits the cell being edited into the table before the rows are read.
            dgvEntries.EndEdit();
            var list = new List<AutoScale.Model.ShiftsEntryModel>();
            // Minutes and the next-day flag are recomputed from each row's text, so edited times
            // keep their minute values consistent.
            foreach (DataRow row in entries.Rows)
            {
                int start = Minutes(Convert.ToString(row["StartTime"])), end = Minutes(Convert.ToString(row["EndTime"]));
                // One bad time stops the whole save before anything is written.
                if (start < 0 || end < 0) { Message("A0058", "时间格式为 HH:mm"); return; }
                bool morrow = end <= start;
                list.Add(new AutoScale.Model.ShiftsEntryModel
                {
                    ID = Convert.ToInt32(row["id"]), ShiftGuid = Convert.ToString(row["ShiftGuid"]), ShiftName = Convert.ToString(row["ShiftName"]),
                    GroupNo = Convert.ToString(row["GroupNo"]), StartTime = Convert.ToString(row["StartTime"]), EndTime = Convert.ToString(row["EndTime"]),
                    StartTimeMinutes = start, EndTimeMinutes = morrow ? end + 1440 : end, IsMorrow = morrow
                });
            }
            if (Try(() => Shifts.SaveShiftEntry(list))) Try(LoadEntries);
        }
    }
}
