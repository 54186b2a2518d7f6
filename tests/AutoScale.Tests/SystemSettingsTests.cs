/*
 * Drives the alarm-upload screen and the data-clear action against shared static state. The upload
 * test seeds both language tables and clears the received-alarm list before the form exists, then
 * reads that list only after the UI-thread block has finished. The data-clear test hooks the
 * database helper's Sending event so every SQL statement is recorded and then fails. That shows
 * which statements would reach a database and stops each action at its first one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AutoScale.CommonClass;
using AutoScale.Forms.ScaleConfig;
using UserControlServices;
using Xunit;

namespace AutoScale.Tests
{
    public class SystemSettingsTests
    {
        [Fact]
        public void UploadAlarmSendsTheAlarmTextsInBothLanguagesAndRefusesBadNumbersOrPasswords()
        {
            // CommType is static and is set before the form is built, so the value stays in place
            // for any test that runs later.
            ControllerLib.Business.Component.MachineAttribute.CommType = 1;
            GlobalParams.dicLanguages["zh-CN"] = new Hashtable { { "ALM001", "急停" } };
            GlobalParams.dicLanguages["en-US"] = new Hashtable { { "ALM001", "Emergency stop" } };
            // The received list is cleared while holding its own lock, so only alarms uploaded by
            // this test are counted.
            lock (WinOAWebService.Received) WinOAWebService.Received.Clear();
            Screens.OnUiThread(() =>
            {
                using (var form = new frm_UploadAlarm(new Dictionary<string, string>(), new Dictionary<string, string>(), new Dictionary<string, Hashtable>()))
                {
                    form.Show();
                    // The txtPCName box carries the service tag that the upload checks.
                    TextBox tag = Screens.Find<TextBox>(form, "txtPCName"), password = Screens.Find<TextBox>(form, "txtUploadPwd");
                    Button upload = Screens.Find<Button>(form, "btnUpload");

                    tag.Text = "SRV01";
                    password.Text = "UPLOAD_PASSWORD_PLACEHOLDER";
                    // The tag and the password are both checked before anything is sent. A short
                    // tag, a wrong password and an unknown tag each get one refusal message.
                    Assert.Equal(new[] { "无效服务编号" }, Screens.MessageBoxes(upload.PerformClick));
                    tag.Text = "SRV001";
                    password.Text = "wrong";
                    Assert.Equal(new[] { "无效密码" }, Screens.MessageBoxes(upload.PerformClick));
                    tag.Text = "SRV002";
                    password.Text = "UPLOAD_PASSWORD_PLACEHOLDER";
                    Assert.Equal(new[] { "无效服务编号" }, Screens.MessageBoxes(upload.PerformClick));
                    // All three refusals leave the received list empty.
                    Assert.Empty(WinOAWebService.Received);

                    tag.Text = "SRV001";
                    Assert.Equal(new[] { "执行成功" }, Screens.MessageBoxes(upload.PerformClick));
                }
            });
            List<oaAlarmModel> sent;
            // The list is copied under the same lock, so the assertions below work on a fixed
            // snapshot.
            lock (WinOAWebService.Received) sent = WinOAWebService.Received.ToList();
            // 8 + 4 * 4 = 24 alarm records are expected from the single successful upload.
            Assert.Equal(8 + 4 * 4, sent.Count);
            var stop = sent.Single(a => a.AlarmCode == "ALM001");
            Assert.Equal(new[] { "急停", "Emergency stop" }, new[] { stop.AlarmMsg, stop.AlarmMsg_EN });
            // ALM002 has no entry in the two language tables seeded above, yet its record still
            // carries "报警2" as the English text.
            Assert.Equal("报警2", sent.Single(a => a.AlarmCode == "ALM002").AlarmMsg_EN);
            // Every record carries the tag that was accepted, never one of the refused tags.
            Assert.All(sent, a => Assert.Equal("SRV001", a.ServiceTag));
        }

        [Fact]
        public void DataClearChecksTheDatabaseSizeOnlyWithVerifyCapacity()
        {
            var sent = new List<string>();
            // The handler records the SQL and then throws, so no action can get past its first
            // database statement.
            System.Action<string> record = sql => { sent.Add(sql); throw new System.InvalidOperationException("no database here"); };
            var db = new Dictionary<string, string> { { "connstring", "Data Source=nowhere" }, { "DBIP", "nowhere" } };
            dbHelper.DB.Sending += record;
            try
            {
                // Each DataClear gets its own copy of the settings. With VerifyCapacity absent or
                // empty, Action returns null and sends no SQL at all.
                Assert.Null(new SystemSettings.Class.DataClear(new Dictionary<string, string>(db), null, null).Action(""));
                Assert.Null(new SystemSettings.Class.DataClear(new Dictionary<string, string>(db) { { "VerifyCapacity", "" } }, null, null).Action(""));
                Assert.Empty(sent);
                // With a limit the size is asked first; without a database nothing is deleted.
                Assert.Null(new SystemSettings.Class.DataClear(new Dictionary<string, string>(db) { { "VerifyCapacity", "500,30" } }, null, null).Action(""));
                // Exactly one statement is sent, and it queries sysfiles. The throw stops the
                // action before any delete.
                Assert.Contains("sysfiles", Assert.Single(sent));
            }
            finally
            {
                // The throwing handler is always detached so that other tests reach the database
                // helper unhindered.
                dbHelper.DB.Sending -= record;
            }
        }
    }
}
