/*
 * Drives the parameter screens on the UI thread against the simulated PLC. Each test seeds a tag
 * through SimulatedPlc, opens a form and waits for its grid to show the seeded value. It then
 * edits a cell, fires a context-menu item and checks the PLC tag or the message boxes raised. Tags
 * are resolved from the shared OPC server configuration by server number, group and item name, and
 * panels are found by walking the control tree by type. The theory repeats one round-trip for
 * every screen listed in Screens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AutoScale.Forms.ScaleConfig;
using AutoScale.Forms.Unit;
using Opc.Ua.Reference.Client;
using Xunit;

namespace AutoScale.Tests
{
    /// <summary>The device, factory, screw, feeding-motor and scale-check screens against the simulated PLC.</summary>
    public class ParameterScreenTests
    {
        /// <summary>
        /// Builds a new dictionary on every call, so a form that changes its settings cannot affect
        /// the next test. Tag selects only servers with CommType 1, the same value set here.
        /// </summary>
        private static Dictionary<string, string> Config()
        {
            return new Dictionary<string, string>
            {
                { "CommType", "1" }, { "ScaleType", "PL" }, { "MiddleBucket", "NN" }, { "BlankingWay", "YY" }, { "DecimalDigit", "2-2-2-2" },
                { "UseAutomaticControl", "N" }, { "BeltConveyorExist", "N" }, { "AutoCheckScaleParam", "Y-20,10-0.5" }
            };
        }

        /// <summary>
        /// Holds a table only for the current language, keyed by Common.Mtd.Language, with the keys
        /// W1477, W1478 and W1479. The out-of-range test compares the shown text with W1477's
        /// entry.
        /// </summary>
        private static readonly Dictionary<string, Hashtable> Languages = new Dictionary<string, Hashtable>
        {
            { Common.Mtd.Language, new Hashtable { { "W1477", "参数超出范围,未保存" }, { "W1478", "范围 {0}-{1}" }, { "W1479", "不是数字" } } }
        };

        /// <summary>
        /// Single throws when the server number with CommType 1, the group name or the item name
        /// matches nothing or more than one entry, so a misnamed tag fails the test at the lookup.
        /// </summary>
        private static string Tag(int server, string group, string name)
        {
            return global::AutoScale.SystemConfig.OPCServers.opcServices.Single(s => s.Num == server && s.CommType == 1)
                .Groups.Single(g => g.Name == group).Items.Single(i => i.Name == name).NodeId;
        }

        /// <summary>
        /// Searches depth-first and checks each child before descending into it. Returns null when
        /// no control of type T exists, so callers can assert on the result.
        /// </summary>
        private static T Panel<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T) return (T)child;
                T found = Panel<T>(child);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Single throws if no row has this ParaName or if two rows do.
        /// </summary>
        private static int Row(DataGridView grid, string name)
        {
            return grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["ParaName"].Value == name).Index;
        }

        /// <summary>
        /// Each entry holds the menu number, a factory for the form, the panel type to search for,
        /// and the OPC server number, group and item of the tag to round-trip. Forms are supplied
        /// through Func so each one is constructed inside OnUiThread, on the UI thread, and not
        /// while xUnit enumerates the data.
        /// </summary>
        public static IEnumerable<object[]> Screens()
        {
            // One empty second-language dictionary is shared by all four factories.
            var empty = new Dictionary<string, Hashtable>();
            yield return new object[] { "MI0504", new Func<Form>(() => new frm_FactoryParameterSetting(Config(), Languages, empty, null, null, null, null)), typeof(UCFactoryDevices), 100, "FactoryDevices", "ValveDelay" };
            yield return new object[] { "MI0515", new Func<Form>(() => new frm_ScrewParameterSetting(Config(), Languages, empty, null)), typeof(UCScrewScale), 1, "ScrewParameter", "ScrewFastSpeed" };
            yield return new object[] { "MI0518", new Func<Form>(() => new frm_FeedingParameterSetting(Config(), Languages, empty, null)), typeof(UCFeedingScale), 1, "FeedingMotorParameter", "MotorFrequency" };
            yield return new object[] { "MI0503", new Func<Form>(() => new frm_DeviceParameterSetting(Config(), Languages, empty, null, null, null, null)), typeof(UCNumericSetting), 100, "NumericSetting", "FeedTimeout" };
        }

        /// <summary>
        /// Seeds 42 into the tag and waits until the named row shows 42. It then writes 43 into the
        /// cell, saves, and polls the PLC until it holds 43 as a short.
        /// </summary>
        [Theory]
        [MemberData(nameof(Screens))]
        public void ScreenShowsThePlcValuesAndSavesTheEditedOnes(string menu, Func<Form> open, Type panel, int server, string group, string name)
        {
            string tag = Tag(server, group, name);
            SimulatedPlc.Write(tag, (short)42);
            AutoScale.Tests.Screens.OnUiThread(() =>
            {
                using (Form form = open())
                {
                    form.Show();
                    // Panel<T> takes its type argument at compile time, so reflection builds the
                    // closed generic method for the panel type passed in as data.
                    var host = (Control)typeof(ParameterScreenTests).GetMethod(nameof(Panel), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                        .MakeGenericMethod(panel).Invoke(null, new object[] { form });
                    Assert.NotNull(host);
                    var grid = AutoScale.Tests.Screens.Find<DataGridView>(host, "dgv");
                    // The && short-circuits, so Row is called only after the grid has rows; on an
                    // empty grid Row's Single would throw.
                    AutoScale.Tests.Screens.Until(() => grid.Rows.Count > 0 && Convert.ToDouble(grid.Rows[Row(grid, name)].Cells["IOValue"].Value) == 42d, menu + " showing the PLC's value");

                    grid.Rows[Row(grid, name)].Cells["IOValue"].Value = 43d;
                    AutoScale.Tests.Screens.Menu(grid, "tsmiSave");
                    // Equals compares the boxed values, so the PLC must hold a short 43, not an
                    // int or a double.
                    AutoScale.Tests.Screens.Until(() => Equals(SimulatedPlc.Read(tag), (short)43), menu + " writing the PLC");
                    form.Close();
                }
            });
        }

        /// <summary>
        /// Saves a valid FeedTimeout of 90, then tries a BucketLowLevel of 5000, which must be
        /// refused with W1477's text while the PLC keeps 100. Finally Reset must bring back the
        /// archived 90 over an unsaved 10.
        /// </summary>
        [Fact]
        public void NumericSettingRefusesAValueOutOfRangeAndKeepsTheSavedOnes()
        {
            string timeout = Tag(100, "NumericSetting", "FeedTimeout"), level = Tag(100, "NumericSetting", "BucketLowLevel");
            SimulatedPlc.Write(timeout, (short)60);
            SimulatedPlc.Write(level, (short)100);
            AutoScale.Tests.Screens.OnUiThread(() =>
            {
                using (Form form = new frm_DeviceParameterSetting(Config(), Languages, new Dictionary<string, Hashtable>(), null, null, null, null))
                {
                    form.Show();
                    var grid = AutoScale.Tests.Screens.Find<DataGridView>(Panel<UCNumericSetting>(form), "dgv");
                    // This configuration gives the numeric-setting panel exactly three rows.
                    AutoScale.Tests.Screens.Until(() => grid.Rows.Count == 3 && Convert.ToDouble(grid.Rows[Row(grid, "FeedTimeout")].Cells["IOValue"].Value) == 60d, "the values read");

                    grid.Rows[Row(grid, "FeedTimeout")].Cells["IOValue"].Value = 90d;
                    AutoScale.Tests.Screens.Menu(grid, "tsmiSave");
                    AutoScale.Tests.Screens.Until(() => Equals(SimulatedPlc.Read(timeout), (short)90), "the saved value in the PLC");

                    grid.Rows[Row(grid, "BucketLowLevel")].Cells["IOValue"].Value = 5000d;
                    // Collects the texts of the message boxes raised while the save runs.
                    var shown = AutoScale.Tests.Screens.MessageBoxes(() => AutoScale.Tests.Screens.Menu(grid, "tsmiSave"));
                    Assert.Contains("参数超出范围,未保存", shown);
                    // Reads immediately, without waiting, because a refused save must write
                    // nothing to BucketLowLevel.
                    Assert.Equal((short)100, SimulatedPlc.Read(level));

                    grid.Rows[Row(grid, "FeedTimeout")].Cells["IOValue"].Value = 10d;
                    // Reset must show 90, the value the earlier save archived, not the 60 first
                    // read from the PLC.
                    AutoScale.Tests.Screens.Menu(grid, "tsmiReset");
                    AutoScale.Tests.Screens.Until(() => Convert.ToDouble(grid.Rows[Row(grid, "FeedTimeout")].Cells["IOValue"].Value) == 90d, "the archived value back");
                    form.Close();
                }
            });
        }

        /// <summary>
        /// Uses the mixer panel on server 20. A mixing time of 40000 is above a short's largest
        /// value, 32767, so saving must raise a message, leave the PLC at 120 and create no
        /// device-parameters file.
        /// </summary>
        [Fact]
        public void MixerParametersSayAValueTooLargeForThePlcAndArchiveNothing()
        {
            string mixingTime = Tag(20, "ScaleParameter", "MixingTime");
            SimulatedPlc.Write(mixingTime, (short)120);
            // Deleting the archive first lets the later File.Exists check show that the refused
            // save wrote no file.
            System.IO.File.Delete(Common.Mtd.FilePathDeviceParameters);
            AutoScale.Tests.Screens.OnUiThread(() =>
            {
                using (Form form = new frm_DeviceParameterSetting(Config(), Languages, new Dictionary<string, Hashtable>(), null, new OpcuaConfig(), null, null))
                {
                    form.Show();
                    var grid = AutoScale.Tests.Screens.Find<DataGridView>(Panel<UCDeviceHLMixer>(form), "dgv");
                    AutoScale.Tests.Screens.Until(() => grid.Rows.Count > 0 && Convert.ToDouble(grid.Rows[0].Cells["IOValue"].Value) == 120d, "the mixing time read");

                    grid.Rows[0].Cells["IOValue"].Value = 40000d;
                    var shown = AutoScale.Tests.Screens.MessageBoxes(() => AutoScale.Tests.Screens.Menu(grid, "tsmiSave"));
                    Assert.NotEmpty(shown);
                    Assert.False(System.IO.File.Exists(Common.Mtd.FilePathDeviceParameters));
                    Assert.Equal((short)120, SimulatedPlc.Read(mixingTime));
                    form.Close();
                }
            });
        }

        /// <summary>
        /// Seeds raw weights of 2040 for scale 1 and 1100 for scale 2, which the grid shows as 20.4
        /// and 11 with two decimals. The test expects the first weight to pass the check and the
        /// second to fail it.
        /// </summary>
        [Fact]
        public void ScaleCheckPassesAWeightInsideTheToleranceAndFailsOneOutside()
        {
            SimulatedPlc.Write(Tag(1, "ManualMode", "Weight"), 2040);
            SimulatedPlc.Write(Tag(2, "ManualMode", "Weight"), 1100);
            AutoScale.Tests.Screens.OnUiThread(() =>
            {
                using (var form = new frmCheckScale(Config(), null, Languages, new Dictionary<string, Hashtable>(), new ControllerLib.Business.Component.SystemStateModel()))
                {
                    form.Show();
                    var grid = AutoScale.Tests.Screens.Find<DataGridView>(form, "dgv");
                    AutoScale.Tests.Screens.Find<Button>(form, "btnCheck").PerformClick();
                    // The results are filled in later than the click, so the test waits until
                    // every row has a non-empty Result before comparing.
                    AutoScale.Tests.Screens.Until(() => grid.Rows.Cast<DataGridViewRow>().All(r => !string.IsNullOrEmpty(Convert.ToString(r.Cells["Result"].Value))), "both results");
                    Assert.Equal(new[] { "合格", "不合格" }, grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["Result"].Value));
                    Assert.Equal(new[] { 20.4m, 11m }, grid.Rows.Cast<DataGridViewRow>().Select(r => (decimal)r.Cells["RealValue"].Value));
                    form.Close();
                }
            });
        }
    }
}
