namespace BelriTia
{
    partial class FirmwareDlg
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
            this.encodeButton = new System.Windows.Forms.Button();
            this.programButton = new System.Windows.Forms.Button();
            this.verifyButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.rbfFileName1 = new System.Windows.Forms.TextBox();
            this.browseRbf1 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.browseSecurity = new System.Windows.Forms.Button();
            this.securityFileName = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.browseFirmware = new System.Windows.Forms.Button();
            this.firmwareFileName = new System.Windows.Forms.TextBox();
            this.password = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.SOFButton = new System.Windows.Forms.Button();
            this.checkBox5 = new System.Windows.Forms.CheckBox();
            this.checkBox6 = new System.Windows.Forms.CheckBox();
            this.label5 = new System.Windows.Forms.Label();
            this.ProgramIICButton = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.browseIICButton = new System.Windows.Forms.Button();
            this.IICFileNameTextBox = new System.Windows.Forms.TextBox();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // encodeButton
            // 
            this.encodeButton.Location = new System.Drawing.Point(13, 278);
            this.encodeButton.Name = "encodeButton";
            this.encodeButton.Size = new System.Drawing.Size(73, 53);
            this.encodeButton.TabIndex = 0;
            this.encodeButton.Text = "Encode";
            this.encodeButton.UseVisualStyleBackColor = true;
            this.encodeButton.Click += new System.EventHandler(this.encodeButton_Click);
            // 
            // programButton
            // 
            this.programButton.Location = new System.Drawing.Point(261, 278);
            this.programButton.Name = "programButton";
            this.programButton.Size = new System.Drawing.Size(73, 53);
            this.programButton.TabIndex = 1;
            this.programButton.Text = "Program";
            this.programButton.UseVisualStyleBackColor = true;
            this.programButton.Click += new System.EventHandler(this.programButton_Click);
            // 
            // verifyButton
            // 
            this.verifyButton.Location = new System.Drawing.Point(341, 278);
            this.verifyButton.Name = "verifyButton";
            this.verifyButton.Size = new System.Drawing.Size(73, 53);
            this.verifyButton.TabIndex = 2;
            this.verifyButton.Text = "Verify";
            this.verifyButton.UseVisualStyleBackColor = true;
            this.verifyButton.Click += new System.EventHandler(this.verifyButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.Location = new System.Drawing.Point(424, 278);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(73, 53);
            this.closeButton.TabIndex = 3;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabel});
            this.statusStrip1.Location = new System.Drawing.Point(0, 350);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(528, 22);
            this.statusStrip1.TabIndex = 4;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // statusLabel
            // 
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(513, 17);
            this.statusLabel.Spring = true;
            this.statusLabel.Text = "statusLabel";
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // rbfFileName1
            // 
            this.rbfFileName1.Location = new System.Drawing.Point(16, 128);
            this.rbfFileName1.Name = "rbfFileName1";
            this.rbfFileName1.Size = new System.Drawing.Size(398, 20);
            this.rbfFileName1.TabIndex = 5;
            // 
            // browseRbf1
            // 
            this.browseRbf1.AutoSize = true;
            this.browseRbf1.Location = new System.Drawing.Point(428, 125);
            this.browseRbf1.Name = "browseRbf1";
            this.browseRbf1.Size = new System.Drawing.Size(76, 27);
            this.browseRbf1.TabIndex = 6;
            this.browseRbf1.Text = "Browse...";
            this.browseRbf1.UseVisualStyleBackColor = true;
            this.browseRbf1.Click += new System.EventHandler(this.browseRbf1_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 111);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(79, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "RBF Filename1";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 166);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(90, 13);
            this.label2.TabIndex = 10;
            this.label2.Text = "Security Filename";
            // 
            // browseSecurity
            // 
            this.browseSecurity.AutoSize = true;
            this.browseSecurity.Location = new System.Drawing.Point(427, 180);
            this.browseSecurity.Name = "browseSecurity";
            this.browseSecurity.Size = new System.Drawing.Size(76, 27);
            this.browseSecurity.TabIndex = 9;
            this.browseSecurity.Text = "Browse...";
            this.browseSecurity.UseVisualStyleBackColor = true;
            this.browseSecurity.Click += new System.EventHandler(this.browseSecurity_Click);
            // 
            // securityFileName
            // 
            this.securityFileName.Location = new System.Drawing.Point(14, 183);
            this.securityFileName.Name = "securityFileName";
            this.securityFileName.Size = new System.Drawing.Size(403, 20);
            this.securityFileName.TabIndex = 8;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 219);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(94, 13);
            this.label3.TabIndex = 13;
            this.label3.Text = "Firmware Filename";
            // 
            // browseFirmware
            // 
            this.browseFirmware.AutoSize = true;
            this.browseFirmware.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.browseFirmware.Location = new System.Drawing.Point(427, 233);
            this.browseFirmware.Name = "browseFirmware";
            this.browseFirmware.Size = new System.Drawing.Size(76, 27);
            this.browseFirmware.TabIndex = 12;
            this.browseFirmware.Text = "Browse...";
            this.browseFirmware.UseVisualStyleBackColor = true;
            this.browseFirmware.Click += new System.EventHandler(this.browseFirmware_Click);
            // 
            // firmwareFileName
            // 
            this.firmwareFileName.Location = new System.Drawing.Point(14, 236);
            this.firmwareFileName.Name = "firmwareFileName";
            this.firmwareFileName.Size = new System.Drawing.Size(404, 20);
            this.firmwareFileName.TabIndex = 11;
            // 
            // password
            // 
            this.password.Location = new System.Drawing.Point(90, 29);
            this.password.Name = "password";
            this.password.Size = new System.Drawing.Size(100, 20);
            this.password.TabIndex = 14;
            this.password.TextChanged += new System.EventHandler(this.password_TextChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(14, 31);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(56, 13);
            this.label4.TabIndex = 15;
            this.label4.Text = "Password:";
            // 
            // SOFButton
            // 
            this.SOFButton.Location = new System.Drawing.Point(99, 278);
            this.SOFButton.Name = "SOFButton";
            this.SOFButton.Size = new System.Drawing.Size(73, 53);
            this.SOFButton.TabIndex = 19;
            this.SOFButton.Text = "SOF";
            this.SOFButton.UseVisualStyleBackColor = true;
            this.SOFButton.Click += new System.EventHandler(this.SOFButton_Click);
            // 
            // checkBox5
            // 
            this.checkBox5.AutoSize = true;
            this.checkBox5.Location = new System.Drawing.Point(-116, 153);
            this.checkBox5.Name = "checkBox5";
            this.checkBox5.Size = new System.Drawing.Size(15, 14);
            this.checkBox5.TabIndex = 21;
            this.checkBox5.UseVisualStyleBackColor = true;
            // 
            // checkBox6
            // 
            this.checkBox6.AutoSize = true;
            this.checkBox6.Location = new System.Drawing.Point(-116, 206);
            this.checkBox6.Name = "checkBox6";
            this.checkBox6.Size = new System.Drawing.Size(15, 14);
            this.checkBox6.TabIndex = 26;
            this.checkBox6.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(196, 30);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(94, 13);
            this.label5.TabIndex = 27;
            this.label5.Text = "(Internal Use Only)";
            // 
            // ProgramIICButton
            // 
            this.ProgramIICButton.AutoSize = true;
            this.ProgramIICButton.Location = new System.Drawing.Point(181, 278);
            this.ProgramIICButton.Name = "ProgramIICButton";
            this.ProgramIICButton.Size = new System.Drawing.Size(73, 53);
            this.ProgramIICButton.TabIndex = 28;
            this.ProgramIICButton.Text = "Prog IIC";
            this.ProgramIICButton.UseVisualStyleBackColor = true;
            this.ProgramIICButton.Click += new System.EventHandler(this.ProgramIICButton_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(17, 57);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(65, 13);
            this.label6.TabIndex = 31;
            this.label6.Text = "IIC Filename";
            // 
            // browseIICButton
            // 
            this.browseIICButton.AutoSize = true;
            this.browseIICButton.Location = new System.Drawing.Point(429, 72);
            this.browseIICButton.Name = "browseIICButton";
            this.browseIICButton.Size = new System.Drawing.Size(76, 27);
            this.browseIICButton.TabIndex = 30;
            this.browseIICButton.Text = "Browse...";
            this.browseIICButton.UseVisualStyleBackColor = true;
            this.browseIICButton.Click += new System.EventHandler(this.browseIICButton_Click);
            // 
            // IICFileNameTextBox
            // 
            this.IICFileNameTextBox.Location = new System.Drawing.Point(17, 75);
            this.IICFileNameTextBox.Name = "IICFileNameTextBox";
            this.IICFileNameTextBox.Size = new System.Drawing.Size(398, 20);
            this.IICFileNameTextBox.TabIndex = 29;
            // 
            // FirmwareDlg
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.BackColor = System.Drawing.Color.LightGray;
            this.ClientSize = new System.Drawing.Size(528, 372);
            this.ControlBox = false;
            this.Controls.Add(this.label6);
            this.Controls.Add(this.browseIICButton);
            this.Controls.Add(this.IICFileNameTextBox);
            this.Controls.Add(this.ProgramIICButton);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.checkBox6);
            this.Controls.Add(this.checkBox5);
            this.Controls.Add(this.SOFButton);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.password);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.browseFirmware);
            this.Controls.Add(this.firmwareFileName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.browseSecurity);
            this.Controls.Add(this.securityFileName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.browseRbf1);
            this.Controls.Add(this.rbfFileName1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.verifyButton);
            this.Controls.Add(this.programButton);
            this.Controls.Add(this.encodeButton);
            this.Name = "FirmwareDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Update Firmware";
            this.Load += new System.EventHandler(this.FirmwareDlg_Load);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Button encodeButton;
        private System.Windows.Forms.Button programButton;
        private System.Windows.Forms.Button verifyButton;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.TextBox rbfFileName1;
        private System.Windows.Forms.Button browseRbf1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button browseSecurity;
        private System.Windows.Forms.TextBox securityFileName;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button browseFirmware;
        private System.Windows.Forms.TextBox firmwareFileName;
        private System.Windows.Forms.TextBox password;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ToolStripStatusLabel statusLabel;
        private System.Windows.Forms.Button SOFButton;
        private System.Windows.Forms.CheckBox checkBox5;
        private System.Windows.Forms.CheckBox checkBox6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button ProgramIICButton;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button browseIICButton;
        private System.Windows.Forms.TextBox IICFileNameTextBox;
    }
}
