/*
 * Shows how the work-order screen signals the production screen through a shared DictionaryEx
 * event dictionary. The screen's buttons follow the Edit-only rights passed in. A batch change to
 * the running order must be stored before anything is relayed, so a failed write relays nothing. A
 * refresh click does relay.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using ComponentParts;
using FormSystem.Forms;
using Xunit;

namespace AutoScale.Tests
{
    /// <summary>The work-order screen tells the production screen through the shared event dictionary.</summary>
    public class WorkOrderTests
    {
        [Fact]
        public void TheRunningOrdersBatchesAreWrittenBeforeTheRelayIsToldAndTheRefreshReachesIt()
        {
            var events = new DictionaryEx<string, Hashtable>();
            // The RealTimeWorkOrder entry marks WO-7 as the running order at batch 3.
            events.Add("RealTimeWorkOrder", new Hashtable { { "WorkOrderNo", "WO-7" }, { "CurrentBatch", "3" }, { "WorkOrderNos", "WO-7,WO-8" } });
            var relayed = new List<string>();
            // Every change raised by the dictionary is recorded, so the final assertion can prove
            // what was and was not relayed.
            events.ValueChanged += (sender, e) => relayed.Add(sender.ToString());
            // The only right is role Edit on MI0301.
            var rights = new List<MenuParamModel> { new MenuParamModel { MenuNo = "MI03", menuParamModels = new List<MenuParamModel> {
                new MenuParamModel { MenuNo = "MI0301", menuParamModels = new List<MenuParamModel> { new MenuParamModel { MenuNo = "MI0301", RoleNo = "Edit" } } } } } };
            Screens.OnUiThread(() =>
            {
                using (var form = new frm_WorkOrder(new Dictionary<string, string>(), new Dictionary<string, Hashtable>(), new Dictionary<string, Hashtable>(), rights, events, new Dictionary<string, string>()))
                {
                    Screens.MessageBoxes(form.Show);
                    // With the Edit role alone, Add and Delete stay disabled and only Batch is
                    // usable.
                    Assert.False(Screens.Find<Button>(form, "btnAdd").Enabled);
                    Assert.False(Screens.Find<Button>(form, "btnDelete").Enabled);
                    Assert.True(Screens.Find<Button>(form, "btnBatch").Enabled);

                    Screens.Find<TextBox>(form, "txtWorkOrderNo").Text = "WO-7";
                    // The running order WO-7 is given a new batch target of 12 in place of 3.
                    Screens.Find<NumericUpDown>(form, "nudBatch").Value = 12;
                    // The running order's new target is written first: with no database the
                    // write fails, is said, and the production screen is told nothing.
                    Assert.NotEmpty(Screens.MessageBoxes(() => Screens.Find<Button>(form, "btnBatch").PerformClick()));
                    // Refresh is pressed after the failed batch write. Any message boxes it shows
                    // are captured.
                    Screens.MessageBoxes(() => Screens.Find<Button>(form, "btnRefresh").PerformClick());
                }
            });
            // Only the refresh was relayed. The failed batch write added nothing before it.
            Assert.Equal(new[] { "RefreshWorkOrderList" }, relayed);
        }
    }
}
