/*
 * Edits machine settings held as string pairs in a dictionary shared with the caller, plus MQTT
 * connection values kept in an INI file. On load, each known key is copied into its control, where
 * "Y" means checked. On save, the controls are written back into the same dictionary in place,
 * only for keys it already has, and the MQTT values go to the INI file. Saving then sets IsSave on
 * the passed ConfigModel and closes the form, so the caller can tell a save from a plain close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace AutoScale.Forms.MachineConfig
{
    public partial class OtherConfig : Form
    {
        /// <summary>
        /// Holds the caller's dictionary by reference, so every write in btnSave_Click changes the
        /// caller's data directly.
        /// </summary>
        private Dictionary<string, string> dicConfig;

        public ConfigModel ConfigModel;

        public OtherConfig(Dictionary<string, string> dicConfig, ConfigModel ConfigModel)
        {
            InitializeComponent();
            this.dicConfig = dicConfig;
            this.ConfigModel = ConfigModel;
        }


        /// <summary>
        /// This INI file next to the executable holds the MQTT section that is read on load and
        /// written on save.
        /// </summary>
        public string path = AppDomain.CurrentDomain.BaseDirectory + @"MQTT.ini";

        private void OtherConfig_Load(object sender, EventArgs e)
        {
            // Keys missing from the dictionary leave their controls at designer defaults, and
            // unknown keys fall to default and are ignored.
            foreach (var key in dicConfig.Keys)
            {
                switch (key)
                {
                    case "AutoCheckScaleParam":
                        // Expects "flag-set,set-tolerance": "Y-5,5-0.1" splits on both separators
                        // into ["Y","5","5","0.1"], and index 2 is not shown. Any other number of
                        // parts, such as when a value holds a minus sign, leaves all three
                        // controls untouched.
                        var dataAutoCheckScaleParam = dicConfig[key].Split('-', ',');
                        if (dataAutoCheckScaleParam.Length == 4)
                        {
                            cbIsAutoCheck.Checked = dataAutoCheckScaleParam[0] == "Y" ? true : false;
                            txtAutoCheckScaleSet.Text = dataAutoCheckScaleParam[1];
                            txtAutoCheckScaleTolerance.Text = dataAutoCheckScaleParam[3];
                        }
                        break;
                    case "UseModbusInterface":
                        // Only an exact "Y" checks the box, while "y", "N" or any other text
                        // leaves it unchecked.
                        chkUseModbusInterface.Checked = dicConfig[key] == "Y" ? true : false;
                        break;
                    case "WorkOrderCompletionPath":
                        txtWorkOrderCompletionPath.Text = dicConfig[key];
                        break;
                    case "LEDboard":
                        cbLEDboard.Checked = dicConfig[key] == "Y" ? true : false;
                        break;
                    case "LEDboardIP":
                        txtLEDboardIP.Text = dicConfig[key];
                        break;
                    case "PrintName":
                        txtPrintName.Text = dicConfig[key];
                        break;
                    case "PackingScaleExist":
                        cbPackingScaleExist.Checked = dicConfig[key] == "Y" ? true : false;
                        break;
                    case "PrintPackingLabel":
                        cbPrintPackingLabel.Checked = dicConfig[key] == "Y" ? true : false;
                        break;
                    case "UseAutoLogout":
                        cbUseAutoLogout.Checked = dicConfig[key] == "Y" ? true : false;
                        break;
                    case "LogoutSeconds":
                        txtLogoutSeconds.Text = dicConfig[key];
                        break;
                    default:
                        break;
                }

            }



            // These values come from the INI file, not the dictionary, and the lowercase "port"
            // key must match the one written in btnSave_Click.
            txtIP.Text = Common.INIHelper.Read("MQTT", "IP", path);
            txtPort.Text = Common.INIHelper.Read("MQTT", "port", path);
            

        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Each setting is written only if its key already exists, so a missing key is never
            // added and its edit is dropped. Here the set value fills both middle fields, giving
            // for example "N-5,5-0.1", which the load splits back into four parts.
            if (dicConfig.Keys.Contains("AutoCheckScaleParam"))
                dicConfig["AutoCheckScaleParam"] = String.Format("{0}-{1},{2}-{3}", cbIsAutoCheck.Checked ? "Y" : "N", txtAutoCheckScaleSet.Text, txtAutoCheckScaleSet.Text, txtAutoCheckScaleTolerance.Text);
            if (dicConfig.Keys.Contains("UseModbusInterface"))
                dicConfig["UseModbusInterface"] = chkUseModbusInterface.Checked ? "Y" : "N";
            // A blank or whitespace-only path is stored as D:\File, and any other path is stored
            // trimmed.
            if (dicConfig.Keys.Contains("WorkOrderCompletionPath"))
                dicConfig["WorkOrderCompletionPath"] = string.IsNullOrEmpty(txtWorkOrderCompletionPath.Text.Trim()) ? @"D:\File" : txtWorkOrderCompletionPath.Text.Trim();
            if (dicConfig.Keys.Contains("LEDboard"))
                dicConfig["LEDboard"] = cbLEDboard.Checked ? "Y" : "N";
            if (dicConfig.Keys.Contains("LEDboardIP"))
                dicConfig["LEDboardIP"] = txtLEDboardIP.Text;
            if (dicConfig.Keys.Contains("PrintName"))
                dicConfig["PrintName"] = txtPrintName.Text;
            if (dicConfig.Keys.Contains("PackingScaleExist"))
                dicConfig["PackingScaleExist"] = cbPackingScaleExist.Checked ? "Y" : "N";
            if (dicConfig.Keys.Contains("PrintPackingLabel"))
                dicConfig["PrintPackingLabel"] = cbPrintPackingLabel.Checked ? "Y" : "N";
            if (dicConfig.Keys.Contains("UseAutoLogout"))
                dicConfig["UseAutoLogout"] = cbUseAutoLogout.Checked ? "Y" : "N";
            // The logout time is stored exactly as typed, with no check that it is a number.
            if (dicConfig.Keys.Contains("LogoutSeconds"))
                dicConfig["LogoutSeconds"] = txtLogoutSeconds.Text;


            // A blank IP or port keeps whatever the INI file already holds instead of erasing it.
            if (!string.IsNullOrWhiteSpace(txtIP.Text))
            {
                Common.INIHelper.Write("MQTT", "IP", txtIP.Text, path);
            }
            if (!string.IsNullOrWhiteSpace(txtPort.Text))
            {
                Common.INIHelper.Write("MQTT", "port", txtPort.Text, path);
            }

            //默认值
            Common.INIHelper.Write("MQTT", "pwd", "<mqtt-password>", path);
            // These keys, like the one above, are rewritten with fixed values on every save,
            // whatever the form shows.
            Common.INIHelper.Write("MQTT", "uid", "mqtt_user", path);
            Common.INIHelper.Write("MQTT", "format", "json", path);
            Common.INIHelper.Write("MQTT", "SubTopic", "abc", path);

            // IsSave is set only on this path, so closing the window any other way leaves it as
            // the caller set it.
            ConfigModel.IsSave = true;
            Close();
        }

    }
}
