using System.Windows.Forms;

namespace AutoScale.Forms.MachineConfig
{
    partial class RoleConfig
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbIsUseFinger = new System.Windows.Forms.CheckBox();
            this.cbIsFingerLogin = new System.Windows.Forms.CheckBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbIsUseFinger);
            this.groupBox1.Controls.Add(this.cbIsFingerLogin);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(300, 80);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "指纹设备";
            // 
            // cbIsUseFinger
            // 
            this.cbIsUseFinger.AutoSize = true;
            this.cbIsUseFinger.Location = new System.Drawing.Point(15, 22);
            this.cbIsUseFinger.Name = "cbIsUseFinger";
            this.cbIsUseFinger.TabIndex = 0;
            this.cbIsUseFinger.Text = "使用指纹设备";
            this.cbIsUseFinger.UseVisualStyleBackColor = true;
            // 
            // cbIsFingerLogin
            // 
            this.cbIsFingerLogin.AutoSize = true;
            this.cbIsFingerLogin.Location = new System.Drawing.Point(15, 48);
            this.cbIsFingerLogin.Name = "cbIsFingerLogin";
            this.cbIsFingerLogin.TabIndex = 1;
            this.cbIsFingerLogin.Text = "指纹登录";
            this.cbIsFingerLogin.UseVisualStyleBackColor = true;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(125, 105);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 1;
            this.btnSave.Text = "保存";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // RoleConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(324, 140);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnSave);
            this.MaximizeBox = false;
            this.Name = "RoleConfig";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "用户角色登录配置";
            this.Load += new System.EventHandler(this.RoleConfig_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        private GroupBox groupBox1;
        private CheckBox cbIsUseFinger;
        private CheckBox cbIsFingerLogin;
        private Button btnSave;
    }
}
