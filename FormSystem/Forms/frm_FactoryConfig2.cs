using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Forms;

namespace FormSystem.Forms
{
    /// <summary>
    /// Factory configuration (MI0505): the settings of a group of t_SYS_AppConfig, and the
    /// licence dongle's expiry date as the dongle gives it — shown only.
    /// </summary>
    [Export(typeof(ComponentParts.IFormManageCompose)), ExportMetadata("name", "MI0505")]
    public class frm_FactoryConfig2 : frmListTemp
    {
        public frm_FactoryConfig2(Dictionary<string, string> dicConfig, Dictionary<string, Hashtable> dicLanguages, Dictionary<string, Hashtable> dicFormLanguages, Func<object> getExpiryDate)
        {
            Init(dicConfig, dicLanguages, dicFormLanguages, "frm_FactoryConfig2", "工厂配置");
            Label lblExpiry = Field("加密狗有效期", new Label { Name = "lblExpiry", AutoSize = false }, 200);
            TextBox txtGroup = Field("配置组", new TextBox { Name = "txtGroup", Text = "Factory" });
            DataGridView dgv = null;
            Button("btnQuery", "查询", () =>
            {
                if (Required(txtGroup, "配置组"))
                    Try(() => dgv.DataSource = new AutoScale.DAL.AWS.D_AppConfig(ConnStr, DBIP).GetAppConfig(txtGroup.Text.Trim()));
            });
            dgv = Grid("dgv", 100F);
            Load += (s, e) => lblExpiry.Text = Expiry(getExpiryDate == null ? "" : Convert.ToString(getExpiryDate()));
        }

        /// <summary>What the dongle said: its date, "-1" no dongle logged in, "1" no date stored, "" a failure.</summary>
        public static string Expiry(string dongle)
        {
            switch (dongle)
            {
                case "-1": return "未检测到加密狗";
                case "1": return "无有效期";
                case "": return "读取失败";
                default: return dongle;
            }
        }
    }
}
