using System.Windows.Forms;

namespace AutoScale.Forms.MachineConfig
{
    partial class MixerConfig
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
            this.cbUseAutomaticControl = new System.Windows.Forms.CheckBox();
            this.cbUseConstantTempMixing = new System.Windows.Forms.CheckBox();
            this.cbBeltConveyorExist = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.nudHighMixerORBanburyMixer = new System.Windows.Forms.NumericUpDown();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbUseHighMixer = new System.Windows.Forms.CheckBox();
            this.cbUseLowMixer = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.nudLowMixerBatch = new System.Windows.Forms.NumericUpDown();
            this.cbHighMixerSpeed = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtChartXYMaximum = new System.Windows.Forms.TextBox();
            this.btnSave = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nudHighMixerORBanburyMixer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudLowMixerBatch)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbUseAutomaticControl
            // 
            this.cbUseAutomaticControl.AutoSize = true;
            this.cbUseAutomaticControl.Location = new System.Drawing.Point(15, 15);
            this.cbUseAutomaticControl.Name = "cbUseAutomaticControl";
            this.cbUseAutomaticControl.TabIndex = 0;
            this.cbUseAutomaticControl.Text = "使用密炼机自动控制";
            // 
            // cbUseConstantTempMixing
            // 
            this.cbUseConstantTempMixing.AutoSize = true;
            this.cbUseConstantTempMixing.Location = new System.Drawing.Point(15, 40);
            this.cbUseConstantTempMixing.Name = "cbUseConstantTempMixing";
            this.cbUseConstantTempMixing.TabIndex = 1;
            this.cbUseConstantTempMixing.Text = "使用恒温控制";
            // 
            // cbBeltConveyorExist
            // 
            this.cbBeltConveyorExist.AutoSize = true;
            this.cbBeltConveyorExist.Location = new System.Drawing.Point(15, 65);
            this.cbBeltConveyorExist.Name = "cbBeltConveyorExist";
            this.cbBeltConveyorExist.TabIndex = 2;
            this.cbBeltConveyorExist.Text = "有皮带输送机";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 95);
            this.label1.Name = "label1";
            this.label1.Text = "高速机/密炼机";
            // 
            // nudHighMixerORBanburyMixer
            // 
            this.nudHighMixerORBanburyMixer.Location = new System.Drawing.Point(150, 92);
            this.nudHighMixerORBanburyMixer.Name = "nudHighMixerORBanburyMixer";
            this.nudHighMixerORBanburyMixer.Size = new System.Drawing.Size(80, 21);
            this.nudHighMixerORBanburyMixer.TabIndex = 3;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbUseHighMixer);
            this.groupBox1.Controls.Add(this.cbUseLowMixer);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.nudLowMixerBatch);
            this.groupBox1.Controls.Add(this.cbHighMixerSpeed);
            this.groupBox1.Location = new System.Drawing.Point(12, 125);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(300, 125);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "高低速密炼机";
            // 
            // cbUseHighMixer
            // 
            this.cbUseHighMixer.AutoSize = true;
            this.cbUseHighMixer.Location = new System.Drawing.Point(15, 20);
            this.cbUseHighMixer.Name = "cbUseHighMixer";
            this.cbUseHighMixer.TabIndex = 0;
            this.cbUseHighMixer.Text = "使用高速密炼机";
            // 
            // cbUseLowMixer
            // 
            this.cbUseLowMixer.AutoSize = true;
            this.cbUseLowMixer.Location = new System.Drawing.Point(15, 45);
            this.cbUseLowMixer.Name = "cbUseLowMixer";
            this.cbUseLowMixer.TabIndex = 1;
            this.cbUseLowMixer.Text = "使用低速密炼机";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 73);
            this.label2.Name = "label2";
            this.label2.Text = "低速机投几批高速机出料";
            // 
            // nudLowMixerBatch
            // 
            this.nudLowMixerBatch.Location = new System.Drawing.Point(180, 70);
            this.nudLowMixerBatch.Name = "nudLowMixerBatch";
            this.nudLowMixerBatch.Size = new System.Drawing.Size(80, 21);
            this.nudLowMixerBatch.TabIndex = 2;
            // 
            // cbHighMixerSpeed
            // 
            this.cbHighMixerSpeed.AutoSize = true;
            this.cbHighMixerSpeed.Location = new System.Drawing.Point(15, 98);
            this.cbHighMixerSpeed.Name = "cbHighMixerSpeed";
            this.cbHighMixerSpeed.TabIndex = 3;
            this.cbHighMixerSpeed.Text = "高速密炼机高低速";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 263);
            this.label3.Name = "label3";
            this.label3.Text = "曲线坐标(X长,Y1,Y2,X间隔,Y1间隔,Y2间隔)";
            // 
            // txtChartXYMaximum
            // 
            this.txtChartXYMaximum.Location = new System.Drawing.Point(15, 283);
            this.txtChartXYMaximum.Name = "txtChartXYMaximum";
            this.txtChartXYMaximum.Size = new System.Drawing.Size(297, 21);
            this.txtChartXYMaximum.TabIndex = 5;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(125, 315);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 6;
            this.btnSave.Text = "保存";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // MixerConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(324, 350);
            this.Controls.Add(this.cbUseAutomaticControl);
            this.Controls.Add(this.cbUseConstantTempMixing);
            this.Controls.Add(this.cbBeltConveyorExist);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.nudHighMixerORBanburyMixer);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtChartXYMaximum);
            this.Controls.Add(this.btnSave);
            this.MaximizeBox = false;
            this.Name = "MixerConfig";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "密炼机/高混机配置";
            this.Load += new System.EventHandler(this.MixerConfig_Load);
            ((System.ComponentModel.ISupportInitialize)(this.nudHighMixerORBanburyMixer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudLowMixerBatch)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private CheckBox cbUseAutomaticControl;
        private CheckBox cbUseConstantTempMixing;
        private CheckBox cbBeltConveyorExist;
        private Label label1;
        private NumericUpDown nudHighMixerORBanburyMixer;
        private GroupBox groupBox1;
        private CheckBox cbUseHighMixer;
        private CheckBox cbUseLowMixer;
        private Label label2;
        private NumericUpDown nudLowMixerBatch;
        private CheckBox cbHighMixerSpeed;
        private Label label3;
        private TextBox txtChartXYMaximum;
        private Button btnSave;
    }
}
