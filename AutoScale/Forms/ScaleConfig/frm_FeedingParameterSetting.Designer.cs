namespace AutoScale.Forms.ScaleConfig
{
    partial class frm_FeedingParameterSetting
    {
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabHostScale;
        private System.Windows.Forms.TabPage tabDeputyScale;
        private System.Windows.Forms.Panel HostScalepanel;
        private System.Windows.Forms.Panel DeputyScalepanel;
        private System.Windows.Forms.Panel panel1;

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
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabHostScale = new System.Windows.Forms.TabPage();
            this.HostScalepanel = new System.Windows.Forms.Panel();
            this.tabDeputyScale = new System.Windows.Forms.TabPage();
            this.DeputyScalepanel = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tabControl1.SuspendLayout();
            this.tabHostScale.SuspendLayout();
            this.tabDeputyScale.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabHostScale);
            this.tabControl1.Controls.Add(this.tabDeputyScale);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(532, 609);
            this.tabControl1.TabIndex = 2;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabHostScale
            // 
            this.tabHostScale.Controls.Add(this.HostScalepanel);
            this.tabHostScale.Location = new System.Drawing.Point(4, 22);
            this.tabHostScale.Name = "tabHostScale";
            this.tabHostScale.Padding = new System.Windows.Forms.Padding(3);
            this.tabHostScale.Size = new System.Drawing.Size(524, 583);
            this.tabHostScale.TabIndex = 0;
            this.tabHostScale.Text = "主磅";
            this.tabHostScale.UseVisualStyleBackColor = true;
            // 
            // HostScalepanel
            // 
            this.HostScalepanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.HostScalepanel.Location = new System.Drawing.Point(3, 3);
            this.HostScalepanel.Name = "HostScalepanel";
            this.HostScalepanel.Size = new System.Drawing.Size(518, 577);
            this.HostScalepanel.TabIndex = 0;
            // 
            // tabDeputyScale
            // 
            this.tabDeputyScale.Controls.Add(this.DeputyScalepanel);
            this.tabDeputyScale.Location = new System.Drawing.Point(4, 22);
            this.tabDeputyScale.Name = "tabDeputyScale";
            this.tabDeputyScale.Padding = new System.Windows.Forms.Padding(3);
            this.tabDeputyScale.Size = new System.Drawing.Size(524, 583);
            this.tabDeputyScale.TabIndex = 1;
            this.tabDeputyScale.Text = "副磅";
            this.tabDeputyScale.UseVisualStyleBackColor = true;
            // 
            // DeputyScalepanel
            // 
            this.DeputyScalepanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DeputyScalepanel.Location = new System.Drawing.Point(3, 3);
            this.DeputyScalepanel.Name = "DeputyScalepanel";
            this.DeputyScalepanel.Size = new System.Drawing.Size(518, 577);
            this.DeputyScalepanel.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tabControl1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 25);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(532, 609);
            this.panel1.TabIndex = 3;
            // 
            // frm_FeedingParameterSetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(532, 634);
            this.Controls.Add(this.panel1);
            this.MinimizeBox = false;
            this.Name = "frm_FeedingParameterSetting";
            this.ShowIcon = false;
            this.Text = "喂料马达参数设置";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frm_FeedingParameterSetting_FormClosing);
            this.Load += new System.EventHandler(this.frm_FeedingParameterSetting_Load);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.tabControl1.ResumeLayout(false);
            this.tabHostScale.ResumeLayout(false);
            this.tabDeputyScale.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
