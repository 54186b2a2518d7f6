/*
 * Tests the master-data, shift, formula and stock screens in two ways. First, an empty required
 * field or an unchosen row is refused with exactly one message box. Second, buttons send the
 * statements their rules call for. Sent hooks dbHelper.DB.Sending so each statement is recorded
 * and then stopped by an exception, so the tests check with Single that a click sent one
 * statement. Message boxes go through Screens.MessageBoxes, which returns their texts and answers
 * with a preset result. The CSV parsing in FormulaImport.Read is checked separately.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FormSystem.Forms;
using Xunit;

namespace AutoScale.Tests
{
    /// <summary>The master-data, formula, stock and production screens: what they refuse before anything is written, and what they send.</summary>
    public class MasterDataTests
    {
        /// <summary>One screen of each family, each refusing through a path of its own: a required field, or no row chosen.</summary>
        public static IEnumerable<object[]> Screens()
        {
            // Empty settings, one Hashtable dictionary passed for both such parameters, and an
            // empty user dictionary; the refusals must happen without any data.
            var c = new Dictionary<string, string>();
            var l = new Dictionary<string, Hashtable>();
            var u = new Dictionary<string, string>();
            var events = new ComponentParts.DictionaryEx<string, Hashtable>();
            // Each row holds a form factory, the button to click and the one expected message. The
            // factory defers construction into the test body, where it runs on the UI thread.
            yield return new object[] { new Func<Form>(() => new frm_Materials(c, l, l, u)), "btnAdd", "原料编号不能为空" };
            yield return new object[] { new Func<Form>(() => new frm_Shifts(c, l, l, u)), "btnAddEntry", "请选择班次" };
            yield return new object[] { new Func<Form>(() => new frm_Formula(c, l, l, u)), "btnAddEntry", "请选择配方" };
            yield return new object[] { new Func<Form>(() => new frm_BucketStockAdjust(c, l, l, u, events)), "btnSave", "请选择料仓" };
        }

        [Theory]
        [MemberData(nameof(Screens))]
        public void AnEmptyRequiredFieldIsRefusedWithAMessage(Func<Form> open, string button, string message)
        {
            AutoScale.Tests.Screens.OnUiThread(() =>
            {
                using (Form form = open())
                {
                    // Message boxes raised while showing are captured separately, so only the
                    // click's messages are compared.
                    AutoScale.Tests.Screens.MessageBoxes(form.Show);
                    var shown = AutoScale.Tests.Screens.MessageBoxes(() => AutoScale.Tests.Screens.Find<Button>(form, button).PerformClick());
                    Assert.Equal(new[] { message }, shown);
                }
            });
        }
    
        /// <summary>Runs a click with the statements it sends to the database recorded; the first stops it (there is no server here).</summary>
        private static List<string> Sent(Action click, DialogResult answer = DialogResult.None)
        {
            var sent = new List<string>();
            // Recording comes first and throwing second, so the statement is kept but never runs.
            // The exception then goes back into the screen's click handling.
            Action<string> record = sql => { sent.Add(sql); throw new InvalidOperationException("no database here"); };
            // The handler is attached to a shared hook; the finally below removes it even if the
            // click throws, so later tests are not affected.
            dbHelper.DB.Sending += record;
            try { AutoScale.Tests.Screens.MessageBoxes(click, answer); }
            finally { dbHelper.DB.Sending -= record; }
            return sent;
        }

        /// <summary>
        /// One row of string columns, as the screens' grids and combos get from the data layer.
        /// </summary>
        private static System.Data.DataTable Table(string columns, params object[] row)
        {
            var table = new System.Data.DataTable();
            foreach (string column in columns.Split(',')) table.Columns.Add(column);
            table.Rows.Add(row);
            return table;
        }

        [Fact]
        public void ShiftButtonsANewStepAndADeletionWithItsOrdersSendWhatTheirRulesSay()
        {
            // Connection settings point at no server; every statement is stopped by Sent anyway.
            var c = new Dictionary<string, string> { { "connstring", "Data Source=nowhere" }, { "DBIP", "nowhere" } };
            var l = new Dictionary<string, Hashtable>();
            var u = new Dictionary<string, string>();
            // Answers Yes to any confirmation, so each button goes on to send its statement.
            Func<Form, string, List<string>> click = (form, button) => Sent(() => AutoScale.Tests.Screens.Find<Button>(form, button).PerformClick(), DialogResult.Yes);
            AutoScale.Tests.Screens.OnUiThread(() =>
            {
                using (var form = new frm_Shifts(c, l, l, u))
                {
                    // Showing and binding are wrapped in Sent too, so any statement they send is
                    // stopped instead of reaching a connection.
                    Sent(form.Show);
                    // One shift row is bound, giving the buttons a row to act on.
                    Sent(() => AutoScale.Tests.Screens.Find<DataGridView>(form, "dgvShifts").DataSource = Table("Guid,ShiftNo", "G1", "S1"));
                    // The data access acts from the shift's state: set as default from not default, and so on.
                    Assert.Contains("set IsDefault=1", click(form, "btnDefault").Single());
                    Assert.Contains("IsEffect=1", click(form, "btnEffect").Single());
                    Assert.Contains("set IsEffect=0", click(form, "btnNoEffect").Single());
                    // Closing empties the grid, and the screen reads the slots of the row it then stands on.
                    Sent(form.Dispose);
                }
                // AllowDeleteFormula is static, so the finally block returns it to 0 for later
                // tests.
                try
                {
                    using (var form = new frm_Formula(c, l, l, u))
                    {
                        Sent(form.Show);
                        Sent(() => AutoScale.Tests.Screens.Find<DataGridView>(form, "dgvFormula").DataSource = Table("GUID,FormulaCode,FormulaName", "FG", "F1", "Tread"));
                        var actions = AutoScale.Tests.Screens.Find<ComboBox>(form, "cbAction");
                        // ValueMember is set before DataSource, so the combo's selected value is
                        // the id column.
                        actions.ValueMember = "id";
                        actions.DataSource = Table("id,ConfigName", "7", "Feed");
                        // A formula with no steps gets step 1 (the data access numbers the step after the one given).
                        Assert.Contains("set @sn=1;", click(form, "btnAddProcess").Single());

                        // With AllowDeleteFormula 1, the delete first checks t_MFG_WorkOrder; with
                        // 2 it deletes directly, starting with the blowdown routing.
                        Common.Mtd.AllowDeleteFormula = "1";
                        Assert.Contains("from t_MFG_WorkOrder", click(form, "btnDelete").Single());
                        Common.Mtd.AllowDeleteFormula = "2";
                        Assert.StartsWith("DELETE FROM t_MFG_FormulaBlowdownRouting", click(form, "btnDelete").Single());
                        Sent(form.Dispose);
                    }
                }
                finally
                {
                    Common.Mtd.AllowDeleteFormula = "0";
                }
            });
        }

        [Fact]
        public void FormulaFileGivesEachFormulaItsLinesAndRefusesABadLine()
        {
            // The header and the blank line are skipped. Lines are grouped by FormulaCode in
            // first-seen order, so F1 collects both its lines even with F2 between them, in file
            // order.
            var formulas = FormulaImport.Read(new[]
            {
                "FormulaCode,FormulaName,FormulaVersion,MaterialNo,ScaleNo,StepNo,MaterialWeight",
                "F1,Tread,1,M1,1,1,12.5", "F2,Side,2,M3,2,1,4", "", "F1,Tread,1,M2,0,2,0.75"
            });
            Assert.Equal(new[] { "F1", "F2" }, formulas.Select(f => f.FormulaCode));
            Assert.Equal(new[] { "M1", "M2" }, formulas[0].FormulaEntryList.Select(e => e.MaterialNo));
            Assert.Equal(new decimal?[] { 12.5m, 0.75m }, formulas[0].FormulaEntryList.Select(e => e.MaterialWeight));
            Assert.Equal(new int?[] { 1, 2 }, formulas[0].FormulaEntryList.Select(e => e.StepNo));
            var bad = Assert.Throws<FormatException>(() => FormulaImport.Read(new[] { "F1,Tread,1,M1,1,1,12.5", "F1,Tread,1,M2,x,2,1" }));
            Assert.StartsWith("line 2", bad.Message);
            // A negative weight is refused as a format error as well.
            Assert.Throws<FormatException>(() => FormulaImport.Read(new[] { "F1,Tread,1,M1,1,1,-3" }));
        }
    }
}
