using System.Windows.Forms;

namespace AutoScale.Forms.MachineConfig
{
    partial class RubberConfig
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
            this.cbRubberScaleExist = new System.Windows.Forms.CheckBox();
            this.cbIsMovingRubber = new System.Windows.Forms.CheckBox();
            this.cbIsMovingConveyor = new System.Windows.Forms.CheckBox();
            this.cbRubberConveyorExist = new System.Windows.Forms.CheckBox();
            this.cbRubberOnlyScan = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbManualScaleUse = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.nudManualScaleCommType = new System.Windows.Forms.NumericUpDown();
            this.btnSave = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nudManualScaleCommType)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbRubberScaleExist
            // 
            this.cbRubberScaleExist.AutoSize = true;
            this.cbRubberScaleExist.Location = new System.Drawing.Point(15, 15);
            this.cbRubberScaleExist.Name = "cbRubberScaleExist";
            this.cbRubberScaleExist.TabIndex = 0;
            this.cbRubberScaleExist.Text = "有胶料秤";
            // 
            // cbIsMovingRubber
            // 
            this.cbIsMovingRubber.AutoSize = true;
            this.cbIsMovingRubber.Location = new System.Drawing.Point(15, 40);
            this.cbIsMovingRubber.Name = "cbIsMovingRubber";
            this.cbIsMovingRubber.TabIndex = 1;
            this.cbIsMovingRubber.Text = "移动胶料秤";
            // 
            // cbIsMovingConveyor
            // 
            this.cbIsMovingConveyor.AutoSize = true;
            this.cbIsMovingConveyor.Location = new System.Drawing.Point(15, 65);
            this.cbIsMovingConveyor.Name = "cbIsMovingConveyor";
            this.cbIsMovingConveyor.TabIndex = 2;
            this.cbIsMovingConveyor.Text = "移动输送带";
            // 
            // cbRubberConveyorExist
            // 
            this.cbRubberConveyorExist.AutoSize = true;
            this.cbRubberConveyorExist.Location = new System.Drawing.Point(15, 90);
            this.cbRubberConveyorExist.Name = "cbRubberConveyorExist";
            this.cbRubberConveyorExist.TabIndex = 3;
            this.cbRubberConveyorExist.Text = "有胶料输送带";
            // 
            // cbRubberOnlyScan
            // 
            this.cbRubberOnlyScan.AutoSize = true;
            this.cbRubberOnlyScan.Location = new System.Drawing.Point(15, 115);
            this.cbRubberOnlyScan.Name = "cbRubberOnlyScan";
            this.cbRubberOnlyScan.TabIndex = 4;
            this.cbRubberOnlyScan.Text = "胶料只扫码";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbManualScaleUse);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.nudManualScaleCommType);
            this.groupBox1.Location = new System.Drawing.Point(12, 145);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(280, 75);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "手动秤";
            // 
            // cbManualScaleUse
            // 
            this.cbManualScaleUse.AutoSize = true;
            this.cbManualScaleUse.Location = new System.Drawing.Point(15, 20);
            this.cbManualScaleUse.Name = "cbManualScaleUse";
            this.cbManualScaleUse.TabIndex = 0;
            this.cbManualScaleUse.Text = "使用手动秤";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 48);
            this.label1.Name = "label1";
            this.label1.Text = "通讯方式";
            // 
            // nudManualScaleCommType
            // 
            this.nudManualScaleCommType.Location = new System.Drawing.Point(110, 45);
            this.nudManualScaleCommType.Maximum = new decimal(new int[] { 99, 0, 0, 0 });
            this.nudManualScaleCommType.Name = "nudManualScaleCommType";
            this.nudManualScaleCommType.Size = new System.Drawing.Size(80, 21);
            this.nudManualScaleCommType.TabIndex = 1;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(115, 230);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 6;
            this.btnSave.Text = "保存";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // RubberConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(304, 265);
            this.Controls.Add(this.cbRubberScaleExist);
            this.Controls.Add(this.cbIsMovingRubber);
            this.Controls.Add(this.cbIsMovingConveyor);
            this.Controls.Add(this.cbRubberConveyorExist);
            this.Controls.Add(this.cbRubberOnlyScan);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnSave);
            this.MaximizeBox = false;
            this.Name = "RubberConfig";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "胶料秤配置";
            this.Load += new System.EventHandler(this.RubberConfig_Load);
            ((System.ComponentModel.ISupportInitialize)(this.nudManualScaleCommType)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private CheckBox cbRubberScaleExist;
        private CheckBox cbIsMovingRubber;
        private CheckBox cbIsMovingConveyor;
        private CheckBox cbRubberConveyorExist;
        private CheckBox cbRubberOnlyScan;
        private GroupBox groupBox1;
        private CheckBox cbManualScaleUse;
        private Label label1;
        private NumericUpDown nudManualScaleCommType;
        private Button btnSave;
    }
}
