using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AutoScale.Forms.MachineConfig
{
    /// <summary>
    /// User and role login: the fingerprint device and fingerprint login (FingerConfig, "Y-N").
    /// Like the other dialogs it edits the caller's dictionary in place and never adds a key.
    /// </summary>
    public partial class RoleConfig : Form
    {
        private Dictionary<string, string> dicConfig;

        public ConfigModel ConfigModel;

        public RoleConfig(Dictionary<string, string> dicConfig, ConfigModel ConfigModel)
        {
            InitializeComponent();
            this.dicConfig = dicConfig;
            this.ConfigModel = ConfigModel;
        }

        private void RoleConfig_Load(object sender, EventArgs e)
        {
            if (dicConfig.ContainsKey("FingerConfig"))
            {
                // Two dash-separated flags: use the device, log in by fingerprint.
                var fingerConfig = dicConfig["FingerConfig"].Split('-');
                cbIsUseFinger.Checked = fingerConfig[0] == "Y";
                cbIsFingerLogin.Checked = fingerConfig.Length > 1 && fingerConfig[1] == "Y";
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (dicConfig.ContainsKey("FingerConfig"))
                dicConfig["FingerConfig"] = string.Format("{0}-{1}", cbIsUseFinger.Checked ? "Y" : "N", cbIsFingerLogin.Checked ? "Y" : "N");
            ConfigModel.IsSave = true;
            Close();
        }
    }
}
