using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BelriTia;
using CustomControls;

namespace CPhyGen
{
    partial class TimingConfigurationDlg
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private TextBox VSyncLinesTextBox;
        private Label label6;
        private TextBox VBPorchLinesTextBox;
        private Label label1;
        private ComboBox Combo2;
        private Label ComboLabel2;
        private Button OKButton;
        private Button CnclButton;
        private TextBox VActiveLinesTextBox;
        private Label label2;
        private TextBox VFPorchLinesTextBox;
        private Label label3;
        private TextBox HActivePixTextBox;
        private Label HActiveLabel;
        private TextBox HFPorchPixTextBox;
        private Label HFPorchLabel;
        private TextBox HBPorchPixTextBox;
        private Label HBPorchLabel;
        private TextBox HSyncPixTextBox;
        private Label HSyncLabel;
        private ComboBox Combo3;
        private Label ComboLabel3;
        private TextBox VTotalLinesTextBox;
        private Label label5;
        private ComboBox Combo4;
        private Label ComboLabel4;
        private TextBox HTotalPixTextBox;
        private Label HTotalLabel;
        private TextBox FrameRateTextBox;
        private Label label9;
        private TextBox PixClkTextBox;
        private Label PixClkLabel;
        private TextBox HSBitRateTextBox;
        private Label label13;
        private TextBox LineTimeTextBox;
        private Label label4;
        private ComboBox ConfigComboBox;
        private Label label7;
        private ComboBox HSBlankModeComboBox;
        private ComboBox HBPBlankModeComboBox;
        private ComboBox HFPBlankModeComboBox;
        private Label label8;
        private Label label10;
        private Label label11;
        private ComboBox VBlankModeComboBox;
        private Label label12;
        private Label label14;
        private CheckBox TopFieldFirstCheckBox;
        private Button EditTimingListButton;
        private Button SaveButton;
        private Label ModifiedLabel;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ComboBox Stream3DModeCombo;
        private Label label15;
        private Label label16;
        private ComboBox DisplayOrientationCombo;
        private Label label555;
        private ComboBox LROrderCombo;
        private CheckBox VSync3DCB;
        private Label label17;
        private ComboBox Format3DCombo;
        private TextBox InterFrameVActTB;
        private Label label18;
        private GroupBox groupBox1;
        private CheckBox Enable3DCB;
        private RadioButton BaseParam0Radio;
        private RadioButton BaseParam1Radio;
        private RadioButton BaseParam2Radio;
        private RadioButton BaseParam3Radio;
        private CheckBox AdvanceFrameOnExtEvtCheckBox;
        private ComboBox SubLinkImageModeComboBox;
        private Label label19;
        private ComboBox Combo1;
        private Label label20;
        private CheckBox AutoMinBlankingCheckBox;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimingConfigurationDlg));
            this.VSyncLinesTextBox = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.VBPorchLinesTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.Combo2 = new System.Windows.Forms.ComboBox();
            this.ComboLabel2 = new System.Windows.Forms.Label();
            this.OKButton = new System.Windows.Forms.Button();
            this.CnclButton = new System.Windows.Forms.Button();
            this.VActiveLinesTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.VFPorchLinesTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.HActivePixTextBox = new System.Windows.Forms.TextBox();
            this.HActiveLabel = new System.Windows.Forms.Label();
            this.HFPorchPixTextBox = new System.Windows.Forms.TextBox();
            this.HFPorchLabel = new System.Windows.Forms.Label();
            this.HBPorchPixTextBox = new System.Windows.Forms.TextBox();
            this.HBPorchLabel = new System.Windows.Forms.Label();
            this.HSyncPixTextBox = new System.Windows.Forms.TextBox();
            this.HSyncLabel = new System.Windows.Forms.Label();
            this.Combo3 = new System.Windows.Forms.ComboBox();
            this.ComboLabel3 = new System.Windows.Forms.Label();
            this.VTotalLinesTextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.Combo4 = new System.Windows.Forms.ComboBox();
            this.ComboLabel4 = new System.Windows.Forms.Label();
            this.HTotalPixTextBox = new System.Windows.Forms.TextBox();
            this.HTotalLabel = new System.Windows.Forms.Label();
            this.FrameRateTextBox = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.PixClkTextBox = new System.Windows.Forms.TextBox();
            this.PixClkLabel = new System.Windows.Forms.Label();
            this.HSBitRateTextBox = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.LineTimeTextBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.ConfigComboBox = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.HSBlankModeComboBox = new System.Windows.Forms.ComboBox();
            this.HBPBlankModeComboBox = new System.Windows.Forms.ComboBox();
            this.HFPBlankModeComboBox = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.VBlankModeComboBox = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.TopFieldFirstCheckBox = new System.Windows.Forms.CheckBox();
            this.EditTimingListButton = new System.Windows.Forms.Button();
            this.SaveButton = new System.Windows.Forms.Button();
            this.ModifiedLabel = new System.Windows.Forms.Label();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.Stream3DModeCombo = new System.Windows.Forms.ComboBox();
            this.label15 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.DisplayOrientationCombo = new System.Windows.Forms.ComboBox();
            this.label555 = new System.Windows.Forms.Label();
            this.LROrderCombo = new System.Windows.Forms.ComboBox();
            this.VSync3DCB = new System.Windows.Forms.CheckBox();
            this.label17 = new System.Windows.Forms.Label();
            this.Format3DCombo = new System.Windows.Forms.ComboBox();
            this.InterFrameVActTB = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.Enable3DCB = new System.Windows.Forms.CheckBox();
            this.BaseParam0Radio = new System.Windows.Forms.RadioButton();
            this.BaseParam1Radio = new System.Windows.Forms.RadioButton();
            this.BaseParam2Radio = new System.Windows.Forms.RadioButton();
            this.BaseParam3Radio = new System.Windows.Forms.RadioButton();
            this.AdvanceFrameOnExtEvtCheckBox = new System.Windows.Forms.CheckBox();
            this.SubLinkImageModeComboBox = new System.Windows.Forms.ComboBox();
            this.label19 = new System.Windows.Forms.Label();
            this.Combo1 = new System.Windows.Forms.ComboBox();
            this.label20 = new System.Windows.Forms.Label();
            this.AutoMinBlankingCheckBox = new System.Windows.Forms.CheckBox();
            this.statusStrip1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // VSyncLinesTextBox
            // 
            this.VSyncLinesTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.VSyncLinesTextBox.Location = new System.Drawing.Point(383, 50);
            this.VSyncLinesTextBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.VSyncLinesTextBox.Name = "VSyncLinesTextBox";
            this.VSyncLinesTextBox.Size = new System.Drawing.Size(62, 18);
            this.VSyncLinesTextBox.TabIndex = 8;
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(291, 53);
            this.label6.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(91, 12);
            this.label6.TabIndex = 38;
            this.label6.Text = "VSync (lines)";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // VBPorchLinesTextBox
            // 
            this.VBPorchLinesTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.VBPorchLinesTextBox.Location = new System.Drawing.Point(383, 72);
            this.VBPorchLinesTextBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.VBPorchLinesTextBox.Name = "VBPorchLinesTextBox";
            this.VBPorchLinesTextBox.Size = new System.Drawing.Size(62, 18);
            this.VBPorchLinesTextBox.TabIndex = 9;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(289, 75);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(91, 12);
            this.label1.TabIndex = 40;
            this.label1.Text = "VBPorch (lines)";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Combo2
            // 
            this.Combo2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Combo2.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Combo2.FormattingEnabled = true;
            this.Combo2.Items.AddRange(new object[] {
            "Events",
            "Pulses"});
            this.Combo2.Location = new System.Drawing.Point(130, 193);
            this.Combo2.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Combo2.Name = "Combo2";
            this.Combo2.Size = new System.Drawing.Size(84, 21);
            this.Combo2.TabIndex = 13;
            this.Combo2.SelectedIndexChanged += new System.EventHandler(this.Combo2_SelectedIndexChanged);
            // 
            // ComboLabel2
            // 
            this.ComboLabel2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ComboLabel2.Location = new System.Drawing.Point(35, 198);
            this.ComboLabel2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.ComboLabel2.Name = "ComboLabel2";
            this.ComboLabel2.Size = new System.Drawing.Size(91, 12);
            this.ComboLabel2.TabIndex = 46;
            this.ComboLabel2.Text = "HSync Mode";
            this.ComboLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // OKButton
            // 
            this.OKButton.Location = new System.Drawing.Point(83, 474);
            this.OKButton.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(66, 43);
            this.OKButton.TabIndex = 28;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // CnclButton
            // 
            this.CnclButton.Location = new System.Drawing.Point(159, 474);
            this.CnclButton.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.CnclButton.Name = "CnclButton";
            this.CnclButton.Size = new System.Drawing.Size(69, 43);
            this.CnclButton.TabIndex = 29;
            this.CnclButton.Text = "Cancel";
            this.CnclButton.UseVisualStyleBackColor = true;
            this.CnclButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // VActiveLinesTextBox
            // 
            this.VActiveLinesTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.VActiveLinesTextBox.Location = new System.Drawing.Point(383, 116);
            this.VActiveLinesTextBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.VActiveLinesTextBox.Name = "VActiveLinesTextBox";
            this.VActiveLinesTextBox.Size = new System.Drawing.Size(62, 18);
            this.VActiveLinesTextBox.TabIndex = 11;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(289, 119);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(91, 12);
            this.label2.TabIndex = 54;
            this.label2.Text = "VActive (lines)";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // VFPorchLinesTextBox
            // 
            this.VFPorchLinesTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.VFPorchLinesTextBox.Location = new System.Drawing.Point(383, 94);
            this.VFPorchLinesTextBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.VFPorchLinesTextBox.Name = "VFPorchLinesTextBox";
            this.VFPorchLinesTextBox.Size = new System.Drawing.Size(62, 18);
            this.VFPorchLinesTextBox.TabIndex = 10;
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(290, 97);
            this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(91, 12);
            this.label3.TabIndex = 52;
            this.label3.Text = "VFPorch (lines)";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // HActivePixTextBox
            // 
            this.HActivePixTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HActivePixTextBox.Location = new System.Drawing.Point(131, 116);
            this.HActivePixTextBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.HActivePixTextBox.Name = "HActivePixTextBox";
            this.HActivePixTextBox.Size = new System.Drawing.Size(62, 18);
            this.HActivePixTextBox.TabIndex = 6;
            // 
            // HActiveLabel
            // 
            this.HActiveLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HActiveLabel.Location = new System.Drawing.Point(36, 119);
            this.HActiveLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.HActiveLabel.Name = "HActiveLabel";
            this.HActiveLabel.Size = new System.Drawing.Size(91, 12);
            this.HActiveLabel.TabIndex = 62;
            this.HActiveLabel.Text = "HActive (pix)";
            this.HActiveLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // HFPorchPixTextBox
            // 
            this.HFPorchPixTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HFPorchPixTextBox.Location = new System.Drawing.Point(131, 94);
            this.HFPorchPixTextBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.HFPorchPixTextBox.Name = "HFPorchPixTextBox";
            this.HFPorchPixTextBox.Size = new System.Drawing.Size(62, 18);
            this.HFPorchPixTextBox.TabIndex = 5;
            // 
            // HFPorchLabel
            // 
            this.HFPorchLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HFPorchLabel.Location = new System.Drawing.Point(36, 97);
            this.HFPorchLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.HFPorchLabel.Name = "HFPorchLabel";
            this.HFPorchLabel.Size = new System.Drawing.Size(91, 12);
            this.HFPorchLabel.TabIndex = 60;
            this.HFPorchLabel.Text = "HFPorch (pix)";
            this.HFPorchLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // HBPorchPixTextBox
            // 
            this.HBPorchPixTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HBPorchPixTextBox.Location = new System.Drawing.Point(130, 72);
            this.HBPorchPixTextBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.HBPorchPixTextBox.Name = "HBPorchPixTextBox";
            this.HBPorchPixTextBox.Size = new System.Drawing.Size(62, 18);
            this.HBPorchPixTextBox.TabIndex = 4;
            // 
            // HBPorchLabel
            // 
            this.HBPorchLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HBPorchLabel.Location = new System.Drawing.Point(36, 75);
            this.HBPorchLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.HBPorchLabel.Name = "HBPorchLabel";
            this.HBPorchLabel.Size = new System.Drawing.Size(91, 12);
            this.HBPorchLabel.TabIndex = 58;
            this.HBPorchLabel.Text = "HBPorch (pix)";
            this.HBPorchLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // HSyncPixTextBox
            // 
            this.HSyncPixTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HSyncPixTextBox.Location = new System.Drawing.Point(130, 50);
            this.HSyncPixTextBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.HSyncPixTextBox.Name = "HSyncPixTextBox";
            this.HSyncPixTextBox.Size = new System.Drawing.Size(62, 18);
            this.HSyncPixTextBox.TabIndex = 3;
            // 
            // HSyncLabel
            // 
            this.HSyncLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HSyncLabel.Location = new System.Drawing.Point(36, 53);
            this.HSyncLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.HSyncLabel.Name = "HSyncLabel";
            this.HSyncLabel.Size = new System.Drawing.Size(91, 12);
            this.HSyncLabel.TabIndex = 56;
            this.HSyncLabel.Text = "HSync (pix)";
            this.HSyncLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Combo3
            // 
            this.Combo3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Combo3.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Combo3.FormattingEnabled = true;
            this.Combo3.Items.AddRange(new object[] {
            "Non-burst",
            "Burst"});
            this.Combo3.Location = new System.Drawing.Point(130, 217);
            this.Combo3.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Combo3.Name = "Combo3";
            this.Combo3.Size = new System.Drawing.Size(84, 21);
            this.Combo3.TabIndex = 14;
            this.Combo3.SelectedIndexChanged += new System.EventHandler(this.Combo3_SelectedIndexChanged);
            // 
            // ComboLabel3
            // 
            this.ComboLabel3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ComboLabel3.Location = new System.Drawing.Point(35, 221);
            this.ComboLabel3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.ComboLabel3.Name = "ComboLabel3";
            this.ComboLabel3.Size = new System.Drawing.Size(91, 12);
            this.ComboLabel3.TabIndex = 64;
            this.ComboLabel3.Text = "Burst Mode";
            this.ComboLabel3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // VTotalLinesTextBox
            // 
            this.VTotalLinesTextBox.Enabled = false;
            this.VTotalLinesTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.VTotalLinesTextBox.Location = new System.Drawing.Point(383, 138);
            this.VTotalLinesTextBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.VTotalLinesTextBox.Name = "VTotalLinesTextBox";
            this.VTotalLinesTextBox.Size = new System.Drawing.Size(62, 18);
            this.VTotalLinesTextBox.TabIndex = 12;
            // 
            // label5
            // 
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(288, 141);
            this.label5.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(91, 12);
            this.label5.TabIndex = 66;
            this.label5.Text = "VTotal (lines)";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Combo4
            // 
            this.Combo4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Combo4.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Combo4.FormattingEnabled = true;
            this.Combo4.Items.AddRange(new object[] {
            "Non-burst",
            "Burst"});
            this.Combo4.Location = new System.Drawing.Point(130, 241);
            this.Combo4.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Combo4.Name = "Combo4";
            this.Combo4.Size = new System.Drawing.Size(84, 21);
            this.Combo4.TabIndex = 15;
            this.Combo4.SelectedIndexChanged += new System.EventHandler(this.Combo4_SelectedIndexChanged);
            // 
            // ComboLabel4
            // 
            this.ComboLabel4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ComboLabel4.Location = new System.Drawing.Point(35, 242);
            this.ComboLabel4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.ComboLabel4.Name = "ComboLabel4";
            this.ComboLabel4.Size = new System.Drawing.Size(91, 18);
            this.ComboLabel4.TabIndex = 68;
            this.ComboLabel4.Text = "Line Numbering";
            this.ComboLabel4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // HTotalPixTextBox
            // 
            this.HTotalPixTextBox.Enabled = false;
            this.HTotalPixTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HTotalPixTextBox.Location = new System.Drawing.Point(131, 138);
            this.HTotalPixTextBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.HTotalPixTextBox.Name = "HTotalPixTextBox";
            this.HTotalPixTextBox.Size = new System.Drawing.Size(62, 18);
            this.HTotalPixTextBox.TabIndex = 7;
            // 
            // HTotalLabel
            // 
            this.HTotalLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HTotalLabel.Location = new System.Drawing.Point(35, 141);
            this.HTotalLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.HTotalLabel.Name = "HTotalLabel";
            this.HTotalLabel.Size = new System.Drawing.Size(91, 12);
            this.HTotalLabel.TabIndex = 70;
            this.HTotalLabel.Text = "HTotal (pix)";
            this.HTotalLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // FrameRateTextBox
            // 
            this.FrameRateTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FrameRateTextBox.Location = new System.Drawing.Point(383, 213);
            this.FrameRateTextBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.FrameRateTextBox.Name = "FrameRateTextBox";
            this.FrameRateTextBox.Size = new System.Drawing.Size(62, 18);
            this.FrameRateTextBox.TabIndex = 23;
            // 
            // label9
            // 
            this.label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label9.Location = new System.Drawing.Point(289, 216);
            this.label9.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(91, 12);
            this.label9.TabIndex = 72;
            this.label9.Text = "Frame Rate (Hz)";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // PixClkTextBox
            // 
            this.PixClkTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PixClkTextBox.Location = new System.Drawing.Point(383, 191);
            this.PixClkTextBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.PixClkTextBox.Name = "PixClkTextBox";
            this.PixClkTextBox.Size = new System.Drawing.Size(62, 18);
            this.PixClkTextBox.TabIndex = 22;
            // 
            // PixClkLabel
            // 
            this.PixClkLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PixClkLabel.Location = new System.Drawing.Point(289, 194);
            this.PixClkLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.PixClkLabel.Name = "PixClkLabel";
            this.PixClkLabel.Size = new System.Drawing.Size(91, 12);
            this.PixClkLabel.TabIndex = 74;
            this.PixClkLabel.Text = "Pix Clk (MHz)";
            this.PixClkLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // HSBitRateTextBox
            // 
            this.HSBitRateTextBox.Enabled = false;
            this.HSBitRateTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HSBitRateTextBox.Location = new System.Drawing.Point(384, 235);
            this.HSBitRateTextBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.HSBitRateTextBox.Name = "HSBitRateTextBox";
            this.HSBitRateTextBox.Size = new System.Drawing.Size(62, 18);
            this.HSBitRateTextBox.TabIndex = 24;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new System.Drawing.Point(282, 238);
            this.label13.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(105, 13);
            this.label13.TabIndex = 76;
            this.label13.Text = "HS Sym Rate (Msps)";
            this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // LineTimeTextBox
            // 
            this.LineTimeTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LineTimeTextBox.Location = new System.Drawing.Point(383, 169);
            this.LineTimeTextBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.LineTimeTextBox.Name = "LineTimeTextBox";
            this.LineTimeTextBox.Size = new System.Drawing.Size(62, 18);
            this.LineTimeTextBox.TabIndex = 21;
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(289, 172);
            this.label4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(91, 12);
            this.label4.TabIndex = 78;
            this.label4.Text = "Line Time (us)";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ConfigComboBox
            // 
            this.ConfigComboBox.DropDownHeight = 700;
            this.ConfigComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ConfigComboBox.FormattingEnabled = true;
            this.ConfigComboBox.IntegralHeight = false;
            this.ConfigComboBox.Location = new System.Drawing.Point(115, 12);
            this.ConfigComboBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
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
            // HSBlankModeComboBox
            // 
            this.HSBlankModeComboBox.DropDownHeight = 700;
            this.HSBlankModeComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HSBlankModeComboBox.FormattingEnabled = true;
            this.HSBlankModeComboBox.IntegralHeight = false;
            this.HSBlankModeComboBox.Items.AddRange(new object[] {
            "Auto",
            "Use LP11",
            "Use HS Blanking"});
            this.HSBlankModeComboBox.Location = new System.Drawing.Point(130, 280);
            this.HSBlankModeComboBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.HSBlankModeComboBox.Name = "HSBlankModeComboBox";
            this.HSBlankModeComboBox.Size = new System.Drawing.Size(108, 21);
            this.HSBlankModeComboBox.TabIndex = 16;
            this.HSBlankModeComboBox.SelectedIndexChanged += new System.EventHandler(this.HSBlankModeComboBox_SelectedIndexChanged);
            // 
            // HBPBlankModeComboBox
            // 
            this.HBPBlankModeComboBox.DropDownHeight = 700;
            this.HBPBlankModeComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HBPBlankModeComboBox.FormattingEnabled = true;
            this.HBPBlankModeComboBox.IntegralHeight = false;
            this.HBPBlankModeComboBox.Items.AddRange(new object[] {
            "Auto",
            "Use LP11",
            "Use HS Blanking"});
            this.HBPBlankModeComboBox.Location = new System.Drawing.Point(130, 304);
            this.HBPBlankModeComboBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.HBPBlankModeComboBox.Name = "HBPBlankModeComboBox";
            this.HBPBlankModeComboBox.Size = new System.Drawing.Size(108, 21);
            this.HBPBlankModeComboBox.TabIndex = 17;
            this.HBPBlankModeComboBox.SelectedIndexChanged += new System.EventHandler(this.HBPBlankModeComboBox_SelectedIndexChanged);
            // 
            // HFPBlankModeComboBox
            // 
            this.HFPBlankModeComboBox.DropDownHeight = 700;
            this.HFPBlankModeComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.HFPBlankModeComboBox.FormattingEnabled = true;
            this.HFPBlankModeComboBox.IntegralHeight = false;
            this.HFPBlankModeComboBox.Items.AddRange(new object[] {
            "Auto",
            "Use LP11",
            "Use HS Blanking"});
            this.HFPBlankModeComboBox.Location = new System.Drawing.Point(130, 328);
            this.HFPBlankModeComboBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.HFPBlankModeComboBox.Name = "HFPBlankModeComboBox";
            this.HFPBlankModeComboBox.Size = new System.Drawing.Size(108, 21);
            this.HFPBlankModeComboBox.TabIndex = 18;
            this.HFPBlankModeComboBox.SelectedIndexChanged += new System.EventHandler(this.HFPBlankModeComboBox_SelectedIndexChanged);
            // 
            // label8
            // 
            this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label8.Location = new System.Drawing.Point(23, 333);
            this.label8.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(103, 14);
            this.label8.TabIndex = 86;
            this.label8.Text = "HFPorch Blanking";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label10
            // 
            this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label10.Location = new System.Drawing.Point(23, 309);
            this.label10.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(103, 14);
            this.label10.TabIndex = 85;
            this.label10.Text = "HBPorch Blanking";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label11
            // 
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new System.Drawing.Point(35, 285);
            this.label11.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(91, 14);
            this.label11.TabIndex = 84;
            this.label11.Text = "HSync Blanking";
            this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // VBlankModeComboBox
            // 
            this.VBlankModeComboBox.DropDownHeight = 700;
            this.VBlankModeComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.VBlankModeComboBox.FormattingEnabled = true;
            this.VBlankModeComboBox.IntegralHeight = false;
            this.VBlankModeComboBox.Items.AddRange(new object[] {
            "Auto",
            "Use LP11",
            "Use HS Blanking"});
            this.VBlankModeComboBox.Location = new System.Drawing.Point(130, 352);
            this.VBlankModeComboBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.VBlankModeComboBox.Name = "VBlankModeComboBox";
            this.VBlankModeComboBox.Size = new System.Drawing.Size(108, 21);
            this.VBlankModeComboBox.TabIndex = 19;
            this.VBlankModeComboBox.SelectedIndexChanged += new System.EventHandler(this.VBlankModeComboBox_SelectedIndexChanged);
            // 
            // label12
            // 
            this.label12.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.Location = new System.Drawing.Point(35, 357);
            this.label12.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(91, 14);
            this.label12.TabIndex = 90;
            this.label12.Text = "Vertical Blanking";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label14
            // 
            this.label14.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label14.Location = new System.Drawing.Point(283, 263);
            this.label14.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(237, 30);
            this.label14.TabIndex = 91;
            this.label14.Text = "Note: all vertical intervals are FRAME-based (even interlaced formats)";
            // 
            // TopFieldFirstCheckBox
            // 
            this.TopFieldFirstCheckBox.AutoSize = true;
            this.TopFieldFirstCheckBox.Location = new System.Drawing.Point(39, 415);
            this.TopFieldFirstCheckBox.Name = "TopFieldFirstCheckBox";
            this.TopFieldFirstCheckBox.Size = new System.Drawing.Size(160, 17);
            this.TopFieldFirstCheckBox.TabIndex = 26;
            this.TopFieldFirstCheckBox.Text = "Top-field First (interlace fmts)";
            this.TopFieldFirstCheckBox.UseVisualStyleBackColor = true;
            this.TopFieldFirstCheckBox.CheckedChanged += new System.EventHandler(this.TopFieldFirstCheckBox_CheckedChanged);
            // 
            // EditTimingListButton
            // 
            this.EditTimingListButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.EditTimingListButton.Location = new System.Drawing.Point(254, 10);
            this.EditTimingListButton.Name = "EditTimingListButton";
            this.EditTimingListButton.Size = new System.Drawing.Size(26, 24);
            this.EditTimingListButton.TabIndex = 1;
            this.EditTimingListButton.Text = "...";
            this.EditTimingListButton.UseVisualStyleBackColor = true;
            this.EditTimingListButton.Click += new System.EventHandler(this.EditTimingListButton_Click);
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
            this.ModifiedLabel.TabIndex = 107;
            this.ModifiedLabel.Text = "MODIFIED";
            this.ModifiedLabel.Visible = false;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 534);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(529, 22);
            this.statusStrip1.TabIndex = 108;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(514, 17);
            this.toolStripStatusLabel1.Spring = true;
            this.toolStripStatusLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Stream3DModeCombo
            // 
            this.Stream3DModeCombo.DropDownHeight = 700;
            this.Stream3DModeCombo.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Stream3DModeCombo.FormattingEnabled = true;
            this.Stream3DModeCombo.IntegralHeight = false;
            this.Stream3DModeCombo.Items.AddRange(new object[] {
            "Portrait",
            "Landscape"});
            this.Stream3DModeCombo.Location = new System.Drawing.Point(109, 16);
            this.Stream3DModeCombo.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Stream3DModeCombo.Name = "Stream3DModeCombo";
            this.Stream3DModeCombo.Size = new System.Drawing.Size(108, 21);
            this.Stream3DModeCombo.TabIndex = 0;
            // 
            // label15
            // 
            this.label15.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label15.Location = new System.Drawing.Point(15, 19);
            this.label15.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(91, 12);
            this.label15.TabIndex = 111;
            this.label15.Text = "Stream 3D Mode";
            this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label16.Location = new System.Drawing.Point(11, 44);
            this.label16.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(95, 13);
            this.label16.TabIndex = 113;
            this.label16.Text = "Display Orientation";
            this.label16.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // DisplayOrientationCombo
            // 
            this.DisplayOrientationCombo.DropDownHeight = 700;
            this.DisplayOrientationCombo.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DisplayOrientationCombo.FormattingEnabled = true;
            this.DisplayOrientationCombo.IntegralHeight = false;
            this.DisplayOrientationCombo.Items.AddRange(new object[] {
            "Portrait",
            "Landscape"});
            this.DisplayOrientationCombo.Location = new System.Drawing.Point(109, 41);
            this.DisplayOrientationCombo.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.DisplayOrientationCombo.Name = "DisplayOrientationCombo";
            this.DisplayOrientationCombo.Size = new System.Drawing.Size(108, 21);
            this.DisplayOrientationCombo.TabIndex = 1;
            // 
            // label555
            // 
            this.label555.AutoSize = true;
            this.label555.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label555.Location = new System.Drawing.Point(34, 69);
            this.label555.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label555.Name = "label555";
            this.label555.Size = new System.Drawing.Size(72, 13);
            this.label555.TabIndex = 115;
            this.label555.Text = "3D L/R Order";
            this.label555.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LROrderCombo
            // 
            this.LROrderCombo.DropDownHeight = 700;
            this.LROrderCombo.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LROrderCombo.FormattingEnabled = true;
            this.LROrderCombo.IntegralHeight = false;
            this.LROrderCombo.Items.AddRange(new object[] {
            "Left Eye First",
            "Right Eye First"});
            this.LROrderCombo.Location = new System.Drawing.Point(109, 66);
            this.LROrderCombo.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.LROrderCombo.Name = "LROrderCombo";
            this.LROrderCombo.Size = new System.Drawing.Size(108, 21);
            this.LROrderCombo.TabIndex = 2;
            // 
            // VSync3DCB
            // 
            this.VSync3DCB.AutoSize = true;
            this.VSync3DCB.Location = new System.Drawing.Point(100, 142);
            this.VSync3DCB.Name = "VSync3DCB";
            this.VSync3DCB.Size = new System.Drawing.Size(71, 17);
            this.VSync3DCB.TabIndex = 5;
            this.VSync3DCB.Text = "3DVSync";
            this.VSync3DCB.UseVisualStyleBackColor = true;
            this.VSync3DCB.CheckedChanged += new System.EventHandler(this.VSync3DCB_CheckedChanged);
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label17.Location = new System.Drawing.Point(50, 94);
            this.label17.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(56, 13);
            this.label17.TabIndex = 118;
            this.label17.Text = "3D Format";
            this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Format3DCombo
            // 
            this.Format3DCombo.DropDownHeight = 700;
            this.Format3DCombo.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Format3DCombo.FormattingEnabled = true;
            this.Format3DCombo.IntegralHeight = false;
            this.Format3DCombo.Items.AddRange(new object[] {
            "Line",
            "Frame",
            "Pixel"});
            this.Format3DCombo.Location = new System.Drawing.Point(109, 91);
            this.Format3DCombo.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Format3DCombo.Name = "Format3DCombo";
            this.Format3DCombo.Size = new System.Drawing.Size(108, 21);
            this.Format3DCombo.TabIndex = 3;
            this.Format3DCombo.SelectedIndexChanged += new System.EventHandler(this.Format3DCombo_SelectedIndexChanged);
            // 
            // InterFrameVActTB
            // 
            this.InterFrameVActTB.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.InterFrameVActTB.Location = new System.Drawing.Point(109, 116);
            this.InterFrameVActTB.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.InterFrameVActTB.Name = "InterFrameVActTB";
            this.InterFrameVActTB.Size = new System.Drawing.Size(62, 18);
            this.InterFrameVActTB.TabIndex = 4;
            // 
            // label18
            // 
            this.label18.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label18.Location = new System.Drawing.Point(15, 119);
            this.label18.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(91, 12);
            this.label18.TabIndex = 120;
            this.label18.Text = "Inter Frame VAct";
            this.label18.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.LROrderCombo);
            this.groupBox1.Controls.Add(this.InterFrameVActTB);
            this.groupBox1.Controls.Add(this.Stream3DModeCombo);
            this.groupBox1.Controls.Add(this.label18);
            this.groupBox1.Controls.Add(this.label15);
            this.groupBox1.Controls.Add(this.label17);
            this.groupBox1.Controls.Add(this.DisplayOrientationCombo);
            this.groupBox1.Controls.Add(this.Format3DCombo);
            this.groupBox1.Controls.Add(this.label16);
            this.groupBox1.Controls.Add(this.VSync3DCB);
            this.groupBox1.Controls.Add(this.label555);
            this.groupBox1.Location = new System.Drawing.Point(276, 335);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(229, 168);
            this.groupBox1.TabIndex = 121;
            this.groupBox1.TabStop = false;
            // 
            // Enable3DCB
            // 
            this.Enable3DCB.AutoSize = true;
            this.Enable3DCB.Location = new System.Drawing.Point(276, 322);
            this.Enable3DCB.Name = "Enable3DCB";
            this.Enable3DCB.Size = new System.Drawing.Size(76, 17);
            this.Enable3DCB.TabIndex = 122;
            this.Enable3DCB.Text = "Enable 3D";
            this.Enable3DCB.UseVisualStyleBackColor = true;
            this.Enable3DCB.CheckedChanged += new System.EventHandler(this.Enable3DCB_CheckedChanged);
            // 
            // BaseParam0Radio
            // 
            this.BaseParam0Radio.AutoSize = true;
            this.BaseParam0Radio.Location = new System.Drawing.Point(459, 172);
            this.BaseParam0Radio.Name = "BaseParam0Radio";
            this.BaseParam0Radio.Size = new System.Drawing.Size(14, 13);
            this.BaseParam0Radio.TabIndex = 123;
            this.BaseParam0Radio.TabStop = true;
            this.BaseParam0Radio.UseVisualStyleBackColor = true;
            this.BaseParam0Radio.CheckedChanged += new System.EventHandler(this.BaseParam0Radio_CheckedChanged);
            // 
            // BaseParam1Radio
            // 
            this.BaseParam1Radio.AutoSize = true;
            this.BaseParam1Radio.Location = new System.Drawing.Point(459, 193);
            this.BaseParam1Radio.Name = "BaseParam1Radio";
            this.BaseParam1Radio.Size = new System.Drawing.Size(14, 13);
            this.BaseParam1Radio.TabIndex = 124;
            this.BaseParam1Radio.TabStop = true;
            this.BaseParam1Radio.UseVisualStyleBackColor = true;
            this.BaseParam1Radio.CheckedChanged += new System.EventHandler(this.BaseParam1Radio_CheckedChanged);
            // 
            // BaseParam2Radio
            // 
            this.BaseParam2Radio.AutoSize = true;
            this.BaseParam2Radio.Location = new System.Drawing.Point(459, 216);
            this.BaseParam2Radio.Name = "BaseParam2Radio";
            this.BaseParam2Radio.Size = new System.Drawing.Size(14, 13);
            this.BaseParam2Radio.TabIndex = 125;
            this.BaseParam2Radio.TabStop = true;
            this.BaseParam2Radio.UseVisualStyleBackColor = true;
            this.BaseParam2Radio.CheckedChanged += new System.EventHandler(this.BaseParam2Radio_CheckedChanged);
            // 
            // BaseParam3Radio
            // 
            this.BaseParam3Radio.AutoSize = true;
            this.BaseParam3Radio.Location = new System.Drawing.Point(459, 237);
            this.BaseParam3Radio.Name = "BaseParam3Radio";
            this.BaseParam3Radio.Size = new System.Drawing.Size(14, 13);
            this.BaseParam3Radio.TabIndex = 126;
            this.BaseParam3Radio.TabStop = true;
            this.BaseParam3Radio.UseVisualStyleBackColor = true;
            this.BaseParam3Radio.CheckedChanged += new System.EventHandler(this.BaseParam3Radio_CheckedChanged);
            // 
            // AdvanceFrameOnExtEvtCheckBox
            // 
            this.AdvanceFrameOnExtEvtCheckBox.AutoSize = true;
            this.AdvanceFrameOnExtEvtCheckBox.Location = new System.Drawing.Point(39, 433);
            this.AdvanceFrameOnExtEvtCheckBox.Name = "AdvanceFrameOnExtEvtCheckBox";
            this.AdvanceFrameOnExtEvtCheckBox.Size = new System.Drawing.Size(190, 17);
            this.AdvanceFrameOnExtEvtCheckBox.TabIndex = 27;
            this.AdvanceFrameOnExtEvtCheckBox.Text = "Advance Frame On External Event";
            this.AdvanceFrameOnExtEvtCheckBox.UseVisualStyleBackColor = true;
            // 
            // SubLinkImageModeComboBox
            // 
            this.SubLinkImageModeComboBox.DropDownHeight = 700;
            this.SubLinkImageModeComboBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SubLinkImageModeComboBox.FormattingEnabled = true;
            this.SubLinkImageModeComboBox.IntegralHeight = false;
            this.SubLinkImageModeComboBox.Items.AddRange(new object[] {
            "Clone",
            "Pixel Interleave",
            "Line Segment"});
            this.SubLinkImageModeComboBox.Location = new System.Drawing.Point(130, 381);
            this.SubLinkImageModeComboBox.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.SubLinkImageModeComboBox.Name = "SubLinkImageModeComboBox";
            this.SubLinkImageModeComboBox.Size = new System.Drawing.Size(108, 21);
            this.SubLinkImageModeComboBox.TabIndex = 20;
            this.SubLinkImageModeComboBox.Visible = false;
            this.SubLinkImageModeComboBox.SelectedIndexChanged += new System.EventHandler(this.SubLinkImageModeComboBox_SelectedIndexChanged);
            // 
            // label19
            // 
            this.label19.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label19.Location = new System.Drawing.Point(11, 386);
            this.label19.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(115, 14);
            this.label19.TabIndex = 129;
            this.label19.Text = "SubLink Image Mode";
            this.label19.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label19.Visible = false;
            // 
            // Combo1
            // 
            this.Combo1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Combo1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Combo1.FormattingEnabled = true;
            this.Combo1.Items.AddRange(new object[] {
            "Single Seq",
            "Continuous"});
            this.Combo1.Location = new System.Drawing.Point(130, 169);
            this.Combo1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Combo1.Name = "Combo1";
            this.Combo1.Size = new System.Drawing.Size(84, 21);
            this.Combo1.TabIndex = 130;
            this.Combo1.SelectedIndexChanged += new System.EventHandler(this.Combo1_SelectedIndexChanged);
            // 
            // label20
            // 
            this.label20.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label20.Location = new System.Drawing.Point(35, 174);
            this.label20.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(91, 12);
            this.label20.TabIndex = 131;
            this.label20.Text = "Play Mode";
            this.label20.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // AutoMinBlankingCheckBox
            // 
            this.AutoMinBlankingCheckBox.AutoSize = true;
            this.AutoMinBlankingCheckBox.Location = new System.Drawing.Point(39, 451);
            this.AutoMinBlankingCheckBox.Name = "AutoMinBlankingCheckBox";
            this.AutoMinBlankingCheckBox.Size = new System.Drawing.Size(147, 17);
            this.AutoMinBlankingCheckBox.TabIndex = 132;
            this.AutoMinBlankingCheckBox.Text = "Auto Min HSync Blanking";
            this.AutoMinBlankingCheckBox.UseVisualStyleBackColor = true;
            // 
            // TimingConfigurationDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(529, 556);
            this.ControlBox = false;
            this.Controls.Add(this.AutoMinBlankingCheckBox);
            this.Controls.Add(this.Combo1);
            this.Controls.Add(this.label20);
            this.Controls.Add(this.SubLinkImageModeComboBox);
            this.Controls.Add(this.label19);
            this.Controls.Add(this.AdvanceFrameOnExtEvtCheckBox);
            this.Controls.Add(this.BaseParam3Radio);
            this.Controls.Add(this.BaseParam2Radio);
            this.Controls.Add(this.BaseParam1Radio);
            this.Controls.Add(this.BaseParam0Radio);
            this.Controls.Add(this.Enable3DCB);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.ModifiedLabel);
            this.Controls.Add(this.EditTimingListButton);
            this.Controls.Add(this.SaveButton);
            this.Controls.Add(this.TopFieldFirstCheckBox);
            this.Controls.Add(this.label14);
            this.Controls.Add(this.VBlankModeComboBox);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.HSBlankModeComboBox);
            this.Controls.Add(this.ConfigComboBox);
            this.Controls.Add(this.HBPBlankModeComboBox);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.HFPBlankModeComboBox);
            this.Controls.Add(this.LineTimeTextBox);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.HSBitRateTextBox);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.PixClkTextBox);
            this.Controls.Add(this.FrameRateTextBox);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.HTotalPixTextBox);
            this.Controls.Add(this.Combo4);
            this.Controls.Add(this.ComboLabel4);
            this.Controls.Add(this.VTotalLinesTextBox);
            this.Controls.Add(this.Combo3);
            this.Controls.Add(this.ComboLabel3);
            this.Controls.Add(this.HActivePixTextBox);
            this.Controls.Add(this.HActiveLabel);
            this.Controls.Add(this.HFPorchPixTextBox);
            this.Controls.Add(this.HFPorchLabel);
            this.Controls.Add(this.HBPorchPixTextBox);
            this.Controls.Add(this.HBPorchLabel);
            this.Controls.Add(this.HSyncPixTextBox);
            this.Controls.Add(this.HSyncLabel);
            this.Controls.Add(this.VActiveLinesTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.VFPorchLinesTextBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.CnclButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.Combo2);
            this.Controls.Add(this.ComboLabel2);
            this.Controls.Add(this.VBPorchLinesTextBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.VSyncLinesTextBox);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.PixClkLabel);
            this.Controls.Add(this.HTotalLabel);
            this.Controls.Add(this.label5);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = "TimingConfigurationDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Frame Timing";
            this.Load += new System.EventHandler(this.ConfigDlg_Load);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
