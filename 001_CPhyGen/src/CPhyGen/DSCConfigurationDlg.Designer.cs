namespace CPhyGen
{
    partial class DSCConfigurationDlg
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DSCConfigurationDlg));
            this.OKButton = new System.Windows.Forms.Button();
            this.CnclButton = new System.Windows.Forms.Button();
            this.SliceHeightTextBox = new System.Windows.Forms.TextBox();
            this.HBPorchLabel = new System.Windows.Forms.Label();
            this.SliceWidthTextBox = new System.Windows.Forms.TextBox();
            this.HSyncLabel = new System.Windows.Forms.Label();
            this.ConfigComboBox = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.UseYUVInputCheckBox = new System.Windows.Forms.CheckBox();
            this.EditConfigListButton = new System.Windows.Forms.Button();
            this.SaveButton = new System.Windows.Forms.Button();
            this.ModifiedLabel = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.Enable422CheckBox = new System.Windows.Forms.CheckBox();
            this.BlockPredEnableCheckBox = new System.Windows.Forms.CheckBox();
            this.BrowseButton = new System.Windows.Forms.Button();
            this.ConfigFileTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.OneChunkPerPktCheckBox = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // OKButton
            // 
            this.OKButton.Location = new System.Drawing.Point(178, 206);
            this.OKButton.Margin = new System.Windows.Forms.Padding(2);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(66, 43);
            this.OKButton.TabIndex = 14;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // CnclButton
            // 
            this.CnclButton.Location = new System.Drawing.Point(254, 206);
            this.CnclButton.Margin = new System.Windows.Forms.Padding(2);
            this.CnclButton.Name = "CnclButton";
            this.CnclButton.Size = new System.Drawing.Size(69, 43);
            this.CnclButton.TabIndex = 15;
            this.CnclButton.Text = "Cancel";
            this.CnclButton.UseVisualStyleBackColor = true;
            this.CnclButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // SliceHeightTextBox
            // 
            this.SliceHeightTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SliceHeightTextBox.Location = new System.Drawing.Point(115, 132);
            this.SliceHeightTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.SliceHeightTextBox.Name = "SliceHeightTextBox";
            this.SliceHeightTextBox.Size = new System.Drawing.Size(62, 18);
            this.SliceHeightTextBox.TabIndex = 7;
            // 
            // HBPorchLabel
            // 
            this.HBPorchLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HBPorchLabel.Location = new System.Drawing.Point(8, 135);
            this.HBPorchLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.HBPorchLabel.Name = "HBPorchLabel";
            this.HBPorchLabel.Size = new System.Drawing.Size(104, 12);
            this.HBPorchLabel.TabIndex = 58;
            this.HBPorchLabel.Text = "Slice Height (lines)";
            this.HBPorchLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // SliceWidthTextBox
            // 
            this.SliceWidthTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SliceWidthTextBox.Location = new System.Drawing.Point(115, 110);
            this.SliceWidthTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.SliceWidthTextBox.Name = "SliceWidthTextBox";
            this.SliceWidthTextBox.Size = new System.Drawing.Size(62, 18);
            this.SliceWidthTextBox.TabIndex = 6;
            // 
            // HSyncLabel
            // 
            this.HSyncLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HSyncLabel.Location = new System.Drawing.Point(21, 113);
            this.HSyncLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.HSyncLabel.Name = "HSyncLabel";
            this.HSyncLabel.Size = new System.Drawing.Size(91, 12);
            this.HSyncLabel.TabIndex = 56;
            this.HSyncLabel.Text = "Slice Width (pix)";
            this.HSyncLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ConfigComboBox
            // 
            this.ConfigComboBox.DropDownHeight = 700;
            this.ConfigComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ConfigComboBox.FormattingEnabled = true;
            this.ConfigComboBox.IntegralHeight = false;
            this.ConfigComboBox.Location = new System.Drawing.Point(115, 12);
            this.ConfigComboBox.Margin = new System.Windows.Forms.Padding(2);
            this.ConfigComboBox.Name = "ConfigComboBox";
            this.ConfigComboBox.Size = new System.Drawing.Size(129, 21);
            this.ConfigComboBox.TabIndex = 0;
            this.ConfigComboBox.SelectedIndexChanged += new System.EventHandler(this.ConfigComboBox_SelectedIndexChanged);
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new System.Drawing.Point(20, 15);
            this.label7.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(91, 12);
            this.label7.TabIndex = 80;
            this.label7.Text = "Configuration";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label11
            // 
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new System.Drawing.Point(20, 70);
            this.label11.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(91, 12);
            this.label11.TabIndex = 84;
            this.label11.Text = "Config File";
            this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // UseYUVInputCheckBox
            // 
            this.UseYUVInputCheckBox.AutoSize = true;
            this.UseYUVInputCheckBox.Enabled = false;
            this.UseYUVInputCheckBox.Location = new System.Drawing.Point(242, 126);
            this.UseYUVInputCheckBox.Name = "UseYUVInputCheckBox";
            this.UseYUVInputCheckBox.Size = new System.Drawing.Size(97, 17);
            this.UseYUVInputCheckBox.TabIndex = 10;
            this.UseYUVInputCheckBox.Text = "Use YUV Input";
            this.UseYUVInputCheckBox.UseVisualStyleBackColor = true;
            this.UseYUVInputCheckBox.CheckedChanged += new System.EventHandler(this.UseYUVInputCheckBox_CheckedChanged);
            // 
            // EditConfigListButton
            // 
            this.EditConfigListButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.EditConfigListButton.Location = new System.Drawing.Point(254, 10);
            this.EditConfigListButton.Name = "EditConfigListButton";
            this.EditConfigListButton.Size = new System.Drawing.Size(26, 24);
            this.EditConfigListButton.TabIndex = 1;
            this.EditConfigListButton.Text = "...";
            this.EditConfigListButton.UseVisualStyleBackColor = true;
            this.EditConfigListButton.Click += new System.EventHandler(this.EditConfigListButton_Click);
            // 
            // SaveButton
            // 
            this.SaveButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SaveButton.Location = new System.Drawing.Point(286, 10);
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Size = new System.Drawing.Size(50, 24);
            this.SaveButton.TabIndex = 2;
            this.SaveButton.Text = "Save";
            this.SaveButton.UseVisualStyleBackColor = true;
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // ModifiedLabel
            // 
            this.ModifiedLabel.AutoSize = true;
            this.ModifiedLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ModifiedLabel.Location = new System.Drawing.Point(347, 15);
            this.ModifiedLabel.Name = "ModifiedLabel";
            this.ModifiedLabel.Size = new System.Drawing.Size(59, 13);
            this.ModifiedLabel.TabIndex = 3;
            this.ModifiedLabel.Text = "MODIFIED";
            this.ModifiedLabel.Visible = false;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 263);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(554, 22);
            this.statusStrip1.TabIndex = 108;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(539, 17);
            this.toolStripStatusLabel1.Spring = true;
            this.toolStripStatusLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Enable422CheckBox
            // 
            this.Enable422CheckBox.AutoSize = true;
            this.Enable422CheckBox.Enabled = false;
            this.Enable422CheckBox.Location = new System.Drawing.Point(242, 110);
            this.Enable422CheckBox.Name = "Enable422CheckBox";
            this.Enable422CheckBox.Size = new System.Drawing.Size(80, 17);
            this.Enable422CheckBox.TabIndex = 9;
            this.Enable422CheckBox.Text = "Enable 422";
            this.Enable422CheckBox.UseVisualStyleBackColor = true;
            this.Enable422CheckBox.CheckedChanged += new System.EventHandler(this.Enable422CheckBox_CheckedChanged);
            // 
            // BlockPredEnableCheckBox
            // 
            this.BlockPredEnableCheckBox.AutoSize = true;
            this.BlockPredEnableCheckBox.Location = new System.Drawing.Point(242, 144);
            this.BlockPredEnableCheckBox.Name = "BlockPredEnableCheckBox";
            this.BlockPredEnableCheckBox.Size = new System.Drawing.Size(125, 17);
            this.BlockPredEnableCheckBox.TabIndex = 11;
            this.BlockPredEnableCheckBox.Text = "Use Block Prediction";
            this.BlockPredEnableCheckBox.UseVisualStyleBackColor = true;
            this.BlockPredEnableCheckBox.CheckedChanged += new System.EventHandler(this.BlockPredEnableCheckBox_CheckedChanged);
            // 
            // BrowseButton
            // 
            this.BrowseButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BrowseButton.Location = new System.Drawing.Point(480, 64);
            this.BrowseButton.Name = "BrowseButton";
            this.BrowseButton.Size = new System.Drawing.Size(59, 24);
            this.BrowseButton.TabIndex = 5;
            this.BrowseButton.Text = "Browse...";
            this.BrowseButton.UseVisualStyleBackColor = true;
            this.BrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // ConfigFileTextBox
            // 
            this.ConfigFileTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ConfigFileTextBox.Location = new System.Drawing.Point(115, 67);
            this.ConfigFileTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.ConfigFileTextBox.Name = "ConfigFileTextBox";
            this.ConfigFileTextBox.Size = new System.Drawing.Size(360, 18);
            this.ConfigFileTextBox.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 159);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(202, 13);
            this.label1.TabIndex = 8;
            this.label1.Text = "(Set to zero for full picture width or height)";
            // 
            // OneChunkPerPktCheckBox
            // 
            this.OneChunkPerPktCheckBox.AutoSize = true;
            this.OneChunkPerPktCheckBox.Location = new System.Drawing.Point(242, 161);
            this.OneChunkPerPktCheckBox.Name = "OneChunkPerPktCheckBox";
            this.OneChunkPerPktCheckBox.Size = new System.Drawing.Size(164, 17);
            this.OneChunkPerPktCheckBox.TabIndex = 12;
            this.OneChunkPerPktCheckBox.Text = "Send One Chunk Per Packet";
            this.OneChunkPerPktCheckBox.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(239, 181);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(201, 13);
            this.label2.TabIndex = 13;
            this.label2.Text = "Note: YUV Input Currently Not Supported";
            // 
            // DSCConfigurationDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(554, 285);
            this.ControlBox = false;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.OneChunkPerPktCheckBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ConfigFileTextBox);
            this.Controls.Add(this.BrowseButton);
            this.Controls.Add(this.BlockPredEnableCheckBox);
            this.Controls.Add(this.Enable422CheckBox);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.ModifiedLabel);
            this.Controls.Add(this.EditConfigListButton);
            this.Controls.Add(this.SaveButton);
            this.Controls.Add(this.UseYUVInputCheckBox);
            this.Controls.Add(this.ConfigComboBox);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.SliceHeightTextBox);
            this.Controls.Add(this.HBPorchLabel);
            this.Controls.Add(this.SliceWidthTextBox);
            this.Controls.Add(this.HSyncLabel);
            this.Controls.Add(this.CnclButton);
            this.Controls.Add(this.OKButton);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "DSCConfigurationDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "DSC Configuration";
            this.Load += new System.EventHandler(this.ConfigDlg_Load);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button CnclButton;
        private System.Windows.Forms.TextBox SliceHeightTextBox;
        private System.Windows.Forms.Label HBPorchLabel;
        private System.Windows.Forms.TextBox SliceWidthTextBox;
        private System.Windows.Forms.Label HSyncLabel;
        private System.Windows.Forms.ComboBox ConfigComboBox;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.CheckBox UseYUVInputCheckBox;
        private System.Windows.Forms.Button EditConfigListButton;
        private System.Windows.Forms.Button SaveButton;
        private System.Windows.Forms.Label ModifiedLabel;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.CheckBox Enable422CheckBox;
        private System.Windows.Forms.CheckBox BlockPredEnableCheckBox;
        private System.Windows.Forms.Button BrowseButton;
        private System.Windows.Forms.TextBox ConfigFileTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox OneChunkPerPktCheckBox;
        private System.Windows.Forms.Label label2;
    }
}
