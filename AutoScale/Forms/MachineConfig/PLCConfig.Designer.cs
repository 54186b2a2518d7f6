using System.Windows.Forms;

namespace AutoScale.Forms.MachineConfig
{
    partial class PLCConfig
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
            this.cbScaleCOM = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.txtRemoteIP = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtRemotePort = new System.Windows.Forms.TextBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 18);
            this.label1.Name = "label1";
            this.label1.Text = "秤串口";
            // 
            // cbScaleCOM
            // 
            this.cbScaleCOM.Location = new System.Drawing.Point(120, 15);
            this.cbScaleCOM.Name = "cbScaleCOM";
            this.cbScaleCOM.Size = new System.Drawing.Size(150, 20);
            this.cbScaleCOM.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 50);
            this.label2.Name = "label2";
            this.label2.Text = "串口服务器IP";
            // 
            // txtRemoteIP
            // 
            this.txtRemoteIP.Location = new System.Drawing.Point(120, 47);
            this.txtRemoteIP.Name = "txtRemoteIP";
            this.txtRemoteIP.Size = new System.Drawing.Size(150, 21);
            this.txtRemoteIP.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 82);
            this.label3.Name = "label3";
            this.label3.Text = "串口服务器端口";
            // 
            // txtRemotePort
            // 
            this.txtRemotePort.Location = new System.Drawing.Point(120, 79);
            this.txtRemotePort.Name = "txtRemotePort";
            this.txtRemotePort.Size = new System.Drawing.Size(150, 21);
            this.txtRemotePort.TabIndex = 2;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(110, 115);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 3;
            this.btnSave.Text = "保存";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // PLCConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(294, 150);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbScaleCOM);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtRemoteIP);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtRemotePort);
            this.Controls.Add(this.btnSave);
            this.MaximizeBox = false;
            this.Name = "PLCConfig";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "PLC 配置";
            this.Load += new System.EventHandler(this.PLCConfig_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Label label1;
        private ComboBox cbScaleCOM;
        private Label label2;
        private TextBox txtRemoteIP;
        private Label label3;
        private TextBox txtRemotePort;
        private Button btnSave;
    }
}
