using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using FormSystem.Forms;
using Xunit;

namespace AutoScale.Tests
{
    /// <summary>The master-data screens refuse a required field left empty before anything is written.</summary>
    public class MasterDataTests
    {
        public static IEnumerable<object[]> Screens()
        {
            var c = new Dictionary<string, string>();
            var l = new Dictionary<string, Hashtable>();
            var u = new Dictionary<string, string>();
            yield return new object[] { new Func<Form>(() => new frm_Materials(c, l, l, u)), "btnAdd", "原料编号不能为空" };
            yield return new object[] { new Func<Form>(() => new frm_MaterialAndTanks(c, l, l, u)), "btnSave", "请选择料仓" };
            yield return new object[] { new Func<Form>(() => new frm_TanksConfig(c, l, l)), "btnAdd", "料仓号不能为空" };
            yield return new object[] { new Func<Form>(() => new frm_Groups(c, l, l, u)), "btnAdd", "班组不能为空" };
            yield return new object[] { new Func<Form>(() => new frm_Shifts(c, l, l, u)), "btnAdd", "班次不能为空" };
            yield return new object[] { new Func<Form>(() => new frm_Shifts(c, l, l, u)), "btnAddEntry", "请选择班次" };
        }

        [Theory]
        [MemberData(nameof(Screens))]
        public void AnEmptyRequiredFieldIsRefusedWithAMessage(Func<Form> open, string button, string message)
        {
            AutoScale.Tests.Screens.OnUiThread(() =>
            {
                using (Form form = open())
                {
                    AutoScale.Tests.Screens.MessageBoxes(form.Show);
                    var shown = AutoScale.Tests.Screens.MessageBoxes(() => AutoScale.Tests.Screens.Find<Button>(form, button).PerformClick());
                    Assert.Equal(new[] { message }, shown);
                }
            });
        }
    }
}
