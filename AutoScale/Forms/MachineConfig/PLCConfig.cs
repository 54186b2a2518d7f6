using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AutoScale.Forms.MachineConfig
{
    /// <summary>
    /// Device communication: the serial port of the scale (ScaleCOM) and the serial-to-network
    /// converter the machine reaches it through (RS232ToNetIP, "host:port"). The PLC protocol
    /// itself (CommType) is chosen in BaseConfig.
    /// </summary>
    public partial class PLCConfig : Form
    {
        private Dictionary<string, string> dicConfig;

        public ConfigModel ConfigModel;

        public PLCConfig(Dictionary<string, string> dicConfig, ConfigModel ConfigModel)
        {
            InitializeComponent();
            this.dicConfig = dicConfig;
            this.ConfigModel = ConfigModel;
        }

        private void PLCConfig_Load(object sender, EventArgs e)
        {
            for (int i = 1; i < 17; i++) cbScaleCOM.Items.Add("COM" + i);
            if (dicConfig.ContainsKey("ScaleCOM")) cbScaleCOM.Text = dicConfig["ScaleCOM"];
            if (dicConfig.ContainsKey("RS232ToNetIP"))
            {
                // The machine uses the value only when it splits into exactly host and port.
                var remote = dicConfig["RS232ToNetIP"].Split(':');
                txtRemoteIP.Text = remote[0];
                if (remote.Length == 2) txtRemotePort.Text = remote[1];
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            if (dicConfig.ContainsKey("ScaleCOM")) dicConfig["ScaleCOM"] = cbScaleCOM.Text.Trim();
            if (dicConfig.ContainsKey("RS232ToNetIP")) dicConfig["RS232ToNetIP"] = string.Format("{0}:{1}", txtRemoteIP.Text.Trim(), txtRemotePort.Text.Trim());
            ConfigModel.IsSave = true;
            Close();
        }
    }
}
