/*
 * Checks that the weighing-record report refuses a start date later than its end date, showing
 * exactly one message and leaving the grid without a data source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using FormSystem.Forms;
using Xunit;

namespace AutoScale.Tests
{
    public class ReportTests
    {
        [Fact]
        public void ARangeThatStartsAfterItEndsIsRefusedBeforeQuerying()
        {
            Screens.OnUiThread(() =>
            {
                using (var form = new frm_Rpt_WeighingRecord(new Dictionary<string, string>(), new Dictionary<string, Hashtable>(), new Dictionary<string, Hashtable>()))
                {
                    form.Show();
                    Screens.Find<DateTimePicker>(form, "dtpFrom").Value = DateTime.Today;
                    // The end date is set one day before the start date.
                    Screens.Find<DateTimePicker>(form, "dtpTo").Value = DateTime.Today.AddDays(-1);
                    var shown = Screens.MessageBoxes(() => Screens.Find<Button>(form, "btnQuery").PerformClick());
                    Assert.Equal(new[] { "开始日期不能晚于结束日期" }, shown);
                    // A null DataSource shows that no query result was ever bound to the grid.
                    Assert.Null(Screens.Find<DataGridView>(form, "dgv").DataSource);
                }
            });
        }
    }
}
