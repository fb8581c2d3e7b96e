namespace CPhyGen
{
    partial class CPhyGenInstCalDlg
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
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.SerBitRateLabel = new System.Windows.Forms.Label();
            this.HSPLLLockedLabel = new System.Windows.Forms.Label();
            this.OtherStatusLabel = new System.Windows.Forms.Label();
            this.HSClkRefLabel = new System.Windows.Forms.Label();
            this.DDSClkLabel = new System.Windows.Forms.Label();
            this.HSBitRateLabel = new System.Windows.Forms.Label();
            this.HSClkFreqLabel = new System.Windows.Forms.Label();
            this.HSClkPLLLabel = new System.Windows.Forms.Label();
            this.UpdateStatusButton = new System.Windows.Forms.Button();
            this.ResetStatusButton = new System.Windows.Forms.Button();
            this.ContLabel = new System.Windows.Forms.Label();
            this.BTALabel = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.HSRadioButton = new System.Windows.Forms.RadioButton();
            this.IncrTextBox = new BelriTia.MyTextBox();
            this.LPRadioButton = new System.Windows.Forms.RadioButton();
            this.label18 = new System.Windows.Forms.Label();
            this.SingleShotCheckBox = new System.Windows.Forms.CheckBox();
            this.ShowOutputCheckBox = new System.Windows.Forms.CheckBox();
            this.StartFreqTextBox = new BelriTia.MyTextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.CalTestButton = new System.Windows.Forms.Button();
            this.ReplTextBox = new BelriTia.MyTextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.RawHSCheck = new System.Windows.Forms.CheckBox();
            this.HostPatternCheck = new System.Windows.Forms.CheckBox();
            this.SymSeqTextBox = new BelriTia.MyTextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.CalVoltButton = new System.Windows.Forms.Button();
            this.DefaultButton = new System.Windows.Forms.Button();
            this.VoltCalGrid = new System.Windows.Forms.DataGridView();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.WriteEEPROMButton = new System.Windows.Forms.Button();
            this.ReadEEPROMButton = new System.Windows.Forms.Button();
            this.mainStatus = new System.Windows.Forms.StatusStrip();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.CheckCalButton = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.VoltCalGrid)).BeginInit();
            this.mainStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.panel4);
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Location = new System.Drawing.Point(9, 8);
            this.panel1.Margin = new System.Windows.Forms.Padding(2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(621, 604);
            this.panel1.TabIndex = 39;
            // 
            // panel4
            // 
            this.panel4.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel4.Controls.Add(this.SerBitRateLabel);
            this.panel4.Controls.Add(this.HSPLLLockedLabel);
            this.panel4.Controls.Add(this.OtherStatusLabel);
            this.panel4.Controls.Add(this.HSClkRefLabel);
            this.panel4.Controls.Add(this.DDSClkLabel);
            this.panel4.Controls.Add(this.HSBitRateLabel);
            this.panel4.Controls.Add(this.HSClkFreqLabel);
            this.panel4.Controls.Add(this.HSClkPLLLabel);
            this.panel4.Controls.Add(this.UpdateStatusButton);
            this.panel4.Controls.Add(this.ResetStatusButton);
            this.panel4.Controls.Add(this.ContLabel);
            this.panel4.Controls.Add(this.BTALabel);
            this.panel4.Location = new System.Drawing.Point(7, 506);
            this.panel4.Margin = new System.Windows.Forms.Padding(2);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(601, 89);
            this.panel4.TabIndex = 83;
            // 
            // SerBitRateLabel
            // 
            this.SerBitRateLabel.AutoSize = true;
            this.SerBitRateLabel.Location = new System.Drawing.Point(295, 53);
            this.SerBitRateLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.SerBitRateLabel.Name = "SerBitRateLabel";
            this.SerBitRateLabel.Size = new System.Drawing.Size(58, 13);
            this.SerBitRateLabel.TabIndex = 106;
            this.SerBitRateLabel.Text = "SerBitRate";
            // 
            // HSPLLLockedLabel
            // 
            this.HSPLLLockedLabel.AutoSize = true;
            this.HSPLLLockedLabel.Location = new System.Drawing.Point(296, 70);
            this.HSPLLLockedLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.HSPLLLockedLabel.Name = "HSPLLLockedLabel";
            this.HSPLLLockedLabel.Size = new System.Drawing.Size(77, 13);
            this.HSPLLLockedLabel.TabIndex = 105;
            this.HSPLLLockedLabel.Text = "HSPLLLocked";
            // 
            // OtherStatusLabel
            // 
            this.OtherStatusLabel.AutoSize = true;
            this.OtherStatusLabel.Location = new System.Drawing.Point(14, 43);
            this.OtherStatusLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.OtherStatusLabel.Name = "OtherStatusLabel";
            this.OtherStatusLabel.Size = new System.Drawing.Size(66, 13);
            this.OtherStatusLabel.TabIndex = 104;
            this.OtherStatusLabel.Text = "Other Status";
            // 
            // HSClkRefLabel
            // 
            this.HSClkRefLabel.AutoSize = true;
            this.HSClkRefLabel.Location = new System.Drawing.Point(295, 22);
            this.HSClkRefLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.HSClkRefLabel.Name = "HSClkRefLabel";
            this.HSClkRefLabel.Size = new System.Drawing.Size(57, 13);
            this.HSClkRefLabel.TabIndex = 103;
            this.HSClkRefLabel.Text = "HSClk Ref";
            // 
            // DDSClkLabel
            // 
            this.DDSClkLabel.AutoSize = true;
            this.DDSClkLabel.Location = new System.Drawing.Point(295, 5);
            this.DDSClkLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.DDSClkLabel.Name = "DDSClkLabel";
            this.DDSClkLabel.Size = new System.Drawing.Size(45, 13);
            this.DDSClkLabel.TabIndex = 102;
            this.DDSClkLabel.Text = "DDSClk";
            // 
            // HSBitRateLabel
            // 
            this.HSBitRateLabel.AutoSize = true;
            this.HSBitRateLabel.Location = new System.Drawing.Point(343, 106);
            this.HSBitRateLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.HSBitRateLabel.Name = "HSBitRateLabel";
            this.HSBitRateLabel.Size = new System.Drawing.Size(57, 13);
            this.HSBitRateLabel.TabIndex = 100;
            this.HSBitRateLabel.Text = "HSBitRate";
            // 
            // HSClkFreqLabel
            // 
            this.HSClkFreqLabel.AutoSize = true;
            this.HSClkFreqLabel.Location = new System.Drawing.Point(295, 38);
            this.HSClkFreqLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.HSClkFreqLabel.Name = "HSClkFreqLabel";
            this.HSClkFreqLabel.Size = new System.Drawing.Size(58, 13);
            this.HSClkFreqLabel.TabIndex = 99;
            this.HSClkFreqLabel.Text = "HSClkFreq";
            // 
            // HSClkPLLLabel
            // 
            this.HSClkPLLLabel.AutoSize = true;
            this.HSClkPLLLabel.Location = new System.Drawing.Point(207, 107);
            this.HSClkPLLLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.HSClkPLLLabel.Name = "HSClkPLLLabel";
            this.HSClkPLLLabel.Size = new System.Drawing.Size(56, 13);
            this.HSClkPLLLabel.TabIndex = 97;
            this.HSClkPLLLabel.Text = "HSClkPLL";
            // 
            // UpdateStatusButton
            // 
            this.UpdateStatusButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F);
            this.UpdateStatusButton.Location = new System.Drawing.Point(515, 11);
            this.UpdateStatusButton.Margin = new System.Windows.Forms.Padding(2);
            this.UpdateStatusButton.Name = "UpdateStatusButton";
            this.UpdateStatusButton.Size = new System.Drawing.Size(50, 34);
            this.UpdateStatusButton.TabIndex = 95;
            this.UpdateStatusButton.Text = "Update Status";
            this.UpdateStatusButton.UseVisualStyleBackColor = true;
            this.UpdateStatusButton.Click += new System.EventHandler(this.UpdateStatusButton_Click);
            // 
            // ResetStatusButton
            // 
            this.ResetStatusButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F);
            this.ResetStatusButton.Location = new System.Drawing.Point(461, 11);
            this.ResetStatusButton.Margin = new System.Windows.Forms.Padding(2);
            this.ResetStatusButton.Name = "ResetStatusButton";
            this.ResetStatusButton.Size = new System.Drawing.Size(50, 34);
            this.ResetStatusButton.TabIndex = 94;
            this.ResetStatusButton.Text = "Reset Status";
            this.ResetStatusButton.UseVisualStyleBackColor = true;
            this.ResetStatusButton.Click += new System.EventHandler(this.ResetStatusButton_Click);
            // 
            // ContLabel
            // 
            this.ContLabel.AutoSize = true;
            this.ContLabel.Location = new System.Drawing.Point(14, 27);
            this.ContLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.ContLabel.Name = "ContLabel";
            this.ContLabel.Size = new System.Drawing.Size(62, 13);
            this.ContLabel.TabIndex = 93;
            this.ContLabel.Text = "Cont Status";
            // 
            // BTALabel
            // 
            this.BTALabel.AutoSize = true;
            this.BTALabel.Location = new System.Drawing.Point(14, 11);
            this.BTALabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.BTALabel.Name = "BTALabel";
            this.BTALabel.Size = new System.Drawing.Size(61, 13);
            this.BTALabel.TabIndex = 92;
            this.BTALabel.Text = "BTA Status";
            // 
            // panel3
            // 
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel3.Controls.Add(this.HSRadioButton);
            this.panel3.Controls.Add(this.IncrTextBox);
            this.panel3.Controls.Add(this.LPRadioButton);
            this.panel3.Controls.Add(this.label18);
            this.panel3.Controls.Add(this.SingleShotCheckBox);
            this.panel3.Controls.Add(this.ShowOutputCheckBox);
            this.panel3.Controls.Add(this.StartFreqTextBox);
            this.panel3.Controls.Add(this.label10);
            this.panel3.Controls.Add(this.CalTestButton);
            this.panel3.Controls.Add(this.ReplTextBox);
            this.panel3.Controls.Add(this.label8);
            this.panel3.Controls.Add(this.RawHSCheck);
            this.panel3.Controls.Add(this.HostPatternCheck);
            this.panel3.Controls.Add(this.SymSeqTextBox);
            this.panel3.Controls.Add(this.label3);
            this.panel3.Location = new System.Drawing.Point(9, 7);
            this.panel3.Margin = new System.Windows.Forms.Padding(2);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(599, 73);
            this.panel3.TabIndex = 82;
            // 
            // HSRadioButton
            // 
            this.HSRadioButton.AutoSize = true;
            this.HSRadioButton.Location = new System.Drawing.Point(276, 26);
            this.HSRadioButton.Name = "HSRadioButton";
            this.HSRadioButton.Size = new System.Drawing.Size(68, 17);
            this.HSRadioButton.TabIndex = 85;
            this.HSRadioButton.TabStop = true;
            this.HSRadioButton.Text = "HS Syms";
            this.HSRadioButton.UseVisualStyleBackColor = true;
            this.HSRadioButton.CheckedChanged += new System.EventHandler(this.HSRadioButton_CheckedChanged);
            // 
            // IncrTextBox
            // 
            this.IncrTextBox.Location = new System.Drawing.Point(437, 30);
            this.IncrTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.IncrTextBox.Name = "IncrTextBox";
            this.IncrTextBox.Size = new System.Drawing.Size(44, 20);
            this.IncrTextBox.TabIndex = 87;
            this.IncrTextBox.Text = "100.0";
            // 
            // LPRadioButton
            // 
            this.LPRadioButton.AutoSize = true;
            this.LPRadioButton.Location = new System.Drawing.Point(276, 7);
            this.LPRadioButton.Name = "LPRadioButton";
            this.LPRadioButton.Size = new System.Drawing.Size(66, 17);
            this.LPRadioButton.TabIndex = 84;
            this.LPRadioButton.TabStop = true;
            this.LPRadioButton.Text = "LP Syms";
            this.LPRadioButton.UseVisualStyleBackColor = true;
            this.LPRadioButton.CheckedChanged += new System.EventHandler(this.LPRadioButton_CheckedChanged);
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(443, 14);
            this.label18.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(28, 13);
            this.label18.TabIndex = 88;
            this.label18.Text = "Incr ";
            // 
            // SingleShotCheckBox
            // 
            this.SingleShotCheckBox.AutoSize = true;
            this.SingleShotCheckBox.Location = new System.Drawing.Point(494, 6);
            this.SingleShotCheckBox.Margin = new System.Windows.Forms.Padding(2);
            this.SingleShotCheckBox.Name = "SingleShotCheckBox";
            this.SingleShotCheckBox.Size = new System.Drawing.Size(79, 17);
            this.SingleShotCheckBox.TabIndex = 86;
            this.SingleShotCheckBox.Text = "Single Test";
            this.SingleShotCheckBox.UseVisualStyleBackColor = true;
            // 
            // ShowOutputCheckBox
            // 
            this.ShowOutputCheckBox.Location = new System.Drawing.Point(10, 32);
            this.ShowOutputCheckBox.Margin = new System.Windows.Forms.Padding(2);
            this.ShowOutputCheckBox.Name = "ShowOutputCheckBox";
            this.ShowOutputCheckBox.Size = new System.Drawing.Size(77, 32);
            this.ShowOutputCheckBox.TabIndex = 85;
            this.ShowOutputCheckBox.Text = "Show After Close";
            this.ShowOutputCheckBox.UseVisualStyleBackColor = true;
            // 
            // StartFreqTextBox
            // 
            this.StartFreqTextBox.Location = new System.Drawing.Point(375, 30);
            this.StartFreqTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.StartFreqTextBox.Name = "StartFreqTextBox";
            this.StartFreqTextBox.Size = new System.Drawing.Size(44, 20);
            this.StartFreqTextBox.TabIndex = 83;
            this.StartFreqTextBox.Text = "100.0";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(367, 15);
            this.label10.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(64, 13);
            this.label10.TabIndex = 84;
            this.label10.Text = "Start (Mbps)";
            // 
            // CalTestButton
            // 
            this.CalTestButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F);
            this.CalTestButton.Location = new System.Drawing.Point(496, 30);
            this.CalTestButton.Margin = new System.Windows.Forms.Padding(2);
            this.CalTestButton.Name = "CalTestButton";
            this.CalTestButton.Size = new System.Drawing.Size(75, 29);
            this.CalTestButton.TabIndex = 82;
            this.CalTestButton.Text = "Cal Test";
            this.CalTestButton.UseVisualStyleBackColor = true;
            this.CalTestButton.Click += new System.EventHandler(this.CalTestButton_Click);
            // 
            // ReplTextBox
            // 
            this.ReplTextBox.Location = new System.Drawing.Point(211, 31);
            this.ReplTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.ReplTextBox.Name = "ReplTextBox";
            this.ReplTextBox.Size = new System.Drawing.Size(44, 20);
            this.ReplTextBox.TabIndex = 79;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(214, 15);
            this.label8.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(29, 13);
            this.label8.TabIndex = 80;
            this.label8.Text = "Repl";
            // 
            // RawHSCheck
            // 
            this.RawHSCheck.AutoSize = true;
            this.RawHSCheck.Location = new System.Drawing.Point(296, 45);
            this.RawHSCheck.Margin = new System.Windows.Forms.Padding(2);
            this.RawHSCheck.Name = "RawHSCheck";
            this.RawHSCheck.Size = new System.Drawing.Size(48, 17);
            this.RawHSCheck.TabIndex = 71;
            this.RawHSCheck.Text = "Raw";
            this.RawHSCheck.UseVisualStyleBackColor = true;
            this.RawHSCheck.CheckedChanged += new System.EventHandler(this.RawHSCheck_CheckedChanged);
            // 
            // HostPatternCheck
            // 
            this.HostPatternCheck.AutoSize = true;
            this.HostPatternCheck.Location = new System.Drawing.Point(10, 12);
            this.HostPatternCheck.Margin = new System.Windows.Forms.Padding(2);
            this.HostPatternCheck.Name = "HostPatternCheck";
            this.HostPatternCheck.Size = new System.Drawing.Size(72, 17);
            this.HostPatternCheck.TabIndex = 70;
            this.HostPatternCheck.Text = "Force Pat";
            this.HostPatternCheck.UseVisualStyleBackColor = true;
            this.HostPatternCheck.CheckedChanged += new System.EventHandler(this.HostPatternCheck_CheckedChanged);
            // 
            // SymSeqTextBox
            // 
            this.SymSeqTextBox.Location = new System.Drawing.Point(92, 31);
            this.SymSeqTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.SymSeqTextBox.Name = "SymSeqTextBox";
            this.SymSeqTextBox.Size = new System.Drawing.Size(114, 20);
            this.SymSeqTextBox.TabIndex = 48;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(97, 15);
            this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(49, 13);
            this.label3.TabIndex = 49;
            this.label3.Text = "Sym Seq";
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel2.Controls.Add(this.CheckCalButton);
            this.panel2.Controls.Add(this.CalVoltButton);
            this.panel2.Controls.Add(this.DefaultButton);
            this.panel2.Controls.Add(this.VoltCalGrid);
            this.panel2.Controls.Add(this.WriteEEPROMButton);
            this.panel2.Controls.Add(this.ReadEEPROMButton);
            this.panel2.Location = new System.Drawing.Point(7, 91);
            this.panel2.Margin = new System.Windows.Forms.Padding(2);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(601, 407);
            this.panel2.TabIndex = 81;
            // 
            // CalVoltButton
            // 
            this.CalVoltButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F);
            this.CalVoltButton.Location = new System.Drawing.Point(338, 180);
            this.CalVoltButton.Margin = new System.Windows.Forms.Padding(2);
            this.CalVoltButton.Name = "CalVoltButton";
            this.CalVoltButton.Size = new System.Drawing.Size(66, 34);
            this.CalVoltButton.TabIndex = 83;
            this.CalVoltButton.Text = "Call Voltages";
            this.CalVoltButton.UseVisualStyleBackColor = true;
            this.CalVoltButton.Click += new System.EventHandler(this.CalVoltButton_Click);
            // 
            // DefaultButton
            // 
            this.DefaultButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F);
            this.DefaultButton.Location = new System.Drawing.Point(338, 142);
            this.DefaultButton.Margin = new System.Windows.Forms.Padding(2);
            this.DefaultButton.Name = "DefaultButton";
            this.DefaultButton.Size = new System.Drawing.Size(66, 34);
            this.DefaultButton.TabIndex = 82;
            this.DefaultButton.Text = "Fill In Defaults";
            this.DefaultButton.UseVisualStyleBackColor = true;
            this.DefaultButton.Click += new System.EventHandler(this.DefaultButton_Click);
            // 
            // VoltCalGrid
            // 
            this.VoltCalGrid.AllowUserToAddRows = false;
            this.VoltCalGrid.AllowUserToDeleteRows = false;
            this.VoltCalGrid.AllowUserToResizeColumns = false;
            this.VoltCalGrid.AllowUserToResizeRows = false;
            this.VoltCalGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.VoltCalGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.VoltCalGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.VoltCalGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn2,
            this.dataGridViewTextBoxColumn3});
            this.VoltCalGrid.Location = new System.Drawing.Point(17, 5);
            this.VoltCalGrid.Margin = new System.Windows.Forms.Padding(2);
            this.VoltCalGrid.MultiSelect = false;
            this.VoltCalGrid.Name = "VoltCalGrid";
            this.VoltCalGrid.RowHeadersVisible = false;
            this.VoltCalGrid.RowTemplate.Height = 24;
            this.VoltCalGrid.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.VoltCalGrid.Size = new System.Drawing.Size(280, 392);
            this.VoltCalGrid.TabIndex = 81;
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.dataGridViewTextBoxColumn1.HeaderText = "Channel";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.Width = 71;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.HeaderText = "DrvOff";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.HeaderText = "DrvGain";
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            // 
            // WriteEEPROMButton
            // 
            this.WriteEEPROMButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F);
            this.WriteEEPROMButton.Location = new System.Drawing.Point(339, 13);
            this.WriteEEPROMButton.Margin = new System.Windows.Forms.Padding(2);
            this.WriteEEPROMButton.Name = "WriteEEPROMButton";
            this.WriteEEPROMButton.Size = new System.Drawing.Size(66, 34);
            this.WriteEEPROMButton.TabIndex = 67;
            this.WriteEEPROMButton.Text = "Write   EEPROM";
            this.WriteEEPROMButton.UseVisualStyleBackColor = true;
            this.WriteEEPROMButton.Click += new System.EventHandler(this.WriteEEPROMButton_Click);
            // 
            // ReadEEPROMButton
            // 
            this.ReadEEPROMButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F);
            this.ReadEEPROMButton.Location = new System.Drawing.Point(338, 51);
            this.ReadEEPROMButton.Margin = new System.Windows.Forms.Padding(2);
            this.ReadEEPROMButton.Name = "ReadEEPROMButton";
            this.ReadEEPROMButton.Size = new System.Drawing.Size(66, 34);
            this.ReadEEPROMButton.TabIndex = 66;
            this.ReadEEPROMButton.Text = "Read   EEPROM";
            this.ReadEEPROMButton.UseVisualStyleBackColor = true;
            this.ReadEEPROMButton.Click += new System.EventHandler(this.ReadEEPROMButton_Click);
            // 
            // mainStatus
            // 
            this.mainStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabel});
            this.mainStatus.Location = new System.Drawing.Point(0, 623);
            this.mainStatus.Name = "mainStatus";
            this.mainStatus.Padding = new System.Windows.Forms.Padding(1, 0, 10, 0);
            this.mainStatus.Size = new System.Drawing.Size(641, 22);
            this.mainStatus.TabIndex = 40;
            // 
            // statusLabel
            // 
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(109, 17);
            this.statusLabel.Text = "toolStripStatusLabel1";
            // 
            // CheckCalButton
            // 
            this.CheckCalButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F);
            this.CheckCalButton.Location = new System.Drawing.Point(339, 256);
            this.CheckCalButton.Margin = new System.Windows.Forms.Padding(2);
            this.CheckCalButton.Name = "CheckCalButton";
            this.CheckCalButton.Size = new System.Drawing.Size(66, 34);
            this.CheckCalButton.TabIndex = 84;
            this.CheckCalButton.Text = "Check Cal";
            this.CheckCalButton.UseVisualStyleBackColor = true;
            this.CheckCalButton.Click += new System.EventHandler(this.CheckCalButton_Click);
            // 
            // CPhyGenInstCalDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(641, 645);
            this.Controls.Add(this.mainStatus);
            this.Controls.Add(this.panel1);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "CPhyGenInstCalDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "CPhy Generator Control";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.P331CalDlg_FormClosing);
            this.Load += new System.EventHandler(this.P331CalDlg_Load);
            this.panel1.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.VoltCalGrid)).EndInit();
            this.mainStatus.ResumeLayout(false);
            this.mainStatus.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Panel panel1;
        private BelriTia.MyTextBox SymSeqTextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button WriteEEPROMButton;
        private System.Windows.Forms.Button ReadEEPROMButton;
        private System.Windows.Forms.CheckBox RawHSCheck;
        private System.Windows.Forms.CheckBox HostPatternCheck;
        private System.Windows.Forms.StatusStrip mainStatus;
        private System.Windows.Forms.ToolStripStatusLabel statusLabel;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Panel panel3;
        private BelriTia.MyTextBox ReplTextBox;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button CalTestButton;
        private BelriTia.MyTextBox StartFreqTextBox;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label ContLabel;
        private System.Windows.Forms.Label BTALabel;
        private System.Windows.Forms.Button UpdateStatusButton;
        private System.Windows.Forms.Button ResetStatusButton;
        private System.Windows.Forms.Label HSClkFreqLabel;
        private System.Windows.Forms.Label HSClkPLLLabel;
        private System.Windows.Forms.Label HSBitRateLabel;
        private System.Windows.Forms.CheckBox ShowOutputCheckBox;
        private System.Windows.Forms.CheckBox SingleShotCheckBox;
        private System.Windows.Forms.DataGridView VoltCalGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.Label HSClkRefLabel;
        private System.Windows.Forms.Label DDSClkLabel;
        private System.Windows.Forms.Button DefaultButton;
        private BelriTia.MyTextBox IncrTextBox;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Button CalVoltButton;
        private System.Windows.Forms.RadioButton HSRadioButton;
        private System.Windows.Forms.RadioButton LPRadioButton;
        private System.Windows.Forms.Label OtherStatusLabel;
        private System.Windows.Forms.Label HSPLLLockedLabel;
        private System.Windows.Forms.Label SerBitRateLabel;
        private System.Windows.Forms.Button CheckCalButton;
    }
}
