namespace AutoScale.Forms.MachineConfig
{
    partial class BaseConfig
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
            this.btnSave = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbExistLotNo = new System.Windows.Forms.CheckBox();
            this.cbFormulaNeedVerify = new System.Windows.Forms.CheckBox();
            this.label37 = new System.Windows.Forms.Label();
            this.comBoxDelFormula = new System.Windows.Forms.ComboBox();
            this.cbValveForLiquid = new System.Windows.Forms.CheckBox();
            this.cbShowPartName = new System.Windows.Forms.CheckBox();
            this.cbBasicInfoStoragePC = new System.Windows.Forms.CheckBox();
            this.cbSendMQTT = new System.Windows.Forms.CheckBox();
            this.cbShowFormulaName = new System.Windows.Forms.CheckBox();
            this.cbIsContinuousBatch = new System.Windows.Forms.CheckBox();
            this.cbUseElectValvePosit = new System.Windows.Forms.CheckBox();
            this.label17 = new System.Windows.Forms.Label();
            this.cbLanguage = new System.Windows.Forms.ComboBox();
            this.cbMachineID = new System.Windows.Forms.ComboBox();
            this.cbCommType = new System.Windows.Forms.ComboBox();
            this.txtBU_Code = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.cbselect_3 = new System.Windows.Forms.CheckBox();
            this.cbselect_2 = new System.Windows.Forms.CheckBox();
            this.cbselect_1 = new System.Windows.Forms.CheckBox();
            this.cbselect_2_L = new System.Windows.Forms.CheckBox();
            this.cbselect_1_L = new System.Windows.Forms.CheckBox();
            this.cbLiquidPipe = new System.Windows.Forms.CheckBox();
            this.cbLiquidMiddleBucket = new System.Windows.Forms.CheckBox();
            this.cbDeputyPipe = new System.Windows.Forms.CheckBox();
            this.cbDeputyMiddleBucket = new System.Windows.Forms.CheckBox();
            this.cbHostPipe = new System.Windows.Forms.CheckBox();
            this.cbHostMiddleBucket = new System.Windows.Forms.CheckBox();
            this.cbBlankingWay3 = new System.Windows.Forms.CheckBox();
            this.cbBlankingWay2 = new System.Windows.Forms.CheckBox();
            this.cbBlankingWay1 = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rbshuangxian = new System.Windows.Forms.RadioButton();
            this.rbdanxian = new System.Windows.Forms.RadioButton();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.nud_4 = new System.Windows.Forms.NumericUpDown();
            this.nud_3 = new System.Windows.Forms.NumericUpDown();
            this.nud_2 = new System.Windows.Forms.NumericUpDown();
            this.nud_1 = new System.Windows.Forms.NumericUpDown();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.nudLScale = new System.Windows.Forms.NumericUpDown();
            this.nudDScale = new System.Windows.Forms.NumericUpDown();
            this.nudMScale = new System.Windows.Forms.NumericUpDown();
            this.cbQRCode = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_1)).BeginInit();
            this.groupBox5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudLScale)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudDScale)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudMScale)).BeginInit();
            this.SuspendLayout();
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(297, 731);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 25;
            this.btnSave.Text = "保存";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbQRCode);
            this.groupBox1.Controls.Add(this.cbExistLotNo);
            this.groupBox1.Controls.Add(this.cbFormulaNeedVerify);
            this.groupBox1.Controls.Add(this.label37);
            this.groupBox1.Controls.Add(this.comBoxDelFormula);
            this.groupBox1.Controls.Add(this.cbValveForLiquid);
            this.groupBox1.Controls.Add(this.cbShowPartName);
            this.groupBox1.Controls.Add(this.cbBasicInfoStoragePC);
            this.groupBox1.Controls.Add(this.cbSendMQTT);
            this.groupBox1.Controls.Add(this.cbShowFormulaName);
            this.groupBox1.Controls.Add(this.cbIsContinuousBatch);
            this.groupBox1.Controls.Add(this.cbUseElectValvePosit);
            this.groupBox1.Controls.Add(this.label17);
            this.groupBox1.Controls.Add(this.cbLanguage);
            this.groupBox1.Controls.Add(this.cbMachineID);
            this.groupBox1.Controls.Add(this.cbCommType);
            this.groupBox1.Controls.Add(this.txtBU_Code);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(360, 318);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "设备属性";
            // 
            // cbExistLotNo
            // 
            this.cbExistLotNo.AutoSize = true;
            this.cbExistLotNo.Location = new System.Drawing.Point(17, 292);
            this.cbExistLotNo.Name = "cbExistLotNo";
            this.cbExistLotNo.Size = new System.Drawing.Size(72, 16);
            this.cbExistLotNo.TabIndex = 17;
            this.cbExistLotNo.Text = "存在批号";
            this.cbExistLotNo.UseVisualStyleBackColor = true;
            // 
            // cbFormulaNeedVerify
            // 
            this.cbFormulaNeedVerify.AutoSize = true;
            this.cbFormulaNeedVerify.Location = new System.Drawing.Point(17, 239);
            this.cbFormulaNeedVerify.Name = "cbFormulaNeedVerify";
            this.cbFormulaNeedVerify.Size = new System.Drawing.Size(96, 16);
            this.cbFormulaNeedVerify.TabIndex = 16;
            this.cbFormulaNeedVerify.Text = "配方需要审核";
            this.cbFormulaNeedVerify.UseVisualStyleBackColor = true;
            // 
            // label37
            // 
            this.label37.AutoSize = true;
            this.label37.Location = new System.Drawing.Point(30, 144);
            this.label37.Name = "label37";
            this.label37.Size = new System.Drawing.Size(53, 12);
            this.label37.TabIndex = 15;
            this.label37.Text = "配方删除";
            // 
            // comBoxDelFormula
            // 
            this.comBoxDelFormula.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comBoxDelFormula.FormattingEnabled = true;
            this.comBoxDelFormula.Items.AddRange(new object[] {
            "0",
            "1",
            "2"});
            this.comBoxDelFormula.Location = new System.Drawing.Point(101, 139);
            this.comBoxDelFormula.Name = "comBoxDelFormula";
            this.comBoxDelFormula.Size = new System.Drawing.Size(171, 20);
            this.comBoxDelFormula.TabIndex = 14;
            // 
            // cbValveForLiquid
            // 
            this.cbValveForLiquid.AutoSize = true;
            this.cbValveForLiquid.Location = new System.Drawing.Point(184, 207);
            this.cbValveForLiquid.Name = "cbValveForLiquid";
            this.cbValveForLiquid.Size = new System.Drawing.Size(108, 16);
            this.cbValveForLiquid.TabIndex = 9;
            this.cbValveForLiquid.Text = "液体管路吹气阀";
            this.cbValveForLiquid.UseVisualStyleBackColor = true;
            // 
            // cbShowPartName
            // 
            this.cbShowPartName.AutoSize = true;
            this.cbShowPartName.Location = new System.Drawing.Point(184, 239);
            this.cbShowPartName.Name = "cbShowPartName";
            this.cbShowPartName.Size = new System.Drawing.Size(96, 16);
            this.cbShowPartName.TabIndex = 9;
            this.cbShowPartName.Text = "显示原料名称";
            this.cbShowPartName.UseVisualStyleBackColor = true;
            // 
            // cbBasicInfoStoragePC
            // 
            this.cbBasicInfoStoragePC.AutoSize = true;
            this.cbBasicInfoStoragePC.Location = new System.Drawing.Point(18, 176);
            this.cbBasicInfoStoragePC.Name = "cbBasicInfoStoragePC";
            this.cbBasicInfoStoragePC.Size = new System.Drawing.Size(144, 16);
            this.cbBasicInfoStoragePC.TabIndex = 5;
            this.cbBasicInfoStoragePC.Text = "公共基本信息存储主机";
            this.cbBasicInfoStoragePC.UseVisualStyleBackColor = true;
            // 
            // cbSendMQTT
            // 
            this.cbSendMQTT.AutoSize = true;
            this.cbSendMQTT.Location = new System.Drawing.Point(184, 269);
            this.cbSendMQTT.Name = "cbSendMQTT";
            this.cbSendMQTT.Size = new System.Drawing.Size(72, 16);
            this.cbSendMQTT.TabIndex = 7;
            this.cbSendMQTT.Text = "发送MQTT";
            this.cbSendMQTT.UseVisualStyleBackColor = true;
            // 
            // cbShowFormulaName
            // 
            this.cbShowFormulaName.AutoSize = true;
            this.cbShowFormulaName.Location = new System.Drawing.Point(19, 269);
            this.cbShowFormulaName.Name = "cbShowFormulaName";
            this.cbShowFormulaName.Size = new System.Drawing.Size(96, 16);
            this.cbShowFormulaName.TabIndex = 7;
            this.cbShowFormulaName.Text = "显示配方名称";
            this.cbShowFormulaName.UseVisualStyleBackColor = true;
            // 
            // cbIsContinuousBatch
            // 
            this.cbIsContinuousBatch.AutoSize = true;
            this.cbIsContinuousBatch.Location = new System.Drawing.Point(19, 207);
            this.cbIsContinuousBatch.Name = "cbIsContinuousBatch";
            this.cbIsContinuousBatch.Size = new System.Drawing.Size(96, 16);
            this.cbIsContinuousBatch.TabIndex = 7;
            this.cbIsContinuousBatch.Text = "连续批次计量";
            this.cbIsContinuousBatch.UseVisualStyleBackColor = true;
            // 
            // cbUseElectValvePosit
            // 
            this.cbUseElectValvePosit.AutoSize = true;
            this.cbUseElectValvePosit.Location = new System.Drawing.Point(184, 176);
            this.cbUseElectValvePosit.Name = "cbUseElectValvePosit";
            this.cbUseElectValvePosit.Size = new System.Drawing.Size(132, 16);
            this.cbUseElectValvePosit.TabIndex = 6;
            this.cbUseElectValvePosit.Text = "使用电气阀门定位器";
            this.cbUseElectValvePosit.UseVisualStyleBackColor = true;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(10, 112);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(77, 12);
            this.label17.TabIndex = 8;
            this.label17.Text = "系统默认语言";
            // 
            // cbLanguage
            // 
            this.cbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLanguage.FormattingEnabled = true;
            this.cbLanguage.Items.AddRange(new object[] {
            "zh-CN",
            "zh-TW",
            "en-US",
            "id-ID",
            "vi-VN"});
            this.cbLanguage.Location = new System.Drawing.Point(101, 104);
            this.cbLanguage.Name = "cbLanguage";
            this.cbLanguage.Size = new System.Drawing.Size(171, 20);
            this.cbLanguage.TabIndex = 4;
            // 
            // cbMachineID
            // 
            this.cbMachineID.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbMachineID.FormattingEnabled = true;
            this.cbMachineID.Location = new System.Drawing.Point(101, 14);
            this.cbMachineID.Name = "cbMachineID";
            this.cbMachineID.Size = new System.Drawing.Size(171, 20);
            this.cbMachineID.TabIndex = 1;
            // 
            // cbCommType
            // 
            this.cbCommType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCommType.FormattingEnabled = true;
            this.cbCommType.Location = new System.Drawing.Point(101, 72);
            this.cbCommType.Name = "cbCommType";
            this.cbCommType.Size = new System.Drawing.Size(171, 20);
            this.cbCommType.TabIndex = 3;
            // 
            // txtBU_Code
            // 
            this.txtBU_Code.Location = new System.Drawing.Point(101, 43);
            this.txtBU_Code.Name = "txtBU_Code";
            this.txtBU_Code.Size = new System.Drawing.Size(171, 21);
            this.txtBU_Code.TabIndex = 2;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(10, 76);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(77, 12);
            this.label3.TabIndex = 0;
            this.label3.Text = "通讯控制分类";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(30, 48);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(53, 12);
            this.label6.TabIndex = 0;
            this.label6.Text = "厂别代码";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(30, 17);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(53, 12);
            this.label5.TabIndex = 0;
            this.label5.Text = "产线编号";
            // 
            // cbselect_3
            // 
            this.cbselect_3.AutoSize = true;
            this.cbselect_3.Location = new System.Drawing.Point(220, 19);
            this.cbselect_3.Name = "cbselect_3";
            this.cbselect_3.Size = new System.Drawing.Size(48, 16);
            this.cbselect_3.TabIndex = 11;
            this.cbselect_3.Text = "液磅";
            this.cbselect_3.UseVisualStyleBackColor = true;
            // 
            // cbselect_2
            // 
            this.cbselect_2.AutoSize = true;
            this.cbselect_2.Location = new System.Drawing.Point(119, 19);
            this.cbselect_2.Name = "cbselect_2";
            this.cbselect_2.Size = new System.Drawing.Size(48, 16);
            this.cbselect_2.TabIndex = 10;
            this.cbselect_2.Text = "副磅";
            this.cbselect_2.UseVisualStyleBackColor = true;
            // 
            // cbselect_1
            // 
            this.cbselect_1.AutoSize = true;
            this.cbselect_1.Location = new System.Drawing.Point(18, 20);
            this.cbselect_1.Name = "cbselect_1";
            this.cbselect_1.Size = new System.Drawing.Size(48, 16);
            this.cbselect_1.TabIndex = 9;
            this.cbselect_1.Text = "主磅";
            this.cbselect_1.UseVisualStyleBackColor = true;
            // 
            // cbselect_2_L
            // 
            this.cbselect_2_L.AutoSize = true;
            this.cbselect_2_L.Location = new System.Drawing.Point(119, 50);
            this.cbselect_2_L.Name = "cbselect_2_L";
            this.cbselect_2_L.Size = new System.Drawing.Size(84, 16);
            this.cbselect_2_L.TabIndex = 13;
            this.cbselect_2_L.Text = "副磅是液体";
            this.cbselect_2_L.UseVisualStyleBackColor = true;
            // 
            // cbselect_1_L
            // 
            this.cbselect_1_L.AutoSize = true;
            this.cbselect_1_L.Location = new System.Drawing.Point(17, 50);
            this.cbselect_1_L.Name = "cbselect_1_L";
            this.cbselect_1_L.Size = new System.Drawing.Size(84, 16);
            this.cbselect_1_L.TabIndex = 12;
            this.cbselect_1_L.Text = "主磅是液体";
            this.cbselect_1_L.UseVisualStyleBackColor = true;
            // 
            // cbLiquidPipe
            // 
            this.cbLiquidPipe.AutoSize = true;
            this.cbLiquidPipe.Location = new System.Drawing.Point(219, 148);
            this.cbLiquidPipe.Name = "cbLiquidPipe";
            this.cbLiquidPipe.Size = new System.Drawing.Size(72, 16);
            this.cbLiquidPipe.TabIndex = 22;
            this.cbLiquidPipe.Text = "液磅共管";
            this.cbLiquidPipe.UseVisualStyleBackColor = true;
            // 
            // cbLiquidMiddleBucket
            // 
            this.cbLiquidMiddleBucket.AutoSize = true;
            this.cbLiquidMiddleBucket.Location = new System.Drawing.Point(219, 82);
            this.cbLiquidMiddleBucket.Name = "cbLiquidMiddleBucket";
            this.cbLiquidMiddleBucket.Size = new System.Drawing.Size(96, 16);
            this.cbLiquidMiddleBucket.TabIndex = 16;
            this.cbLiquidMiddleBucket.Text = "液磅有中间桶";
            this.cbLiquidMiddleBucket.UseVisualStyleBackColor = true;
            // 
            // cbDeputyPipe
            // 
            this.cbDeputyPipe.AutoSize = true;
            this.cbDeputyPipe.Location = new System.Drawing.Point(118, 148);
            this.cbDeputyPipe.Name = "cbDeputyPipe";
            this.cbDeputyPipe.Size = new System.Drawing.Size(72, 16);
            this.cbDeputyPipe.TabIndex = 21;
            this.cbDeputyPipe.Text = "副磅共管";
            this.cbDeputyPipe.UseVisualStyleBackColor = true;
            // 
            // cbDeputyMiddleBucket
            // 
            this.cbDeputyMiddleBucket.AutoSize = true;
            this.cbDeputyMiddleBucket.Location = new System.Drawing.Point(118, 82);
            this.cbDeputyMiddleBucket.Name = "cbDeputyMiddleBucket";
            this.cbDeputyMiddleBucket.Size = new System.Drawing.Size(96, 16);
            this.cbDeputyMiddleBucket.TabIndex = 15;
            this.cbDeputyMiddleBucket.Text = "副磅有中间桶";
            this.cbDeputyMiddleBucket.UseVisualStyleBackColor = true;
            // 
            // cbHostPipe
            // 
            this.cbHostPipe.AutoSize = true;
            this.cbHostPipe.Location = new System.Drawing.Point(17, 148);
            this.cbHostPipe.Name = "cbHostPipe";
            this.cbHostPipe.Size = new System.Drawing.Size(72, 16);
            this.cbHostPipe.TabIndex = 20;
            this.cbHostPipe.Text = "主磅共管";
            this.cbHostPipe.UseVisualStyleBackColor = true;
            // 
            // cbHostMiddleBucket
            // 
            this.cbHostMiddleBucket.AutoSize = true;
            this.cbHostMiddleBucket.Location = new System.Drawing.Point(17, 83);
            this.cbHostMiddleBucket.Name = "cbHostMiddleBucket";
            this.cbHostMiddleBucket.Size = new System.Drawing.Size(96, 16);
            this.cbHostMiddleBucket.TabIndex = 14;
            this.cbHostMiddleBucket.Text = "主磅有中间桶";
            this.cbHostMiddleBucket.UseVisualStyleBackColor = true;
            // 
            // cbBlankingWay3
            // 
            this.cbBlankingWay3.AutoSize = true;
            this.cbBlankingWay3.Location = new System.Drawing.Point(219, 115);
            this.cbBlankingWay3.Name = "cbBlankingWay3";
            this.cbBlankingWay3.Size = new System.Drawing.Size(72, 16);
            this.cbBlankingWay3.TabIndex = 19;
            this.cbBlankingWay3.TabStop = false;
            this.cbBlankingWay3.Text = "液磅螺旋";
            this.cbBlankingWay3.UseVisualStyleBackColor = true;
            // 
            // cbBlankingWay2
            // 
            this.cbBlankingWay2.AutoSize = true;
            this.cbBlankingWay2.Location = new System.Drawing.Point(118, 115);
            this.cbBlankingWay2.Name = "cbBlankingWay2";
            this.cbBlankingWay2.Size = new System.Drawing.Size(72, 16);
            this.cbBlankingWay2.TabIndex = 18;
            this.cbBlankingWay2.TabStop = false;
            this.cbBlankingWay2.Text = "副磅螺旋";
            this.cbBlankingWay2.UseVisualStyleBackColor = true;
            // 
            // cbBlankingWay1
            // 
            this.cbBlankingWay1.AutoSize = true;
            this.cbBlankingWay1.Location = new System.Drawing.Point(17, 115);
            this.cbBlankingWay1.Name = "cbBlankingWay1";
            this.cbBlankingWay1.Size = new System.Drawing.Size(72, 16);
            this.cbBlankingWay1.TabIndex = 17;
            this.cbBlankingWay1.TabStop = false;
            this.cbBlankingWay1.Text = "主磅螺旋";
            this.cbBlankingWay1.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rbshuangxian);
            this.groupBox2.Controls.Add(this.rbdanxian);
            this.groupBox2.Location = new System.Drawing.Point(3, 596);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(369, 50);
            this.groupBox2.TabIndex = 19;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "产线";
            // 
            // rbshuangxian
            // 
            this.rbshuangxian.AutoSize = true;
            this.rbshuangxian.Location = new System.Drawing.Point(126, 20);
            this.rbshuangxian.Name = "rbshuangxian";
            this.rbshuangxian.Size = new System.Drawing.Size(59, 16);
            this.rbshuangxian.TabIndex = 24;
            this.rbshuangxian.Text = "一共二";
            this.rbshuangxian.UseVisualStyleBackColor = true;
            // 
            // rbdanxian
            // 
            this.rbdanxian.AutoSize = true;
            this.rbdanxian.Checked = true;
            this.rbdanxian.Location = new System.Drawing.Point(27, 20);
            this.rbdanxian.Name = "rbdanxian";
            this.rbdanxian.Size = new System.Drawing.Size(47, 16);
            this.rbdanxian.TabIndex = 23;
            this.rbdanxian.TabStop = true;
            this.rbdanxian.Text = "单线";
            this.rbdanxian.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.cbselect_2_L);
            this.groupBox3.Controls.Add(this.cbBlankingWay1);
            this.groupBox3.Controls.Add(this.cbselect_3);
            this.groupBox3.Controls.Add(this.cbBlankingWay2);
            this.groupBox3.Controls.Add(this.cbselect_2);
            this.groupBox3.Controls.Add(this.cbBlankingWay3);
            this.groupBox3.Controls.Add(this.cbselect_1);
            this.groupBox3.Controls.Add(this.cbHostMiddleBucket);
            this.groupBox3.Controls.Add(this.cbHostPipe);
            this.groupBox3.Controls.Add(this.cbselect_1_L);
            this.groupBox3.Controls.Add(this.cbDeputyMiddleBucket);
            this.groupBox3.Controls.Add(this.cbLiquidPipe);
            this.groupBox3.Controls.Add(this.cbDeputyPipe);
            this.groupBox3.Controls.Add(this.cbLiquidMiddleBucket);
            this.groupBox3.Location = new System.Drawing.Point(12, 336);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(360, 177);
            this.groupBox3.TabIndex = 20;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "磅秤";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.label1);
            this.groupBox4.Controls.Add(this.nud_4);
            this.groupBox4.Controls.Add(this.nud_3);
            this.groupBox4.Controls.Add(this.nud_2);
            this.groupBox4.Controls.Add(this.nud_1);
            this.groupBox4.Location = new System.Drawing.Point(14, 527);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(360, 64);
            this.groupBox4.TabIndex = 26;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "小数位";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(59, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(221, 12);
            this.label1.TabIndex = 14;
            this.label1.Text = "主磅       副磅       液磅      界面";
            // 
            // nud_4
            // 
            this.nud_4.Location = new System.Drawing.Point(242, 37);
            this.nud_4.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nud_4.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nud_4.Name = "nud_4";
            this.nud_4.Size = new System.Drawing.Size(50, 21);
            this.nud_4.TabIndex = 13;
            this.nud_4.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // nud_3
            // 
            this.nud_3.Location = new System.Drawing.Point(181, 37);
            this.nud_3.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nud_3.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nud_3.Name = "nud_3";
            this.nud_3.Size = new System.Drawing.Size(50, 21);
            this.nud_3.TabIndex = 12;
            this.nud_3.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // nud_2
            // 
            this.nud_2.Location = new System.Drawing.Point(117, 37);
            this.nud_2.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nud_2.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nud_2.Name = "nud_2";
            this.nud_2.Size = new System.Drawing.Size(50, 21);
            this.nud_2.TabIndex = 11;
            this.nud_2.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // nud_1
            // 
            this.nud_1.Location = new System.Drawing.Point(48, 37);
            this.nud_1.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nud_1.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nud_1.Name = "nud_1";
            this.nud_1.Size = new System.Drawing.Size(50, 21);
            this.nud_1.TabIndex = 10;
            this.nud_1.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.label2);
            this.groupBox5.Controls.Add(this.nudLScale);
            this.groupBox5.Controls.Add(this.nudDScale);
            this.groupBox5.Controls.Add(this.nudMScale);
            this.groupBox5.Location = new System.Drawing.Point(12, 654);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(360, 64);
            this.groupBox5.TabIndex = 27;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "重量上限";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(59, 17);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(161, 12);
            this.label2.TabIndex = 14;
            this.label2.Text = "主磅       副磅       液磅";
            // 
            // nudLScale
            // 
            this.nudLScale.Location = new System.Drawing.Point(181, 37);
            this.nudLScale.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.nudLScale.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudLScale.Name = "nudLScale";
            this.nudLScale.Size = new System.Drawing.Size(50, 21);
            this.nudLScale.TabIndex = 12;
            this.nudLScale.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // nudDScale
            // 
            this.nudDScale.Location = new System.Drawing.Point(117, 37);
            this.nudDScale.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nudDScale.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudDScale.Name = "nudDScale";
            this.nudDScale.Size = new System.Drawing.Size(50, 21);
            this.nudDScale.TabIndex = 11;
            this.nudDScale.Value = new decimal(new int[] {
            200,
            0,
            0,
            0});
            // 
            // nudMScale
            // 
            this.nudMScale.Location = new System.Drawing.Point(48, 37);
            this.nudMScale.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this.nudMScale.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudMScale.Name = "nudMScale";
            this.nudMScale.Size = new System.Drawing.Size(50, 21);
            this.nudMScale.TabIndex = 10;
            this.nudMScale.Value = new decimal(new int[] {
            200,
            0,
            0,
            0});
            // 
            // cbQRCode
            // 
            this.cbQRCode.AutoSize = true;
            this.cbQRCode.Location = new System.Drawing.Point(184, 292);
            this.cbQRCode.Name = "cbQRCode";
            this.cbQRCode.Size = new System.Drawing.Size(84, 16);
            this.cbQRCode.TabIndex = 18;
            this.cbQRCode.Text = "显示二维码";
            this.cbQRCode.UseVisualStyleBackColor = true;
            // 
            // BaseConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(387, 765);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.btnSave);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BaseConfig";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "基础配置";
            this.Load += new System.EventHandler(this.BaseConfig_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_1)).EndInit();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudLScale)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudDScale)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudMScale)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox cbLiquidMiddleBucket;
        private System.Windows.Forms.CheckBox cbDeputyMiddleBucket;
        private System.Windows.Forms.CheckBox cbHostMiddleBucket;
        private System.Windows.Forms.CheckBox cbBasicInfoStoragePC;
        private System.Windows.Forms.CheckBox cbUseElectValvePosit;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.ComboBox cbLanguage;
        private System.Windows.Forms.CheckBox cbBlankingWay3;
        private System.Windows.Forms.CheckBox cbBlankingWay2;
        private System.Windows.Forms.CheckBox cbBlankingWay1;
        private System.Windows.Forms.ComboBox cbMachineID;
        private System.Windows.Forms.ComboBox cbCommType;
        private System.Windows.Forms.TextBox txtBU_Code;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox cbselect_2_L;
        private System.Windows.Forms.CheckBox cbselect_1_L;
        private System.Windows.Forms.CheckBox cbLiquidPipe;
        private System.Windows.Forms.CheckBox cbDeputyPipe;
        private System.Windows.Forms.CheckBox cbHostPipe;
        private System.Windows.Forms.CheckBox cbselect_3;
        private System.Windows.Forms.CheckBox cbselect_2;
        private System.Windows.Forms.CheckBox cbselect_1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton rbshuangxian;
        private System.Windows.Forms.RadioButton rbdanxian;
        private System.Windows.Forms.CheckBox cbIsContinuousBatch;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox cbShowPartName;
        private System.Windows.Forms.CheckBox cbShowFormulaName;
        private System.Windows.Forms.CheckBox cbValveForLiquid;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.ComboBox comBoxDelFormula;
        private System.Windows.Forms.CheckBox cbFormulaNeedVerify;
        private System.Windows.Forms.CheckBox cbSendMQTT;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown nud_4;
        private System.Windows.Forms.NumericUpDown nud_3;
        private System.Windows.Forms.NumericUpDown nud_2;
        private System.Windows.Forms.NumericUpDown nud_1;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown nudLScale;
        private System.Windows.Forms.NumericUpDown nudDScale;
        private System.Windows.Forms.NumericUpDown nudMScale;
        private System.Windows.Forms.CheckBox cbExistLotNo;
        private System.Windows.Forms.CheckBox cbQRCode;
    }
}
