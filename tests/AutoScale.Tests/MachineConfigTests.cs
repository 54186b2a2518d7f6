/*
 * Drives each machine-configuration dialog the way a user would: it builds the dialog over a
 * settings dictionary and a ConfigModel, shows it so Load fills the controls, edits one control
 * and presses btnSave. It then reads back the dictionary, the model and any file the dialog wrote.
 * The theory applies one pattern to seven dialogs: exactly the edited key changes, IsSave is set,
 * and a key removed beforehand is not recreated. The facts cover the scale-type letters, the MQTT
 * ini file, the device-service XML and the full key set AppConfig loads. Every body runs inside
 * Screens.OnUiThread.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using AutoScale.Forms.MachineConfig;
using Xunit;

namespace AutoScale.Tests
{
    /// <summary>Drives the MI0517 configuration dialogs as a user does: open, change a control, press Save.</summary>
    public class MachineConfigTests
    {
        /// <summary>
        /// Searches the whole control tree, not just top-level controls; Single fails the test when
        /// the name is missing or matches more than one control.
        /// </summary>
        private static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>Shows the dialog (its Load fills the controls), lets the test edit them, then presses Save.</summary>
        private static void EditAndSave(Form form, Action<Form> edit)
        {
            // Show runs before the edit, so the test changes controls that Load has already filled
            // from the settings.
            form.Show();
            edit(form);
            Find<Button>(form, "btnSave").PerformClick();
            // The form is disposed before any assertion, so the assertions read only what Save
            // wrote into the dictionary, the model or files.
            form.Dispose();
        }

        /// <summary>
        /// Each row holds six strings in the order of the test's parameters. The before and after
        /// values differ in the one field that the named control owns.
        /// </summary>
        public static IEnumerable<object[]> Dialogs()
        {
            // dialog, the key one control edits, its value before, the control, the value after, a key it edits that the settings lack
            yield return new object[] { "RubberConfig", "RubberOnlyScan", "N", "cbRubberOnlyScan", "Y", "ManualScaleConfig" };
            // A dash-joined value changes in one field only; here cbUseHighMixer turns the first
            // of four fields from N to Y.
            yield return new object[] { "MixerConfig", "HighLowMixerConfig", "N-N-3-N", "cbUseHighMixer", "Y-N-3-N", "ChartXYMaximum" };
            // cbBucketLock owns the fifth and last field of FoolProofing.
            yield return new object[] { "AreaConfig", "FoolProofing", "N-T-N-5-N", "cbBucketLock", "N-T-N-5-Y", "DBIP" };
            yield return new object[] { "RoleConfig", "FingerConfig", "N-N", "cbIsFingerLogin", "N-Y", "UseAutoLogout" };
            // The only text-box row. The test types just the part after the last colon, so the
            // dialog has to rejoin the port with the unchanged address to produce the after value.
            yield return new object[] { "PLCConfig", "RS232ToNetIP", "127.0.0.1:502", "txtRemotePort", "127.0.0.1:4001", "ScaleCOM" };
            yield return new object[] { "BaseConfig", "QRCode", "N", "cbQRCode", "Y", "ExistLotNo" };
            yield return new object[] { "OtherConfig", "LEDboard", "N", "cbLEDboard", "Y", "AutoCheckScaleParam" };
        }

        /// <summary>
        /// Copies the real appSettings so each dialog loads a full key set. It then forces the
        /// edited key to its before value and removes the absent key, which lets the last assertion
        /// tell whether Save writes keys it never loaded.
        /// </summary>
        [Theory]
        [MemberData(nameof(Dialogs))]
        public void DialogChangesItsKeyAndSetsIsSaveButAddsNoKey(string dialog, string key, string before, string control, string after, string absentKey)
        {
            Screens.OnUiThread(() =>
            {
                var dicConfig = new Dictionary<string, string>();
                foreach (string k in ConfigurationManager.AppSettings.AllKeys) dicConfig[k] = ConfigurationManager.AppSettings[k];
                dicConfig[key] = before;
                dicConfig.Remove(absentKey);
                var model = new ConfigModel();
                // Resolves the dialog by name in the assembly that holds ConfigModel.
                // CreateInstance throws unless the type has a public constructor taking the
                // dictionary and the model.
                Type type = typeof(ConfigModel).Assembly.GetType("AutoScale.Forms.MachineConfig." + dialog);
                var form = (Form)Activator.CreateInstance(type, dicConfig, model);

                EditAndSave(form, f =>
                {
                    Control c = f.Controls.Find(control, true).Single();
                    // A CheckBox is toggled, not set, so its before value must load as the state
                    // opposite to after. Text controls get the text after the last colon, which is
                    // the whole value when there is no colon.
                    if (c is CheckBox) ((CheckBox)c).Checked = !((CheckBox)c).Checked;
                    else c.Text = after.Split(':').Last();
                });

                // The dialog writes into the same dictionary instance it was given, so the test
                // reads results from its own reference.
                Assert.Equal(after, dicConfig[key]);
                Assert.True(model.IsSave);
                Assert.False(dicConfig.ContainsKey(absentKey));
            });
        }

        [Fact]
        public void BaseConfigStoresEachScaleAtItsOwnPlace()
        {
            Screens.OnUiThread(() =>
            {
                // Only ScaleType is supplied, so construction, Load and Save must all tolerate
                // every other key being missing.
                var dicConfig = new Dictionary<string, string> { { "ScaleType", "PPL" } };
                EditAndSave(new BaseConfig(dicConfig, new ConfigModel()), f => Find<CheckBox>(f, "cbselect_2").Checked = false);

                // A letter's place names its scale: "PL" would reload as a liquid deputy scale.
                Assert.Equal("P", dicConfig["ScaleType"]);
            });
        }

        [Fact]
        public void OtherConfigWritesTheMqttServerToMqttIni()
        {
            Screens.OnUiThread(() =>
            {
                var form = new OtherConfig(new Dictionary<string, string>(), new ConfigModel());
                // The ini path is fixed when the form is constructed. The test seeds that file
                // before Show, so Load reads known values.
                string ini = form.path;
                File.WriteAllText(ini, "[MQTT]\nIP=127.0.0.1\nport=1883\n");

                EditAndSave(form, f => Find<TextBox>(f, "txtIP").Text = "127.0.0.2");

                // Only the IP was edited. The port must come back unchanged, and Save must also
                // write a uid entry that the seed file lacked.
                Assert.Equal("127.0.0.2", Common.INIHelper.Read("MQTT", "IP", ini));
                Assert.Equal("1883", Common.INIHelper.Read("MQTT", "port", ini));
                Assert.Equal("mqtt_user", Common.INIHelper.Read("MQTT", "uid", ini));
            });
        }

        [Fact]
        public void ScaleSharedPipeConfigRewritesEveryDeviceServiceIp()
        {
            Screens.OnUiThread(() =>
            {
                // The XML is written beside the test binaries. Its seed mixes a comment node, a
                // DeviceService nested inside Group, and a DeviceService with no IP attribute.
                string xml = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BucketService.xml");
                File.WriteAllText(xml, "<?xml version=\"1.0\"?><Root><!-- c --><DeviceService IP=\"127.0.0.1\"/><Group><DeviceService IP=\"127.0.0.3\"/></Group><DeviceService Name=\"x\"/></Root>");
                var form = new ScaleSharedPipeConfig(new Dictionary<string, string> { { "MachineID", "2" } }, new ConfigModel());

                EditAndSave(form, f =>
                {
                    // With MachineID 2, Load is expected to show the nested element's IP, not the
                    // first element's.
                    Assert.Equal("127.0.0.3", Find<TextBox>(f, "txtServerIP").Text);
                    Find<TextBox>(f, "txtServerIP").Text = "127.0.0.9";
                });

                var services = XDocument.Load(xml).Descendants("DeviceService").ToList();
                // Save rewrites IP on every DeviceService at any depth and adds none where it was
                // absent. Casting a missing attribute to string gives null, which produces the
                // third entry.
                Assert.Equal(new[] { "127.0.0.9", "127.0.0.9", null }, services.Select(s => (string)s.Attribute("IP")));
            });
        }

        [Fact]
        public void AppConfigLoadsEveryAppSettingsKey()
        {
            Screens.OnUiThread(() =>
            {
                var form = new AppConfig();
                form.Show();
                // The loaded settings are read from the private dicConfig field by reflection, so
                // renaming or retyping that field breaks this test.
                var dicConfig = (Dictionary<string, string>)typeof(AppConfig).GetField("dicConfig", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                form.ConfigModel.IsSave = false;
                form.Dispose();

                // Reaches the shipped App.config by walking five folders up from the test output,
                // so the test depends on that folder layout.
                string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "AutoScale", "App.config");
                var keys = XDocument.Load(shipped).Descendants("add").Select(a => (string)a.Attribute("key")).ToList();
                Assert.NotEmpty(keys);
                // Both sides are sorted, so order is ignored; every add key in the shipped file
                // must be loaded and no others. A duplicate key in the file would appear twice on
                // the left only and fail.
                Assert.Equal(keys.OrderBy(k => k), dicConfig.Keys.OrderBy(k => k));
                Assert.Equal(ConfigurationManager.AppSettings["LogoutSeconds"], dicConfig["LogoutSeconds"]);
            });
        }
    }
}
