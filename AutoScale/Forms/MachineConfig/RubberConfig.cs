/*
 * Shows the rubber-scale settings from the shared config dictionary in check boxes and a numeric
 * box, and writes them back on Save. Load maps each known key to its control, and Save writes only
 * the keys already present. Save then sets ConfigModel.IsSave so the caller knows to keep the
 * changes. ManualScaleConfig combines the manual-scale flag and communication type in one
 * dash-separated value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AutoScale.Forms.MachineConfig
{
    /// <summary>
    /// The rubber scale: whether it exists, moving rubber or conveyor, the rubber conveyor,
    /// scan-only mode and the manual scale (ManualScaleConfig, "flag-commtype", e.g. "Y-2").
    /// </summary>
    public partial class RubberConfig : Form
    {
        /// <summary>
        /// The caller's dictionary, edited in place by Save.
        /// </summary>
        private Dictionary<string, string> dicConfig;

        /// <summary>
        /// Set to IsSave = true only when Save is clicked.
        /// </summary>
        public ConfigModel ConfigModel;

        public RubberConfig(Dictionary<string, string> dicConfig, ConfigModel ConfigModel)
        {
            InitializeComponent();
            this.dicConfig = dicConfig;
            this.ConfigModel = ConfigModel;
        }

        /// <summary>
        /// Missing keys leave designer defaults, and unrecognised keys are skipped.
        /// </summary>
        private void RubberConfig_Load(object sender, EventArgs e)
        {
            foreach (string key in dicConfig.Keys)
            {
                switch (key)
                {
                    case "RubberScaleExist":
                        cbRubberScaleExist.Checked = dicConfig[key] == "Y"; break;
                    case "IsMovingRubber":
                        cbIsMovingRubber.Checked = dicConfig[key] == "Y"; break;
                    case "IsMovingConveyor":
                        cbIsMovingConveyor.Checked = dicConfig[key] == "Y"; break;
                    case "RubberConveyorExist":
                        cbRubberConveyorExist.Checked = dicConfig[key] == "Y"; break;
                    case "RubberOnlyScan":
                        cbRubberOnlyScan.Checked = dicConfig[key] == "Y"; break;
                    case "ManualScaleConfig":
                        // Empty parts are dropped, so "Y-2" gives ["Y","2"] and an empty value
                        // gives no elements. With no elements, the Length check leaves the box
                        // unticked. "-2" gives only ["2"], so the flag is off and the type is
                        // untouched.
                        var manualScale = dicConfig[key].Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        cbManualScaleUse.Checked = manualScale.Length > 0 && manualScale[0] == "Y";
                        int commType;
                        if (manualScale.Length > 1 && int.TryParse(manualScale[1], out commType))
                            nudManualScaleCommType.Value = Math.Max(nudManualScaleCommType.Minimum, Math.Min(nudManualScaleCommType.Maximum, commType));
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Writes only keys that already exist, so no new settings are created.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (dicConfig.ContainsKey("RubberScaleExist")) dicConfig["RubberScaleExist"] = cbRubberScaleExist.Checked ? "Y" : "N";
            if (dicConfig.ContainsKey("IsMovingRubber")) dicConfig["IsMovingRubber"] = cbIsMovingRubber.Checked ? "Y" : "N";
            if (dicConfig.ContainsKey("IsMovingConveyor")) dicConfig["IsMovingConveyor"] = cbIsMovingConveyor.Checked ? "Y" : "N";
            if (dicConfig.ContainsKey("RubberConveyorExist")) dicConfig["RubberConveyorExist"] = cbRubberConveyorExist.Checked ? "Y" : "N";
            if (dicConfig.ContainsKey("RubberOnlyScan")) dicConfig["RubberOnlyScan"] = cbRubberOnlyScan.Checked ? "Y" : "N";
            if (dicConfig.ContainsKey("ManualScaleConfig"))
                dicConfig["ManualScaleConfig"] = string.Format("{0}-{1}", cbManualScaleUse.Checked ? "Y" : "N", nudManualScaleCommType.Value);
            ConfigModel.IsSave = true;
            Close();
        }
    }
}
