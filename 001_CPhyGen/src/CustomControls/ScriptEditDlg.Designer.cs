namespace CustomControls
{
    partial class ScriptEditDlg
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
            this.TextBox = new System.Windows.Forms.TextBox();
            this.CmdCancelButton = new System.Windows.Forms.Button();
            this.mainStatus = new System.Windows.Forms.StatusStrip();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.OKButton = new System.Windows.Forms.Button();
            this.ClearButton = new System.Windows.Forms.Button();
            this.mainStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // TextBox
            // 
            this.TextBox.AcceptsReturn = true;
            this.TextBox.AcceptsTab = true;
            this.TextBox.AllowDrop = true;
            this.TextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TextBox.HideSelection = false;
            this.TextBox.Location = new System.Drawing.Point(27, 41);
            this.TextBox.Multiline = true;
            this.TextBox.Name = "TextBox";
            this.TextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.TextBox.Size = new System.Drawing.Size(550, 314);
            this.TextBox.TabIndex = 17;
            this.TextBox.WordWrap = false;
            // 
            // CmdCancelButton
            // 
            this.CmdCancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.CmdCancelButton.FlatAppearance.BorderColor = System.Drawing.Color.Lime;
            this.CmdCancelButton.FlatAppearance.BorderSize = 2;
            this.CmdCancelButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Blue;
            this.CmdCancelButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Magenta;
            this.CmdCancelButton.Location = new System.Drawing.Point(311, 364);
            this.CmdCancelButton.Name = "CmdCancelButton";
            this.CmdCancelButton.Size = new System.Drawing.Size(65, 43);
            this.CmdCancelButton.TabIndex = 21;
            this.CmdCancelButton.TabStop = false;
            this.CmdCancelButton.Text = "Cancel";
            this.CmdCancelButton.UseVisualStyleBackColor = true;
            this.CmdCancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // mainStatus
            // 
            this.mainStatus.GripMargin = new System.Windows.Forms.Padding(4, 2, 4, 2);
            this.mainStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabel});
            this.mainStatus.Location = new System.Drawing.Point(0, 417);
            this.mainStatus.Name = "mainStatus";
            this.mainStatus.Size = new System.Drawing.Size(605, 22);
            this.mainStatus.TabIndex = 26;
            this.mainStatus.Text = "statusStrip1";
            // 
            // statusLabel
            // 
            this.statusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.statusLabel.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
            this.statusLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
            this.statusLabel.Size = new System.Drawing.Size(590, 17);
            this.statusLabel.Spring = true;
            this.statusLabel.Text = "Status";
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // OKButton
            // 
            this.OKButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.OKButton.FlatAppearance.BorderColor = System.Drawing.Color.Lime;
            this.OKButton.FlatAppearance.BorderSize = 2;
            this.OKButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Blue;
            this.OKButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Magenta;
            this.OKButton.Location = new System.Drawing.Point(222, 364);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(72, 43);
            this.OKButton.TabIndex = 27;
            this.OKButton.TabStop = false;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // ClearButton
            // 
            this.ClearButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.ClearButton.FlatAppearance.BorderColor = System.Drawing.Color.Lime;
            this.ClearButton.FlatAppearance.BorderSize = 2;
            this.ClearButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Blue;
            this.ClearButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Magenta;
            this.ClearButton.Location = new System.Drawing.Point(529, 371);
            this.ClearButton.Name = "ClearButton";
            this.ClearButton.Size = new System.Drawing.Size(48, 29);
            this.ClearButton.TabIndex = 28;
            this.ClearButton.TabStop = false;
            this.ClearButton.Text = "Clear";
            this.ClearButton.UseVisualStyleBackColor = true;
            this.ClearButton.Click += new System.EventHandler(this.ClearButton_Click);
            // 
            // ScriptEditDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(605, 439);
            this.ControlBox = false;
            this.Controls.Add(this.ClearButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.mainStatus);
            this.Controls.Add(this.CmdCancelButton);
            this.Controls.Add(this.TextBox);
            this.KeyPreview = true;
            this.Name = "ScriptEditDlg";
            this.ShowIcon = false;
            this.Text = "Script Edit Dialog";
            this.Load += new System.EventHandler(this.TextFileEditDlg_Load);
            this.mainStatus.ResumeLayout(false);
            this.mainStatus.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox TextBox;
        private System.Windows.Forms.Button CmdCancelButton;
        private System.Windows.Forms.StatusStrip mainStatus;
        private System.Windows.Forms.ToolStripStatusLabel statusLabel;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button ClearButton;
    }
}
