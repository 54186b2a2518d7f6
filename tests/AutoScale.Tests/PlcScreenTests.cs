/*
 * Tests the blow-down, channel-switch and device-scale screens, finding grid rows and OPC items by
 * ClientHandle instead of by name. Each test runs entirely inside Screens.OnUiThread. It seeds
 * tags in SimulatedPlc, waits for the grid to show them, then drives the Save, Reset and Revert
 * context-menu items and checks the PLC tags. The language table carries only W1448, the message
 * the stability-time check must show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AutoScale.Forms.ScaleConfig;
using Opc.Ua.Reference.Client;
using Opc.Ua.Reference.Client.Device;
using Xunit;

namespace AutoScale.Tests
{
    /// <summary>The PLC parameter screens against the simulated PLC; the test plays the PLC.</summary>
    public class PlcScreenTests
    {
        /// <summary>
        /// Builds a new dictionary for each form, so changes one form makes cannot leak into
        /// another test.
        /// </summary>
        private static Dictionary<string, string> Config()
        {
            return new Dictionary<string, string>
            {
                { "CommType", "1" }, { "ScaleType", "P" }, { "MiddleBucket", "N" }, { "DecimalDigit", "2-2-2-2" },
                { "connstring", "Data Source={0};Initial Catalog=AMMWS;Connect Timeout={1}" }, { "DBIP", "127.0.0.1" }
            };
        }

        /// <summary>
        /// Returns a new instance on each call, for the same reason as Config.
        /// </summary>
        private static Dictionary<string, Hashtable> Languages()
        {
            return new Dictionary<string, Hashtable> { { Common.Mtd.Language, new Hashtable { { "W1448", "计量稳定时间不能小于2秒" } } } };
        }

        /// <summary>
        /// Returns the whole Item rather than just its NodeId, so the device-scale test can keep
        /// two tags. Single throws when no item in the group has this ClientHandle, or when more
        /// than one does.
        /// </summary>
        private static Item Tag(int server, string group, int clientHandle)
        {
            return global::AutoScale.SystemConfig.OPCServers.opcServices.Single(s => s.Num == server && s.CommType == 1)
                .Groups.Single(g => g.Name == group).Items.Single(i => i.ClientHandle == clientHandle);
        }

        /// <summary>
        /// The ClientHandle cell is cast to int, so the cast throws if that column holds another
        /// type.
        /// </summary>
        private static object GridValue(DataGridView grid, int clientHandle)
        {
            return grid.Rows.Cast<DataGridViewRow>().Single(r => (int)r.Cells["ClientHandle"].Value == clientHandle).Cells["IOValue"].Value;
        }

        private static int Row(DataGridView grid, int clientHandle)
        {
            return grid.Rows.Cast<DataGridViewRow>().Single(r => (int)r.Cells["ClientHandle"].Value == clientHandle).Index;
        }

        /// <summary>
        /// Scale 1's flag starts false and scale 2's starts true. After row 1 is ticked and saved,
        /// scale 1 must turn true while scale 2 stays true.
        /// </summary>
        [Fact]
        public void BlowDownScreenShowsThePlcValuesAndSavesTheEditedOnes()
        {
            Screens.OnUiThread(() =>
            {
                string scale1 = Tag(100, "BlowDownParameter", 1).NodeId, scale2 = Tag(100, "BlowDownParameter", 2).NodeId;
                SimulatedPlc.Write(scale1, false);
                SimulatedPlc.Write(scale2, true);
                using (var form = new frm_BlowDownParameterSetting(Config(), Languages(), new Dictionary<string, Hashtable>(), null))
                {
                    form.Show();
                    var grid = Screens.Find<DataGridView>(form, "dgv");
                    // Once handle 2 shows true, the read has finished, so handle 1 can be checked
                    // directly.
                    Screens.Until(() => grid.Rows.Count == 3 && Equals(GridValue(grid, 2), true), "the PLC's values in the grid");
                    Assert.Equal(false, GridValue(grid, 1));

                    Screens.Edit(grid, Row(grid, 1), "IOValue", true);
                    Screens.Menu(grid, "tsmiSave");
                    Screens.Until(() => Equals(SimulatedPlc.Read(scale1), true), "the write to the PLC");
                    Assert.Equal(true, SimulatedPlc.Read(scale2));
                    form.Close();
                }
            });
        }

        [Fact]
        public void ChannelSwitchArchiveAndFactoryDefaultsGoBackToThePlc()
        {
            Screens.OnUiThread(() =>
            {
                string channel3 = Tag(1, "ChannelSwitchEnable", 3).NodeId;
                SimulatedPlc.Write(channel3, true);
                // Removing the switch archive first lets the File.Exists check show that the save
                // wrote it.
                File.Delete(Common.Mtd.FilePathSwitchParameters);
                using (var form = new frm_ChannelSwitchEnable(Config(), Languages(), new Dictionary<string, Hashtable>(), null))
                {
                    form.Show();
                    var host = Screens.Find<UCChannelSwitchEnable>(form, "UCChannelSwitchEnable");
                    var grid = Screens.Find<DataGridView>(host, "dgv");
                    // The channel-switch grid has twelve rows, one for each channel.
                    Screens.Until(() => grid.Rows.Count == 12 && Equals(GridValue(grid, 3), true), "the channels read from the PLC");

                    Screens.Edit(grid, Row(grid, 3), "IOValue", false);
                    Screens.Menu(grid, "tsmiSave");
                    Screens.Until(() => Equals(SimulatedPlc.Read(channel3), false), "the channel switched off in the PLC");
                    Assert.True(File.Exists(Common.Mtd.FilePathSwitchParameters));

                    // Sets the PLC back to true without going through the screen, so only a Reset
                    // from the archive can make it false again.
                    SimulatedPlc.Write(channel3, true);
                    Screens.Menu(grid, "tsmiReset");
                    Screens.Until(() => Equals(SimulatedPlc.Read(channel3), false), "the archived value back in the PLC");

                    // The factory defaults that ship with the program: every channel enabled.
                    Screens.Menu(grid, "tsmiRevert");
                    Screens.Until(() => Equals(SimulatedPlc.Read(channel3), true), "the default value in the PLC");
                    form.Close();
                }
            });
        }

        /// <summary>
        /// A stability time of 1.5 must be refused with W1448's text while the PLC keeps 3. A
        /// target of 0.29 with two decimals must then reach the PLC as exactly 29; in double
        /// arithmetic 0.29 × 100 is 28.999999999999996, so truncating it would give 28.
        /// </summary>
        [Fact]
        public void DeviceScaleRefusesAStabilityTimeBelowTwoSecondsAndWritesTwoDecimalsExactly()
        {
            Screens.OnUiThread(() =>
            {
                Item stability = Tag(100, "ScaleParameter", 3), target = Tag(100, "ScaleParameter", 1);
                SimulatedPlc.Write(stability.NodeId, (short)3);
                // The device-scale panel sits on the channel-switch form and is found by its
                // control name.
                using (var form = new frm_ChannelSwitchEnable(Config(), Languages(), new Dictionary<string, Hashtable>(), null))
                {
                    form.Show();
                    var panel = Screens.Find<UCDeviceScale>(form, "UCDeviceScale");
                    var grid = Screens.Find<DataGridView>(panel, "dgv");
                    Screens.Until(() => grid.Rows.Count > 0 && Convert.ToDouble(GridValue(grid, 3)) == 3d, "the stability time read from the PLC");

                    var shown = Screens.MessageBoxes(() =>
                    {
                        grid.Rows[Row(grid, 3)].Cells["IOValue"].Value = 1.5;
                        Screens.Menu(grid, "tsmiSave");
                    });

                    Assert.Contains("计量稳定时间不能小于2秒", shown);
                    Assert.Equal((short)3, SimulatedPlc.Read(stability.NodeId));

                    // Puts a valid stability time back so the next save is not refused again.
                    grid.Rows[Row(grid, 3)].Cells["IOValue"].Value = 3;
                    Screens.Edit(grid, Row(grid, 1), "IOValue", 0.29);
                    Screens.Menu(grid, "tsmiSave");
                    // Comparing with an int 29 means this tag holds an int, unlike the short
                    // stability tag.
                    Screens.Until(() => Equals(SimulatedPlc.Read(target.NodeId), 29), "0.29 kg written as 29 hundredths");
                    form.Close();
                }
            });
        }
    }
}
