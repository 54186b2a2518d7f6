/*
 * Shows the mixer settings from the shared config dictionary in check boxes, numeric boxes and a
 * text box, and writes them back when Save is clicked. The constructor stores the dictionary and
 * ConfigModel, Load copies values into the controls, and Save copies them back and sets IsSave
 * before closing. Both directions touch only keys that already exist, so the form never adds new
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AutoScale.Forms.MachineConfig
{
    /// <summary>
    /// Internal and high/low-speed mixers: automatic control, HighLowMixerConfig ("Y-N-3-Y":
    /// high mixer, low mixer, low-mixer batches per high discharge, high-speed flag),
    /// HighMixerORBanburyMixer, constant-temperature mixing, the belt conveyor and the process
    /// chart's axes (ChartXYMaximum, six integers).
    /// </summary>
    public partial class MixerConfig : Form
    {
        /// <summary>
        /// Holds the caller's dictionary by reference, so Save's edits are seen by the caller
        /// without copying anything back.
        /// </summary>
        private Dictionary<string, string> dicConfig;

        /// <summary>
        /// IsSave is set to true only in btnSave_Click, which lets the caller tell a save from
        /// simply closing the window.
        /// </summary>
        public ConfigModel ConfigModel;

        public MixerConfig(Dictionary<string, string> dicConfig, ConfigModel ConfigModel)
        {
            InitializeComponent();
            this.dicConfig = dicConfig;
            this.ConfigModel = ConfigModel;
        }

        /// <summary>
        /// Only keys that are in the dictionary are read. Controls with no matching key keep their
        /// designer defaults, and unknown keys are ignored.
        /// </summary>
        private void MixerConfig_Load(object sender, EventArgs e)
        {
            foreach (string key in dicConfig.Keys)
            {
                switch (key)
                {
                    case "UseAutomaticControl":
                        cbUseAutomaticControl.Checked = dicConfig[key] == "Y"; break;
                    case "UseConstantTempMixing":
                        cbUseConstantTempMixing.Checked = dicConfig[key] == "Y"; break;
                    case "BeltConveyorExist":
                        cbBeltConveyorExist.Checked = dicConfig[key] == "Y"; break;
                    case "HighMixerORBanburyMixer":
                        int mixer;
                        // A value that is not an integer leaves the control as it is. The clamp is
                        // needed because setting NumericUpDown.Value outside Minimum..Maximum
                        // throws.
                        if (int.TryParse(dicConfig[key], out mixer))
                            nudHighMixerORBanburyMixer.Value = Math.Max(nudHighMixerORBanburyMixer.Minimum, Math.Min(nudHighMixerORBanburyMixer.Maximum, mixer));
                        break;
                    case "HighLowMixerConfig":
                        // "Y-N-3-Y" gives ["Y","N","3","Y"]. Split always returns at least one
                        // element, so index 0 exists. A shorter value such as "Y-N" sets only the
                        // two mixer flags and leaves batch and speed at their defaults.
                        var highLow = dicConfig[key].Split('-');
                        cbUseHighMixer.Checked = highLow[0] == "Y";
                        if (highLow.Length > 1) cbUseLowMixer.Checked = highLow[1] == "Y";
                        int batch;
                        if (highLow.Length > 2 && int.TryParse(highLow[2], out batch))
                            nudLowMixerBatch.Value = Math.Max(nudLowMixerBatch.Minimum, Math.Min(nudLowMixerBatch.Maximum, batch));
                        if (highLow.Length > 3) cbHighMixerSpeed.Checked = highLow[3] == "Y";
                        break;
                    case "ChartXYMaximum":
                        txtChartXYMaximum.Text = dicConfig[key]; break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Writes back only keys that Load could have read, in the same "Y"/"N" form.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (dicConfig.ContainsKey("UseAutomaticControl")) dicConfig["UseAutomaticControl"] = cbUseAutomaticControl.Checked ? "Y" : "N";
            if (dicConfig.ContainsKey("UseConstantTempMixing")) dicConfig["UseConstantTempMixing"] = cbUseConstantTempMixing.Checked ? "Y" : "N";
            if (dicConfig.ContainsKey("BeltConveyorExist")) dicConfig["BeltConveyorExist"] = cbBeltConveyorExist.Checked ? "Y" : "N";
            if (dicConfig.ContainsKey("HighMixerORBanburyMixer")) dicConfig["HighMixerORBanburyMixer"] = nudHighMixerORBanburyMixer.Value.ToString();
            // Rebuilds the four parts in the order Load reads them. For example, high on, low off,
            // batch 3 and speed on gives "Y-N-3-Y".
            if (dicConfig.ContainsKey("HighLowMixerConfig")) dicConfig["HighLowMixerConfig"] = string.Format("{0}-{1}-{2}-{3}"
                , cbUseHighMixer.Checked ? "Y" : "N"
                , cbUseLowMixer.Checked ? "Y" : "N"
                , nudLowMixerBatch.Value
                , cbHighMixerSpeed.Checked ? "Y" : "N");
            // The text is trimmed but not checked against the six-integer format.
            if (dicConfig.ContainsKey("ChartXYMaximum")) dicConfig["ChartXYMaximum"] = txtChartXYMaximum.Text.Trim();
            // IsSave is set before Close, so the caller sees it once the dialog returns.
            ConfigModel.IsSave = true;
            Close();
        }
    }
}
