namespace CustomControls
{
    partial class DataDisplayDlg
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.DataEntryTextBox = new BelriTia.MyTextBox();
            this.OKButton = new System.Windows.Forms.Button();
            this.CnclButton = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.DataLenLabel = new System.Windows.Forms.Label();
            this.SaveButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // DataEntryTextBox
            // 
            this.DataEntryTextBox.Location = new System.Drawing.Point(31, 24);
            this.DataEntryTextBox.Multiline = true;
            this.DataEntryTextBox.Name = "DataEntryTextBox";
            this.DataEntryTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.DataEntryTextBox.Size = new System.Drawing.Size(426, 207);
            this.DataEntryTextBox.TabIndex = 5;
            this.DataEntryTextBox.TabStop = false;
            // 
            // OKButton
            // 
            this.OKButton.Location = new System.Drawing.Point(140, 249);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(63, 37);
            this.OKButton.TabIndex = 6;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // CnclButton
            // 
            this.CnclButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CnclButton.Location = new System.Drawing.Point(220, 249);
            this.CnclButton.Name = "CnclButton";
            this.CnclButton.Size = new System.Drawing.Size(62, 37);
            this.CnclButton.TabIndex = 7;
            this.CnclButton.Text = "Cancel";
            this.CnclButton.UseVisualStyleBackColor = true;
            this.CnclButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Location = new System.Drawing.Point(0, 307);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(502, 22);
            this.statusStrip1.TabIndex = 8;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // DataLenLabel
            // 
            this.DataLenLabel.AutoSize = true;
            this.DataLenLabel.Location = new System.Drawing.Point(386, 240);
            this.DataLenLabel.Name = "DataLenLabel";
            this.DataLenLabel.Size = new System.Drawing.Size(56, 13);
            this.DataLenLabel.TabIndex = 15;
            this.DataLenLabel.Text = "(bytes = 0)";
            // 
            // SaveButton
            // 
            this.SaveButton.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.SaveButton.Location = new System.Drawing.Point(299, 249);
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Size = new System.Drawing.Size(62, 37);
            this.SaveButton.TabIndex = 16;
            this.SaveButton.Text = "Save...";
            this.SaveButton.UseVisualStyleBackColor = true;
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // DataDisplayDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(502, 329);
            this.ControlBox = false;
            this.Controls.Add(this.SaveButton);
            this.Controls.Add(this.DataLenLabel);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.CnclButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.DataEntryTextBox);
            this.MaximizeBox = false;
            this.Name = "DataDisplayDlg";
            this.Text = "DataTextBox";
            this.Load += new System.EventHandler(this.DataDisplayDlg_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private BelriTia.MyTextBox DataEntryTextBox;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button CnclButton;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.Label DataLenLabel;
        private System.Windows.Forms.Button SaveButton;
    }
}
