/*
 * A dialog that edits a string-keyed machine configuration in the dictionary the caller passes in.
 * On Load it fills three combo boxes with key and caption pairs, then walks the dictionary and
 * decodes each known key into controls: single Y/N flags, per-scale character strings,
 * dash-separated numbers and a comma-separated line list. The Save button encodes the controls
 * back into the same formats, but only for keys the dictionary already holds, then sets
 * ConfigModel.IsSave to true and closes. Load only reads the dictionary; Save is the one place
 * that writes to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace AutoScale.Forms.MachineConfig
{
    public partial class BaseConfig : Form
    {
        /// <summary>
        /// The caller's dictionary, kept by reference, so Save's writes are visible to the caller.
        /// Keys missing from it are never shown from or added by this form.
        /// </summary>
        private Dictionary<String, String> dicConfig;
        /// <summary>
        /// Save sets IsSave on this object to true; no other path in this form touches it.
        /// </summary>
        public ConfigModel ConfigModel;

        /// <summary>
        /// The designer code wires BaseConfig_Load and btnSave_Click. The constructor only stores
        /// both references, so all decoding waits until Load.
        /// </summary>
        public BaseConfig(Dictionary<String, String> dicConfig, ConfigModel ConfigModel)
        {
            InitializeComponent();
            this.dicConfig = dicConfig;
            this.ConfigModel = ConfigModel;
        }

        private void BaseConfig_Load(object sender, EventArgs e)
        {
            // One list is reused for all three combo boxes. Each binding gets its own ToArray
            // copy, which is why clearing the list afterwards leaves the bound items intact.
            List<KeyValuePair<String, String>> dicComboBoxItem = new List<KeyValuePair<String, String>>();
            KeyValuePair<string, string> items;
            items = new KeyValuePair<String, String>("0", "0-永宏");
            dicComboBoxItem.Add(items);
            items = new KeyValuePair<String, String>("1", "1-西门子1200");
            dicComboBoxItem.Add(items);
            items = new KeyValuePair<String, String>("2", "2-三菱Q");
            dicComboBoxItem.Add(items);

            // With ValueMember set to Key, SelectedValue is the key string such as "1". Load
            // assigns that string from the config and Save writes it back unchanged, while the
            // user sees the captioned Value.
            cbCommType.DisplayMember = "Value";
            cbCommType.ValueMember = "Key";
            cbCommType.DataSource = dicComboBoxItem.ToArray();

            dicComboBoxItem.Clear();

            // Machine IDs run from 1 to 10, with key and caption equal, e.g. "7" and "7".
            for (int i = 1; i < 11; i++)
            {
                items = new KeyValuePair<String, String>(i.ToString(), i.ToString());
                dicComboBoxItem.Add(items);
            }

            cbMachineID.DisplayMember = "Value";
            cbMachineID.ValueMember = "Key";
            cbMachineID.DataSource = dicComboBoxItem.ToArray();
            dicComboBoxItem.Clear();
            

            // Keys 0 to 2 are the stored AllowDeleteFormula values.
            items = new KeyValuePair<String, String>("0", "0-不允许删除");
            dicComboBoxItem.Add(items);
            items = new KeyValuePair<String, String>("1", "1-只删配方不删工单数据");
            dicComboBoxItem.Add(items);
            items = new KeyValuePair<String, String>("2", "2-两个都删除");
            dicComboBoxItem.Add(items);
            comBoxDelFormula.DisplayMember = "Value";
            comBoxDelFormula.ValueMember = "Key";
            comBoxDelFormula.DataSource = dicComboBoxItem.ToArray();

            // Each case sets only its own controls, so the order in which the dictionary yields
            // keys does not change the result. Unknown keys fall to default and are ignored.
            foreach (String key in dicConfig.Keys)
            {
                switch (key)
                {
                    case "MachineID":
                        cbMachineID.SelectedValue = dicConfig[key];
                        break;
                    case "BU_Code":
                        txtBU_Code.Text = dicConfig[key];
                        break;
                    case "CommType":
                        cbCommType.SelectedValue = dicConfig[key];
                        break;
                    case "Language":
                        cbLanguage.Text = dicConfig[key];
                        break;
                    case "ScaleType":
                        // Each character position stands for one scale: 0 main, 1 deputy, 2
                        // liquid. Any character at position 0 or 1 checks that scale and an 'L'
                        // there marks it liquid. Position 2 checks the liquid scale only if it is
                        // 'L'. Example: "PL" checks main (not liquid) and deputy (liquid) and
                        // leaves the liquid scale at its designer state, unchecked. Characters
                        // past the third are ignored.
                        char[] scale = dicConfig[key].ToCharArray();
                        for (int i = 0; i < scale.Length; i++)
                        {
                            switch (i)
                            {
                                case 0:
                                    cbselect_1.Checked = true;
                                    cbselect_1_L.Checked = scale[0] == 'L';
                                    break;
                                case 1:
                                    cbselect_2.Checked = true;
                                    cbselect_2_L.Checked = scale[1] == 'L';
                                    break;
                                case 2:
                                    cbselect_3.Checked = scale[2] == 'L';
                                    break;
                            }
                        }

                        break;
                    case "MiddleBucket":
                        // Three Y/N characters for main, deputy and liquid. Example: "YNY" checks
                        // the main and liquid boxes. A shorter string leaves the remaining boxes
                        // at their designer state, and any character other than 'Y' unchecks.
                        char[] middleBucket = dicConfig[key].ToCharArray();
                        for (int i = 0; i < middleBucket.Length; i++)
                        {
                            switch (i)
                            {
                                case 0:
                                    cbHostMiddleBucket.Checked = middleBucket[0] == 'Y';
                                    break;
                                case 1:
                                    cbDeputyMiddleBucket.Checked = middleBucket[1] == 'Y';
                                    break;
                                case 2:
                                    cbLiquidMiddleBucket.Checked = middleBucket[2] == 'Y';
                                    break;
                            }
                        }

                        break;
                    case "BlankingWay":
                        // Same positional Y/N layout as MiddleBucket: main, deputy, liquid.
                        char[] blankingWay = dicConfig[key].ToCharArray();
                        for (int i = 0; i < blankingWay.Length; i++)
                        {
                            switch (i)
                            {
                                case 0:
                                    cbBlankingWay1.Checked = blankingWay[0] == 'Y';
                                    break;
                                case 1:
                                    cbBlankingWay2.Checked = blankingWay[1] == 'Y';
                                    break;
                                case 2:
                                    cbBlankingWay3.Checked = blankingWay[2] == 'Y';
                                    break;
                            }
                        }

                        break;
                    case "DecimalDigit":
                        // Four dash-separated integers in the order main, deputy, liquid, display.
                        // Example: "3-2-2-1" sets nud_1 to 3 and nud_4 to 1. A non-numeric part
                        // makes int.Parse throw, and a value outside the designer range of 1 to 10
                        // makes NumericUpDown.Value throw.
                        var decimalDigit = dicConfig[key].Split('-');
                        for (int i = 0; i < decimalDigit.Length; i++)
                        {
                            switch (i)
                            {
                                case 0:
                                    nud_1.Value = int.Parse(decimalDigit[0]);
                                    break;
                                case 1:
                                    nud_2.Value = int.Parse(decimalDigit[1]);
                                    break;
                                case 2:
                                    nud_3.Value = int.Parse(decimalDigit[2]);
                                    break;
                                case 3:
                                    nud_4.Value = int.Parse(decimalDigit[3]);
                                    break;
                            }
                        }

                        break;
                    case "SamePipeline":
                        // Same positional Y/N layout as MiddleBucket: main, deputy, liquid.
                        char[] SamePipeline = dicConfig[key].ToCharArray();
                        for (int i = 0; i < SamePipeline.Length; i++)
                        {
                            switch (i)
                            {
                                case 0:
                                    cbHostPipe.Checked = SamePipeline[0] == 'Y';
                                    break;
                                case 1:
                                    cbDeputyPipe.Checked = SamePipeline[1] == 'Y';
                                    break;
                                case 2:
                                    cbLiquidPipe.Checked = SamePipeline[2] == 'Y';
                                    break;
                            }
                        }

                        break;
                    case "UseElectValvePosit":
                        // Only the exact string "Y" checks a flag; "y", "N" or any other text
                        // leaves it unchecked.
                        cbUseElectValvePosit.Checked = dicConfig[key] == "Y"; break;
                    case "BasicInfoStoragePC":
                        cbBasicInfoStoragePC.Checked = dicConfig[key] == "Y"; break;
                    case "IsContinuousBatch":
                        cbIsContinuousBatch.Checked = dicConfig[key] == "Y"; break;
                    case "AllowDeleteFormula":
                        comBoxDelFormula.SelectedValue = dicConfig[key]; break;
                    case "ShowFormulaName":
                        cbShowFormulaName.Checked = dicConfig[key] == "Y"; break;
                    case "ShowPartName":
                        cbShowPartName.Checked = dicConfig[key] == "Y"; break;
                    case "FormulaNeedVerify":
                        cbFormulaNeedVerify.Checked = dicConfig[key] == "Y"; break;
                    case "ValveForLiquid":
                        cbValveForLiquid.Checked = dicConfig[key] == "Y"; break;
                    case "SendMQTT":
                        cbSendMQTT.Checked = dicConfig[key] == "Y";
                        break;
                    case "ExistLotNo":
                        cbExistLotNo.Checked = dicConfig[key] == "Y";
                        break;
                    case "LineNo":
                        // Empty entries are dropped before counting, so "A,B," counts as 2 and
                        // selects the second button. A count of 0 or 3 or more sets both radio
                        // buttons unchecked.
                        var arrLineNo = dicConfig[key].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        rbdanxian.Checked = arrLineNo.Length == 1;
                        rbshuangxian.Checked = arrLineNo.Length == 2;
                        break;
                    case "ScaleStepMaxWeight":
                        // Three dash-separated integers for main, deputy and liquid, e.g.
                        // "500-200-100". The designer limits are 1 to 2000, 1 to 1000 and 1 to
                        // 10000. Parsing and range failures behave as for DecimalDigit.
                        var arrScaleStepMaxWeight = dicConfig[key].Split('-');
                        for (int i = 0; i < arrScaleStepMaxWeight.Length; i++)
                        {
                            switch (i)
                            {
                                case 0:
                                    nudMScale.Value = int.Parse(arrScaleStepMaxWeight[0]);
                                    break;
                                case 1:
                                    nudDScale.Value = int.Parse(arrScaleStepMaxWeight[1]);
                                    break;
                                case 2:
                                    nudLScale.Value = int.Parse(arrScaleStepMaxWeight[2]);
                                    break;
                            }
                        }
                        break;
                    case "QRCode":
                        cbQRCode.Checked = dicConfig[key] == "Y"; break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Each entry is overwritten only if its key already exists, so saving never adds keys the
        /// caller did not supply.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            // SelectedValue is the bound Key string, not the caption, e.g. "1" rather than
            // "1-西门子1200".
            if (dicConfig.Keys.Contains("MachineID")) dicConfig["MachineID"] = cbMachineID.SelectedValue.ToString();
            if (dicConfig.Keys.Contains("BU_Code")) dicConfig["BU_Code"] = txtBU_Code.Text;
            if (dicConfig.Keys.Contains("CommType")) dicConfig["CommType"] = cbCommType.SelectedValue.ToString();
            if (dicConfig.Keys.Contains("Language")) dicConfig["Language"] = cbLanguage.Text;
            // Each checked scale adds one letter, L for liquid and P otherwise. A letter's position
            // names its scale, so a scale counts only when the scales before it are checked too.
            // Example: main and deputy checked, deputy marked liquid, gives "PL".
            if (dicConfig.Keys.Contains("ScaleType")) dicConfig["ScaleType"] = string.Format("{0}{1}{2}"
                , cbselect_1.Checked ? (cbselect_1_L.Checked ? "L" : "P") : ""
                , cbselect_1.Checked && cbselect_2.Checked ? (cbselect_2_L.Checked ? "L" : "P") : ""
                , cbselect_1.Checked && cbselect_2.Checked && cbselect_3.Checked ? "L" : "");
            // Unlike ScaleType, this always writes exactly three characters, one per scale,
            // whether or not that scale is selected. Example: main and liquid checked gives "YNY",
            // which Load decodes by position.
            if (dicConfig.Keys.Contains("MiddleBucket")) dicConfig["MiddleBucket"] = string.Format("{0}{1}{2}"
                , cbHostMiddleBucket.Checked ? "Y" : "N"
                , cbDeputyMiddleBucket.Checked ? "Y" : "N"
                , cbLiquidMiddleBucket.Checked ? "Y" : "N");
            // Same three-character Y/N layout: main, deputy, liquid.
            if (dicConfig.Keys.Contains("BlankingWay")) dicConfig["BlankingWay"] = string.Format("{0}{1}{2}"
                , cbBlankingWay1.Checked ? "Y" : "N"
                , cbBlankingWay2.Checked ? "Y" : "N"
                , cbBlankingWay3.Checked ? "Y" : "N");
            // Same three-character Y/N layout: main, deputy, liquid.
            if (dicConfig.Keys.Contains("SamePipeline")) dicConfig["SamePipeline"] = string.Format("{0}{1}{2}"
                , cbHostPipe.Checked ? "Y" : "N"
                , cbDeputyPipe.Checked ? "Y" : "N"
                , cbLiquidPipe.Checked ? "Y" : "N");
            if (dicConfig.Keys.Contains("UseElectValvePosit")) dicConfig["UseElectValvePosit"] = cbUseElectValvePosit.Checked ? "Y" : "N";
            if (dicConfig.Keys.Contains("BasicInfoStoragePC")) dicConfig["BasicInfoStoragePC"] = cbBasicInfoStoragePC.Checked ? "Y" : "N";
            if (dicConfig.Keys.Contains("IsContinuousBatch")) dicConfig["IsContinuousBatch"] = cbIsContinuousBatch.Checked ? "Y" : "N";
            // Writes the bound key "0", "1" or "2", matching what Load assigns to SelectedValue.
            if (dicConfig.Keys.Contains("AllowDeleteFormula")) dicConfig["AllowDeleteFormula"] = comBoxDelFormula.SelectedValue.ToString();
            if (dicConfig.Keys.Contains("ShowFormulaName")) dicConfig["ShowFormulaName"] = cbShowFormulaName.Checked ? "Y" : "N";
            if (dicConfig.Keys.Contains("ShowPartName")) dicConfig["ShowPartName"] = cbShowPartName.Checked ? "Y" : "N";
            if (dicConfig.Keys.Contains("ValveForLiquid")) dicConfig["ValveForLiquid"] = cbValveForLiquid.Checked ? "Y" : "N";
            if (dicConfig.Keys.Contains("FormulaNeedVerify")) dicConfig["FormulaNeedVerify"] = cbFormulaNeedVerify.Checked ? "Y" : "N";
            if (dicConfig.Keys.Contains("SendMQTT")) dicConfig["SendMQTT"] = cbSendMQTT.Checked ? "Y" : "N";
            if (dicConfig.Keys.Contains("ExistLotNo")) dicConfig["ExistLotNo"] = cbExistLotNo.Checked ? "Y" : "N";
            if (dicConfig.Keys.Contains("QRCode")) dicConfig["QRCode"] = cbQRCode.Checked ? "Y" : "N";
            // Writes "A" for single line and "A,B" for the second button. If neither button is
            // checked, it falls back to "A". Load only counts entries, so these values decode back
            // to the same button.
            if (dicConfig.Keys.Contains("LineNo")) dicConfig["LineNo"] = rbdanxian.Checked ? "A" : rbshuangxian.Checked ? "A,B" : "A";
            // Writes dash-separated values in the order Load reads them. With the designer
            // defaults this gives "2-2-2-2", which Load parses back with int.Parse.
            if (dicConfig.Keys.Contains("DecimalDigit")) dicConfig["DecimalDigit"] = string.Format("{0}-{1}-{2}-{3}"
                , nud_1.Value, nud_2.Value, nud_3.Value, nud_4.Value);
            // Order main, deputy, liquid, matching Load. The designer defaults give "200-200-100".
            if (dicConfig.Keys.Contains("ScaleStepMaxWeight")) dicConfig["ScaleStepMaxWeight"] = string.Format("{0}-{1}-{2}", nudMScale.Value, nudDScale.Value, nudLScale.Value);

            // Set only after every write above succeeds. Closing the form any other way leaves
            // IsSave untouched and the dictionary unchanged.
            ConfigModel.IsSave = true;
            Close();
        }
    }
}
