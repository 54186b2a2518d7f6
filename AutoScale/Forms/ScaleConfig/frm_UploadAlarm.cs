/*
 * Builds a list of machine alarm definitions from the OPC configuration when the form loads, then
 * uploads it to a web service once a service number and password pass checks. At load, the "Alarm"
 * group is read from five OPC servers (Num 100, 10, 20, 21 and 22) that match the machine's
 * communication type. Every item in those groups whose Byte is 1 becomes an oaAlarmModel with
 * Chinese and English text. The upload button calls UploadAlarmCheck, which reports any problem
 * through the shared msg field. Only when msg stays empty are the models, stamped with the service
 * number, sent to SaveAlarmInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using AutoScale.CommonClass;
using System.Linq;
using Opc.Ua.Reference.Client;
using AutoScale;
using UserControlServices;
namespace AutoScale.Forms.ScaleConfig
{
    /// <summary>
    /// Exported through MEF as IFormManageCompose, with the metadata name MI0520.
    /// </summary>
    [Export(typeof(ComponentParts.IFormManageCompose))]
    [ExportMetadata("name", "MI0520")]
    public class frm_UploadAlarm : SystemSettings.FrmTemp
    {
        #region 属性
        protected Opc.Ua.Reference.Client.Device.Server OpcServer { get; set; }

        protected Opc.Ua.Reference.Client.Device.Group ScaleGroup { get; set; }

        protected Opc.Ua.Reference.Client.Device.Group MixerGroup { get; set; }

        protected Opc.Ua.Reference.Client.Device.Group HMixerGroup { get; set; }

        protected Opc.Ua.Reference.Client.Device.Group HMixer1Group { get; set; }

        protected Opc.Ua.Reference.Client.Device.Group HMixer2Group { get; set; }

        #endregion

        #region 变量

        /// <summary>
        /// Filled once in the Load handler and sent as a whole on every upload; an empty list is
        /// still sent if no alarm items were found.
        /// </summary>
        private List<oaAlarmModel> model = new List<oaAlarmModel>();
        WinOAWebService oaWS = new WinOAWebService();

        /// <summary>
        /// 出错信息
        /// </summary>
        private string msg = string.Empty;

        /// <summary>
        /// Alarm items with Byte equal to 1, gathered from the five groups in the order Scale,
        /// Mixer, HMixer, HMixer1, HMixer2.
        /// </summary>
        List<Opc.Ua.Reference.Client.Device.Item> allItems;

        #endregion

        #region 构造函数

        /// <summary>
        /// Any exception from InitializeComponent is shown in a message box, not thrown, so the
        /// form is still created.
        /// </summary>
        public frm_UploadAlarm()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// MEF supplies the system config, logged-in user and language tables, which are stored in
        /// the base-class fields before SetFormSize runs.
        /// </summary>
        [ImportingConstructor]
        public frm_UploadAlarm(
            [Import("SystemConfig")] Dictionary<string, string> systemConfig,
            [Import("LoginUser")] Dictionary<string, string> loginUser,
            [Import("Languages")] Dictionary<string, Hashtable> languages)
        {
            InitializeComponent();

            _systemConfig = systemConfig;

            _loginUser = loginUser;

            _languageDic = languages;

            SetFormSize();
        }

        #endregion

        private void frm_UploadAlarm_Load(object sender, EventArgs e)
        {
            try
            {
                fromInitialize();

                // Prefills the service number with the machine name, but UploadAlarmCheck still
                // requires exactly six characters after trimming.
                txtPCName.Text = Environment.MachineName;

                #region 创建组

                int CommType = ControllerLib.Business.Component.MachineAttribute.CommType;
                // If no server matches, FirstOrDefault returns null and reading Groups throws. The
                // catch below then shows the message, and no models are built.
                ScaleGroup = global::AutoScale.SystemConfig.OPCServers.opcServices.Where(server => server.CommType == CommType & server.Num == 100).FirstOrDefault().Groups.Where(a => a.Name == "Alarm").FirstOrDefault();
                MixerGroup = global::AutoScale.SystemConfig.OPCServers.opcServices.Where(server => server.CommType == CommType & server.Num == 10).FirstOrDefault().Groups.Where(a => a.Name == "Alarm").FirstOrDefault();
                HMixerGroup = global::AutoScale.SystemConfig.OPCServers.opcServices.Where(server => server.CommType == CommType & server.Num == 20).FirstOrDefault().Groups.Where(a => a.Name == "Alarm").FirstOrDefault();
                HMixer1Group = global::AutoScale.SystemConfig.OPCServers.opcServices.Where(server => server.CommType == CommType & server.Num == 21).FirstOrDefault().Groups.Where(a => a.Name == "Alarm").FirstOrDefault();
                HMixer2Group = global::AutoScale.SystemConfig.OPCServers.opcServices.Where(server => server.CommType == CommType & server.Num == 22).FirstOrDefault().Groups.Where(a => a.Name == "Alarm").FirstOrDefault();

                allItems = new List<Opc.Ua.Reference.Client.Device.Item>();

                // A missing Alarm group leaves the property null, so this line throws and loading
                // stops here. Only items flagged with Byte 1 are kept.
                if (ScaleGroup.Items.Where(g => g.Byte == 1).Count() > 0)
                {
                    allItems.AddRange(ScaleGroup.Items.Where(g => g.Byte == 1));
                }

                if (MixerGroup.Items.Where(g => g.Byte == 1).Count() > 0)
                {
                    allItems.AddRange(MixerGroup.Items.Where(g => g.Byte == 1));
                }

                if (HMixerGroup.Items.Where(g => g.Byte == 1).Count() > 0)
                {
                    allItems.AddRange(HMixerGroup.Items.Where(g => g.Byte == 1));
                }

                if (HMixer1Group.Items.Where(g => g.Byte == 1).Count() > 0)
                {
                    allItems.AddRange(HMixer1Group.Items.Where(g => g.Byte == 1));
                }

                if (HMixer2Group.Items.Where(g => g.Byte == 1).Count() > 0)
                {
                    allItems.AddRange(HMixer2Group.Items.Where(g => g.Byte == 1));
                }

                #endregion

                // Text comes from the zh-CN and en-US language tables keyed by LanguageCode, with
                // Description as the fallback. Single quotes are stripped: for example, a missing
                // code with Description "Door 'A' open" gives "Door A open".
                if (allItems.Count() > 0)
                {
                    foreach (var item in allItems)
                    {
                        // ServiceTag is filled with the checked service number when uploading.
                        model.Add(
                            new oaAlarmModel
                            {
                                AlarmGroup = item.Name,
                                AlarmCode = item.LanguageCode,
                                AlarmMsg = (GlobalParams.dicLanguages["zh-CN"].ContainsKey(item.LanguageCode) && GlobalParams.dicLanguages["zh-CN"][item.LanguageCode] != null ? GlobalParams.dicLanguages["zh-CN"][item.LanguageCode].ToString() : item.Description).Replace("'", ""),
                                AlarmMsg_EN = (GlobalParams.dicLanguages["en-US"].ContainsKey(item.LanguageCode) && GlobalParams.dicLanguages["en-US"][item.LanguageCode] != null ? GlobalParams.dicLanguages["en-US"][item.LanguageCode].ToString() : item.Description).Replace("'", "")
                            }
                            );
                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void frm_UploadAlarm_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        /// <summary>
        /// 上传按钮 事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUpload_Click(object sender, EventArgs e)
        {
            try
            {
                // msg is cleared first because UploadAlarmCheck reports only through it; any
                // leftover text would block the upload.
                msg = string.Empty;

                string SrvTag = txtPCName.Text.Trim();

                UploadAlarmCheck();

                if (!string.IsNullOrWhiteSpace(msg))
                {
                    MessageBox.Show(msg);
                    return;
                }

                oaAlarmModel[] models = model.ToArray();
                // The array shares its objects with the model list, so the stamp also changes the
                // list entries and is overwritten on the next upload.
                foreach (oaAlarmModel alarm in models) alarm.ServiceTag = SrvTag;

                string value = oaWS.SaveAlarmInfo(models);

                // The reply is compared case-insensitively: "suc" or "Suc" also count as success.
                // Any other reply is shown after the failure text. A null reply throws and ends up
                // in the catch.
                if (value.ToUpper() == @"SUC")
                {
                    msg = GetFrmMappingCtrlName(@"W0140", @"执行成功");
                    MessageBox.Show(msg);
                }
                else
                {
                    msg = GetFrmMappingCtrlName(@"W0172", @"执行失败") + " " + value;
                    MessageBox.Show(msg);
                }


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure: service number present,
        /// password present, service number length 6, password matches, server status 1. For
        /// example, "AB12" fails with W0907 before the password is compared.
        /// </summary>
        public void UploadAlarmCheck()
        {
            try
            {
                msg = string.Empty;

                string SrvTag = txtPCName.Text.Trim();

                if (string.IsNullOrWhiteSpace(SrvTag))
                {
                    msg = GetFrmMappingCtrlName(@"W0801", @"请输入{0}");
                    msg = string.Format(msg, lblSrvTag.Text);
                    return;
                }

                if (string.IsNullOrWhiteSpace(txtUploadPwd.Text.Trim()))
                {
                    msg = GetFrmMappingCtrlName(@"W0801", @"请输入{0}");
                    msg = string.Format(msg, lblUploadPwd.Text);
                    return;
                }

                if(SrvTag.Length != 6)
                {
                    msg = GetFrmMappingCtrlName(@"W0907", @"无效服务编号");
                    return;
                }

                string pwd = txtUploadPwd.Text.Trim();

                if(string.IsNullOrWhiteSpace(pwd) || pwd != @"UPLOAD_PASSWORD_PLACEHOLDER")
                {
                    msg = GetFrmMappingCtrlName(@"W0908", @"无效密码");
                    return;
                }

                // result starts at -1, so the check fails unless GetSrvStatus returns exactly 1
                // for this service number.
                int result = -1;
                // The status query is passed as a handler to the waiting box, and result is
                // captured by the lambda.
                SystemSettings.frmWaitingBox frm = new SystemSettings.frmWaitingBox(new EventHandler<EventArgs>((object obj, EventArgs args) =>
                {
                    try
                    {
                        result = oaWS.GetSrvStatus(SrvTag);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }));

                if (result != 1)
                {
                    msg = GetFrmMappingCtrlName(@"W0907", @"无效服务编号");
                    return;
                }
            }
            catch (Exception ex)
            {
                // An error here fails the check: its message goes into msg, so nothing is uploaded.
                msg = ex.Message;
                Common.Log.GetIns().WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// Container for designer components; it is released in Dispose only when disposing is
        /// true.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        /// <summary>
        /// 使用中的任何资源的清理。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.txtUploadPwd = new System.Windows.Forms.TextBox();
            this.lblSrvTag = new System.Windows.Forms.Label();
            this.btnUpload = new System.Windows.Forms.Button();
            this.txtPCName = new System.Windows.Forms.TextBox();
            this.lblUploadPwd = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.txtUploadPwd);
            this.panel1.Controls.Add(this.lblSrvTag);
            this.panel1.Controls.Add(this.btnUpload);
            this.panel1.Controls.Add(this.txtPCName);
            this.panel1.Controls.Add(this.lblUploadPwd);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 25);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(452, 188);
            this.panel1.TabIndex = 3;
            // 
            // txtUploadPwd
            // 
            this.txtUploadPwd.Location = new System.Drawing.Point(175, 87);
            this.txtUploadPwd.Name = "txtUploadPwd";
            this.txtUploadPwd.Size = new System.Drawing.Size(185, 21);
            this.txtUploadPwd.TabIndex = 10;
            // 
            // lblSrvTag
            // 
            this.lblSrvTag.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblSrvTag.Location = new System.Drawing.Point(-7, 53);
            this.lblSrvTag.Name = "lblSrvTag";
            this.lblSrvTag.Size = new System.Drawing.Size(180, 14);
            this.lblSrvTag.TabIndex = 8;
            this.lblSrvTag.Text = "服务编号";
            this.lblSrvTag.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnUpload
            // 
            this.btnUpload.AutoSize = true;
            this.btnUpload.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnUpload.Location = new System.Drawing.Point(175, 130);
            this.btnUpload.Name = "btnUpload";
            this.btnUpload.Size = new System.Drawing.Size(185, 23);
            this.btnUpload.TabIndex = 6;
            this.btnUpload.Text = "上传";
            this.btnUpload.UseVisualStyleBackColor = true;
            this.btnUpload.Click += new System.EventHandler(this.btnUpload_Click);
            // 
            // txtPCName
            // 
            this.txtPCName.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPCName.Location = new System.Drawing.Point(175, 49);
            this.txtPCName.Name = "txtPCName";
            this.txtPCName.Size = new System.Drawing.Size(185, 21);
            this.txtPCName.TabIndex = 7;
            // 
            // lblUploadPwd
            // 
            this.lblUploadPwd.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblUploadPwd.Location = new System.Drawing.Point(-7, 90);
            this.lblUploadPwd.Name = "lblUploadPwd";
            this.lblUploadPwd.Size = new System.Drawing.Size(180, 14);
            this.lblUploadPwd.TabIndex = 9;
            this.lblUploadPwd.Text = "密码";
            this.lblUploadPwd.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // frm_UploadAlarm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(452, 213);
            this.Controls.Add(this.panel1);
            this.MaximizeBox = false;
            this.MinimizeBox = true;
            this.Name = "frm_UploadAlarm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "上传机台报警对照信息";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frm_UploadAlarm_FormClosing);
            this.Load += new System.EventHandler(this.frm_UploadAlarm_Load);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    
        /// <summary>
        /// Designer-created controls. The text boxes hold the service number and password that
        /// UploadAlarmCheck reads, and the labels supply the field names for its messages.
        /// </summary>
        private Panel panel1;
        private Label lblSrvTag;
        private Button btnUpload;
        private TextBox txtPCName;
        private Label lblUploadPwd;
        private TextBox txtUploadPwd;

    }
}
