using System.Windows.Forms;

namespace AutoScale.Forms.MachineConfig
{
    partial class AreaConfig
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.txtDBIP = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtConnString = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtLanguageDB = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtVerifyCapacity = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtImportPath = new System.Windows.Forms.TextBox();
            this.cbIntegratedDbMode = new System.Windows.Forms.CheckBox();
            this.cbMESExist = new System.Windows.Forms.CheckBox();
            this.cbTransferDataToERP = new System.Windows.Forms.CheckBox();
            this.cbDataCollectionUseMysql = new System.Windows.Forms.CheckBox();
            this.cbMultiLanguageUseXml = new System.Windows.Forms.CheckBox();
            this.cbFanSupplySystem = new System.Windows.Forms.CheckBox();
            this.cbFoolProofing = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.cbBarcodeCheckingType = new System.Windows.Forms.ComboBox();
            this.cbMaterialNeedExpDate = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.nudBucketLowGaugeValue = new System.Windows.Forms.NumericUpDown();
            this.cbBucketLock = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnSave = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nudBucketLowGaugeValue)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 18);
            this.label1.Name = "label1";
            this.label1.Text = "数据库服务器";
            // 
            // txtDBIP
            // 
            this.txtDBIP.Location = new System.Drawing.Point(130, 15);
            this.txtDBIP.Name = "txtDBIP";
            this.txtDBIP.Size = new System.Drawing.Size(230, 21);
            this.txtDBIP.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 48);
            this.label2.Name = "label2";
            this.label2.Text = "连接字符串";
            // 
            // txtConnString
            // 
            this.txtConnString.Location = new System.Drawing.Point(130, 45);
            this.txtConnString.Name = "txtConnString";
            this.txtConnString.Size = new System.Drawing.Size(230, 21);
            this.txtConnString.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 78);
            this.label3.Name = "label3";
            this.label3.Text = "语言数据库";
            // 
            // txtLanguageDB
            // 
            this.txtLanguageDB.Location = new System.Drawing.Point(130, 75);
            this.txtLanguageDB.Name = "txtLanguageDB";
            this.txtLanguageDB.Size = new System.Drawing.Size(230, 21);
            this.txtLanguageDB.TabIndex = 5;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 108);
            this.label4.Name = "label4";
            this.label4.Text = "数据库容量限制";
            // 
            // txtVerifyCapacity
            // 
            this.txtVerifyCapacity.Location = new System.Drawing.Point(130, 105);
            this.txtVerifyCapacity.Name = "txtVerifyCapacity";
            this.txtVerifyCapacity.Size = new System.Drawing.Size(230, 21);
            this.txtVerifyCapacity.TabIndex = 7;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(15, 138);
            this.label5.Name = "label5";
            this.label5.Text = "导入目录";
            // 
            // txtImportPath
            // 
            this.txtImportPath.Location = new System.Drawing.Point(130, 135);
            this.txtImportPath.Name = "txtImportPath";
            this.txtImportPath.Size = new System.Drawing.Size(230, 21);
            this.txtImportPath.TabIndex = 9;
            // 
            // cbIntegratedDbMode
            // 
            this.cbIntegratedDbMode.AutoSize = true;
            this.cbIntegratedDbMode.Location = new System.Drawing.Point(15, 168);
            this.cbIntegratedDbMode.Name = "cbIntegratedDbMode";
            this.cbIntegratedDbMode.TabIndex = 10;
            this.cbIntegratedDbMode.Text = "集成数据库模式";
            // 
            // cbMESExist
            // 
            this.cbMESExist.AutoSize = true;
            this.cbMESExist.Location = new System.Drawing.Point(200, 168);
            this.cbMESExist.Name = "cbMESExist";
            this.cbMESExist.TabIndex = 11;
            this.cbMESExist.Text = "使用MES";
            // 
            // cbTransferDataToERP
            // 
            this.cbTransferDataToERP.AutoSize = true;
            this.cbTransferDataToERP.Location = new System.Drawing.Point(15, 193);
            this.cbTransferDataToERP.Name = "cbTransferDataToERP";
            this.cbTransferDataToERP.TabIndex = 12;
            this.cbTransferDataToERP.Text = "称量数据上传ERP";
            // 
            // cbDataCollectionUseMysql
            // 
            this.cbDataCollectionUseMysql.AutoSize = true;
            this.cbDataCollectionUseMysql.Location = new System.Drawing.Point(200, 193);
            this.cbDataCollectionUseMysql.Name = "cbDataCollectionUseMysql";
            this.cbDataCollectionUseMysql.TabIndex = 13;
            this.cbDataCollectionUseMysql.Text = "使用Mysql数据库";
            // 
            // cbMultiLanguageUseXml
            // 
            this.cbMultiLanguageUseXml.AutoSize = true;
            this.cbMultiLanguageUseXml.Location = new System.Drawing.Point(15, 218);
            this.cbMultiLanguageUseXml.Name = "cbMultiLanguageUseXml";
            this.cbMultiLanguageUseXml.TabIndex = 14;
            this.cbMultiLanguageUseXml.Text = "使用xml语言包";
            // 
            // cbFanSupplySystem
            // 
            this.cbFanSupplySystem.AutoSize = true;
            this.cbFanSupplySystem.Location = new System.Drawing.Point(200, 218);
            this.cbFanSupplySystem.Name = "cbFanSupplySystem";
            this.cbFanSupplySystem.TabIndex = 15;
            this.cbFanSupplySystem.Text = "风机送料系统";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbFoolProofing);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.cbBarcodeCheckingType);
            this.groupBox1.Controls.Add(this.cbMaterialNeedExpDate);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.nudBucketLowGaugeValue);
            this.groupBox1.Controls.Add(this.cbBucketLock);
            this.groupBox1.Location = new System.Drawing.Point(12, 245);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(350, 155);
            this.groupBox1.TabIndex = 16;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "称量查验条码";
            // 
            // cbFoolProofing
            // 
            this.cbFoolProofing.AutoSize = true;
            this.cbFoolProofing.Location = new System.Drawing.Point(15, 20);
            this.cbFoolProofing.Name = "cbFoolProofing";
            this.cbFoolProofing.TabIndex = 0;
            this.cbFoolProofing.Text = "启用物料查验";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(15, 48);
            this.label6.Name = "label6";
            this.label6.Text = "查验方式";
            // 
            // cbBarcodeCheckingType
            // 
            this.cbBarcodeCheckingType.Location = new System.Drawing.Point(130, 45);
            this.cbBarcodeCheckingType.Name = "cbBarcodeCheckingType";
            this.cbBarcodeCheckingType.Size = new System.Drawing.Size(80, 20);
            this.cbBarcodeCheckingType.TabIndex = 2;
            // 
            // cbMaterialNeedExpDate
            // 
            this.cbMaterialNeedExpDate.AutoSize = true;
            this.cbMaterialNeedExpDate.Location = new System.Drawing.Point(15, 75);
            this.cbMaterialNeedExpDate.Name = "cbMaterialNeedExpDate";
            this.cbMaterialNeedExpDate.TabIndex = 3;
            this.cbMaterialNeedExpDate.Text = "必须输入生产日期";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(15, 103);
            this.label7.Name = "label7";
            this.label7.Text = "料斗低位重量";
            // 
            // nudBucketLowGaugeValue
            // 
            this.nudBucketLowGaugeValue.Location = new System.Drawing.Point(130, 100);
            this.nudBucketLowGaugeValue.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.nudBucketLowGaugeValue.Name = "nudBucketLowGaugeValue";
            this.nudBucketLowGaugeValue.Size = new System.Drawing.Size(80, 21);
            this.nudBucketLowGaugeValue.TabIndex = 5;
            // 
            // cbBucketLock
            // 
            this.cbBucketLock.AutoSize = true;
            this.cbBucketLock.Location = new System.Drawing.Point(15, 128);
            this.cbBucketLock.Name = "cbBucketLock";
            this.cbBucketLock.TabIndex = 6;
            this.cbBucketLock.Text = "料斗锁定";
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(150, 410);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 17;
            this.btnSave.Text = "保存";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // AreaConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(374, 445);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtDBIP);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtConnString);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtLanguageDB);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtVerifyCapacity);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtImportPath);
            this.Controls.Add(this.cbIntegratedDbMode);
            this.Controls.Add(this.cbMESExist);
            this.Controls.Add(this.cbTransferDataToERP);
            this.Controls.Add(this.cbDataCollectionUseMysql);
            this.Controls.Add(this.cbMultiLanguageUseXml);
            this.Controls.Add(this.cbFanSupplySystem);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnSave);
            this.MaximizeBox = false;
            this.Name = "AreaConfig";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "原料区/数据库配置";
            this.Load += new System.EventHandler(this.AreaConfig_Load);
            ((System.ComponentModel.ISupportInitialize)(this.nudBucketLowGaugeValue)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Label label1;
        private TextBox txtDBIP;
        private Label label2;
        private TextBox txtConnString;
        private Label label3;
        private TextBox txtLanguageDB;
        private Label label4;
        private TextBox txtVerifyCapacity;
        private Label label5;
        private TextBox txtImportPath;
        private CheckBox cbIntegratedDbMode;
        private CheckBox cbMESExist;
        private CheckBox cbTransferDataToERP;
        private CheckBox cbDataCollectionUseMysql;
        private CheckBox cbMultiLanguageUseXml;
        private CheckBox cbFanSupplySystem;
        private CheckBox cbFoolProofing;
        private Label label6;
        private ComboBox cbBarcodeCheckingType;
        private CheckBox cbMaterialNeedExpDate;
        private Label label7;
        private NumericUpDown nudBucketLowGaugeValue;
        private CheckBox cbBucketLock;
        private GroupBox groupBox1;
        private Button btnSave;
    }
}
