/*
 * Loads every appSettings entry into a dictionary when the form opens, then hands that same
 * dictionary and one shared ConfigModel to each settings dialog opened from the buttons. Saving
 * writes the dictionary back to the executable's config file and ends the process. While
 * ConfigModel.IsSave is true, closing the form asks for confirmation.
 */
using ComponentParts;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace AutoScale.Forms.MachineConfig
{
    public partial class AppConfig : IFormManageCompose
    {
        /// <summary>
        /// Setting name to value, filled in AppConfig_Load; the dialogs receive this same instance,
        /// so it is the one place that Save reads from.
        /// </summary>
        Dictionary<string, string> dicConfig;
        public ConfigModel ConfigModel;
        public AppConfig()
        {
            InitializeComponent();
        }

        private void AppConfig_Load(object sender, EventArgs e)
        {
            try
            {
                // A fresh model is created on each load and shared with every dialog, which lets
                // FormClosing see the IsSave flag they set.
                ConfigModel = new ConfigModel();
                dicConfig = new Dictionary<string, string>();
                // Enumerating AppSettings yields the keys, so each value is looked up by its key.
                // If an exception occurs, the message is shown and the dictionary stays partly
                // filled.
                foreach (var obj in ConfigurationManager.AppSettings)
                {
                    dicConfig.Add(obj.ToString(), ConfigurationManager.AppSettings[obj.ToString()]);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);

            }


        }
        private void Restart()
        {
            Thread thread = new Thread(run);
            object ob = Application.ExecutablePath;
            Thread.Sleep(3000);
            thread.Start(ob);
        }

        private void run(object obj)
        {
            Process process = new Process();
            process.StartInfo.FileName = obj.ToString();
            process.Start();
        }
        private void btnSave_Click(object sender, EventArgs e)
        {
            var result = System.Windows.Forms.MessageBox.Show("程序自动退出", "提示", MessageBoxButtons.YesNo);
            if (result == System.Windows.Forms.DialogResult.Yes)
            {
                // The flag is cleared before anything is written, so the exit below does not
                // trigger the close prompt.
                ConfigModel.IsSave = false;
                if (dicConfig != null)
                {
                    Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    foreach (string key in dicConfig.Keys)
                    {
                        // Each entry is removed and then added back, so the file ends up holding
                        // the dictionary's current value for that key.
                        config.AppSettings.Settings.Remove(key);
                        config.AppSettings.Settings.Add(key, dicConfig[key]);
                    }
                    // Modified mode writes only the changed entries. RefreshSection makes later
                    // ConfigurationManager reads return the new values rather than cached ones.
                    config.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection("appSettings");
                }
                MessageBox.Show("执行成功,请重新打开程序");
                Environment.Exit(0);
            }
        }

        private void btnBaseConfig_Click(object sender, EventArgs e)
        {

            // Each dialog gets the shared dictionary and model, so any change it makes there is
            // exactly what btnSave_Click writes.
            BaseConfig baseConfig = new BaseConfig(dicConfig, ConfigModel);
            baseConfig.ShowDialog();
        }

        private void btnRubberConfig_Click(object sender, EventArgs e)
        {
            RubberConfig rubberConfig = new RubberConfig(dicConfig, ConfigModel);
            rubberConfig.ShowDialog();
        }

        private void btnArea_Click(object sender, EventArgs e)
        {
            AreaConfig areaConfig = new AreaConfig(dicConfig, ConfigModel);
            areaConfig.ShowDialog();
        }

        private void btnMixer_Click(object sender, EventArgs e)
        {
            MixerConfig mixerConfig = new MixerConfig(dicConfig, ConfigModel);
            mixerConfig.ShowDialog();
        }

        private void btnRole_Click(object sender, EventArgs e)
        {
            RoleConfig roleConfig = new RoleConfig(dicConfig, ConfigModel);
            roleConfig.ShowDialog();
        }

        private void btnOther_Click(object sender, EventArgs e)
        {
            OtherConfig otherConfig = new OtherConfig(dicConfig, ConfigModel);
            otherConfig.ShowDialog();
        }

        private void btnPLC_Click(object sender, EventArgs e)
        {
            PLCConfig plcConfig = new PLCConfig(dicConfig, ConfigModel);
            plcConfig.ShowDialog();
        }

        private void AppConfig_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The prompt appears only when a dialog has left IsSave set. Answering No cancels the
            // close, and Yes lets it continue.
            if (ConfigModel.IsSave)
            {
                var result = System.Windows.Forms.MessageBox.Show("配置被修改,确认是否关闭", "确认关闭", MessageBoxButtons.YesNo);
                if (result == System.Windows.Forms.DialogResult.Yes)
                {

                }
                else
                {
                    e.Cancel = true;
                }
            }
        }

        private void btnScaleSharedPipe_Click(object sender, EventArgs e)
        {
            ScaleSharedPipeConfig scaleSharedPipeConfig = new ScaleSharedPipeConfig(dicConfig, ConfigModel);
            scaleSharedPipeConfig.ShowDialog();
        }
    }
}
