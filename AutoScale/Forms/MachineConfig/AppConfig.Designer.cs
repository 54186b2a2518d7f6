namespace AutoScale.Forms.MachineConfig
{
    partial class AppConfig
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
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

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.btnSave = new System.Windows.Forms.Button();
            this.btnBaseConfig = new System.Windows.Forms.Button();
            this.btnRubberConfig = new System.Windows.Forms.Button();
            this.btnArea = new System.Windows.Forms.Button();
            this.btnMixer = new System.Windows.Forms.Button();
            this.btnRole = new System.Windows.Forms.Button();
            this.btnOther = new System.Windows.Forms.Button();
            this.btnPLC = new System.Windows.Forms.Button();
            this.btnScaleSharedPipe = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(171, 341);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(199, 52);
            this.btnSave.TabIndex = 0;
            this.btnSave.Text = "保存";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnBaseConfig
            // 
            this.btnBaseConfig.Location = new System.Drawing.Point(171, 25);
            this.btnBaseConfig.Name = "btnBaseConfig";
            this.btnBaseConfig.Size = new System.Drawing.Size(199, 26);
            this.btnBaseConfig.TabIndex = 1;
            this.btnBaseConfig.Text = "基础配置";
            this.btnBaseConfig.UseVisualStyleBackColor = true;
            this.btnBaseConfig.Click += new System.EventHandler(this.btnBaseConfig_Click);
            // 
            // btnRubberConfig
            // 
            this.btnRubberConfig.Location = new System.Drawing.Point(171, 177);
            this.btnRubberConfig.Name = "btnRubberConfig";
            this.btnRubberConfig.Size = new System.Drawing.Size(199, 26);
            this.btnRubberConfig.TabIndex = 1;
            this.btnRubberConfig.Text = "胶料秤配置";
            this.btnRubberConfig.UseVisualStyleBackColor = true;
            this.btnRubberConfig.Click += new System.EventHandler(this.btnRubberConfig_Click);
            // 
            // btnArea
            // 
            this.btnArea.Location = new System.Drawing.Point(171, 111);
            this.btnArea.Name = "btnArea";
            this.btnArea.Size = new System.Drawing.Size(199, 26);
            this.btnArea.TabIndex = 1;
            this.btnArea.Text = "原料区/数据库配置";
            this.btnArea.UseVisualStyleBackColor = true;
            this.btnArea.Click += new System.EventHandler(this.btnArea_Click);
            // 
            // btnMixer
            // 
            this.btnMixer.Location = new System.Drawing.Point(171, 211);
            this.btnMixer.Name = "btnMixer";
            this.btnMixer.Size = new System.Drawing.Size(199, 26);
            this.btnMixer.TabIndex = 1;
            this.btnMixer.Text = "密炼机/高混机配置";
            this.btnMixer.UseVisualStyleBackColor = true;
            this.btnMixer.Click += new System.EventHandler(this.btnMixer_Click);
            // 
            // btnRole
            // 
            this.btnRole.Location = new System.Drawing.Point(171, 246);
            this.btnRole.Name = "btnRole";
            this.btnRole.Size = new System.Drawing.Size(199, 26);
            this.btnRole.TabIndex = 1;
            this.btnRole.Text = "用户角色登录配置";
            this.btnRole.UseVisualStyleBackColor = true;
            this.btnRole.Click += new System.EventHandler(this.btnRole_Click);
            // 
            // btnOther
            // 
            this.btnOther.Location = new System.Drawing.Point(171, 278);
            this.btnOther.Name = "btnOther";
            this.btnOther.Size = new System.Drawing.Size(199, 26);
            this.btnOther.TabIndex = 1;
            this.btnOther.Text = "其他配置";
            this.btnOther.UseVisualStyleBackColor = true;
            this.btnOther.Click += new System.EventHandler(this.btnOther_Click);
            // 
            // btnPLC
            // 
            this.btnPLC.Location = new System.Drawing.Point(171, 57);
            this.btnPLC.Name = "btnPLC";
            this.btnPLC.Size = new System.Drawing.Size(199, 26);
            this.btnPLC.TabIndex = 2;
            this.btnPLC.Text = "PLC 配置";
            this.btnPLC.UseVisualStyleBackColor = true;
            this.btnPLC.Click += new System.EventHandler(this.btnPLC_Click);
            // 
            // btnScaleSharedPipe
            // 
            this.btnScaleSharedPipe.Location = new System.Drawing.Point(171, 143);
            this.btnScaleSharedPipe.Name = "btnScaleSharedPipe";
            this.btnScaleSharedPipe.Size = new System.Drawing.Size(199, 26);
            this.btnScaleSharedPipe.TabIndex = 3;
            this.btnScaleSharedPipe.Text = "共管服务器配置";
            this.btnScaleSharedPipe.UseVisualStyleBackColor = true;
            this.btnScaleSharedPipe.Click += new System.EventHandler(this.btnScaleSharedPipe_Click);
            // 
            // AppConfig
            // 
            this.ClientSize = new System.Drawing.Size(524, 443);
            this.Controls.Add(this.btnScaleSharedPipe);
            this.Controls.Add(this.btnPLC);
            this.Controls.Add(this.btnArea);
            this.Controls.Add(this.btnOther);
            this.Controls.Add(this.btnRole);
            this.Controls.Add(this.btnMixer);
            this.Controls.Add(this.btnRubberConfig);
            this.Controls.Add(this.btnBaseConfig);
            this.Controls.Add(this.btnSave);
            this.Name = "AppConfig";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "系统配置";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AppConfig_FormClosing);
            this.Load += new System.EventHandler(this.AppConfig_Load);
            this.ResumeLayout(false);

        }
        #endregion        
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnBaseConfig;
        private System.Windows.Forms.Button btnRubberConfig;
        private System.Windows.Forms.Button btnArea;
        private System.Windows.Forms.Button btnMixer;
        private System.Windows.Forms.Button btnRole;
        private System.Windows.Forms.Button btnOther;
        private System.Windows.Forms.Button btnPLC;
        private System.Windows.Forms.Button btnScaleSharedPipe;
    }
}
