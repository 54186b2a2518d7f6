/*
 * Edits the caller's configuration dictionary in place. Load copies each known key into its
 * control, and Save writes the controls back only for keys that are already present, then sets
 * ConfigModel.IsSave and closes, so the caller learns of a save from that flag. Flags are stored
 * as "Y"/"N", and FoolProofing packs five settings into one dash-separated string that Load splits
 * and Save rebuilds in the same order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AutoScale.Forms.MachineConfig
{
    /// <summary>
    /// The raw-material area and the database: the server (DBIP) and connection string, the
    /// database mode, MES/ERP/MySQL links, the language database, the fan feeding system, the
    /// material check (FoolProofing, "Y-T-N-5-N": on, check type, expiry date required, bin low
    /// gauge, bin lock), the database size limits (VerifyCapacity) and the import folder.
    /// </summary>
    public partial class AreaConfig : Form
    {
        /// <summary>
        /// The caller's own dictionary, not a copy, so Save changes what the caller holds.
        /// </summary>
        private Dictionary<string, string> dicConfig;

        /// <summary>
        /// IsSave is set only by Save; closing the form any other way leaves the flag as it was.
        /// </summary>
        public ConfigModel ConfigModel;

        public AreaConfig(Dictionary<string, string> dicConfig, ConfigModel ConfigModel)
        {
            InitializeComponent();
            this.dicConfig = dicConfig;
            this.ConfigModel = ConfigModel;
        }

        private void AreaConfig_Load(object sender, EventArgs e)
        {
            // The combo box is not limited to these items, so Load can show a stored type outside
            // this list and Save writes back whatever text is entered.
            cbBarcodeCheckingType.Items.AddRange(new object[] { "T", "P", "Q" });
            // Keys the form doesn't know are ignored, and missing keys leave their controls at
            // their designer defaults.
            foreach (string key in dicConfig.Keys)
            {
                switch (key)
                {
                    case "DBIP":
                        txtDBIP.Text = dicConfig[key]; break;
                    case "connstring":
                        txtConnString.Text = dicConfig[key]; break;
                    case "LanguageDB":
                        txtLanguageDB.Text = dicConfig[key]; break;
                    case "VerifyCapacity":
                        txtVerifyCapacity.Text = dicConfig[key]; break;
                    case "ImportPath":
                        txtImportPath.Text = dicConfig[key]; break;
                    case "IntegratedDbMode":
                        // Only an exact "Y" checks the box; "y" or "Yes" read as unchecked and are
                        // saved back as "N".
                        cbIntegratedDbMode.Checked = dicConfig[key] == "Y"; break;
                    case "MESExist":
                        cbMESExist.Checked = dicConfig[key] == "Y"; break;
                    case "TransferDataToERP":
                        cbTransferDataToERP.Checked = dicConfig[key] == "Y"; break;
                    case "DataCollectionUseMysql":
                        cbDataCollectionUseMysql.Checked = dicConfig[key] == "Y"; break;
                    case "MultiLanguageUseXml":
                        cbMultiLanguageUseXml.Checked = dicConfig[key] == "Y"; break;
                    case "FanSupplySystem":
                        cbFanSupplySystem.Checked = dicConfig[key] == "Y"; break;
                    case "FoolProofing":
                        // The program uses the parts only when there are exactly five.
                        var foolProofing = dicConfig[key].Split('-');
                        // "Y-T-N-5-N" gives check on, type T, no expiry date, low gauge 5, no
                        // lock. "Y-T-N" sets nothing, so an unchanged Save writes "N-T-N-0-N".
                        if (foolProofing.Length == 5)
                        {
                            cbFoolProofing.Checked = foolProofing[0] == "Y";
                            cbBarcodeCheckingType.Text = foolProofing[1];
                            cbMaterialNeedExpDate.Checked = foolProofing[2] == "Y";
                            int lowGauge;
                            // A fourth part that isn't an integer keeps the control's current
                            // value. Otherwise the value is clamped to the control's range of 0 to
                            // 10000, so 20000 becomes 10000 and -3 becomes 0.
                            if (int.TryParse(foolProofing[3], out lowGauge))
                                nudBucketLowGaugeValue.Value = Math.Max(nudBucketLowGaugeValue.Minimum, Math.Min(nudBucketLowGaugeValue.Maximum, lowGauge));
                            cbBucketLock.Checked = foolProofing[4] == "Y";
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Save never adds a key that wasn't loaded, so a setting absent from the dictionary
            // stays absent even if its control was changed. Text values are trimmed.
            if (dicConfig.ContainsKey("DBIP")) dicConfig["DBIP"] = txtDBIP.Text.Trim();
            if (dicConfig.ContainsKey("connstring")) dicConfig["connstring"] = txtConnString.Text.Trim();
            if (dicConfig.ContainsKey("LanguageDB")) dicConfig["LanguageDB"] = txtLanguageDB.Text.Trim();
            if (dicConfig.ContainsKey("VerifyCapacity")) dicConfig["VerifyCapacity"] = txtVerifyCapacity.Text.Trim();
            if (dicConfig.ContainsKey("ImportPath")) dicConfig["ImportPath"] = txtImportPath.Text.Trim();
            if (dicConfig.ContainsKey("IntegratedDbMode")) dicConfig["IntegratedDbMode"] = cbIntegratedDbMode.Checked ? "Y" : "N";
            if (dicConfig.ContainsKey("MESExist")) dicConfig["MESExist"] = cbMESExist.Checked ? "Y" : "N";
            if (dicConfig.ContainsKey("TransferDataToERP")) dicConfig["TransferDataToERP"] = cbTransferDataToERP.Checked ? "Y" : "N";
            if (dicConfig.ContainsKey("DataCollectionUseMysql")) dicConfig["DataCollectionUseMysql"] = cbDataCollectionUseMysql.Checked ? "Y" : "N";
            if (dicConfig.ContainsKey("MultiLanguageUseXml")) dicConfig["MultiLanguageUseXml"] = cbMultiLanguageUseXml.Checked ? "Y" : "N";
            if (dicConfig.ContainsKey("FanSupplySystem")) dicConfig["FanSupplySystem"] = cbFanSupplySystem.Checked ? "Y" : "N";
            // Rebuilt in the order Load reads. A blank check type falls back to "T", and the low
            // gauge is written as the control's decimal value, e.g. 5 gives "5".
            if (dicConfig.ContainsKey("FoolProofing")) dicConfig["FoolProofing"] = string.Format("{0}-{1}-{2}-{3}-{4}"
                , cbFoolProofing.Checked ? "Y" : "N"
                , string.IsNullOrWhiteSpace(cbBarcodeCheckingType.Text) ? "T" : cbBarcodeCheckingType.Text.Trim()
                , cbMaterialNeedExpDate.Checked ? "Y" : "N"
                , nudBucketLowGaugeValue.Value
                , cbBucketLock.Checked ? "Y" : "N");
            // The flag is set before Close so the caller sees it once the form has closed.
            ConfigModel.IsSave = true;
            Close();
        }
    }
}
