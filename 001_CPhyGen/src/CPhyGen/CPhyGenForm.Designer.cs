namespace CPhyGen
{
    partial class CPhyGenForm
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.PktTypeCombo = new BelriTia.MyComboBox();
            this.MacroStatusLabel = new System.Windows.Forms.Label();
            this.CmdNameLabel = new System.Windows.Forms.Label();
            this.CmdNameCombo = new System.Windows.Forms.ComboBox();
            this.EditCmdListButton = new System.Windows.Forms.Button();
            this.SaveButton = new System.Windows.Forms.Button();
            this.CmdModifiedLabel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.DCSCmdCombo = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.BTACombo = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.CmdDTModeCombo = new System.Windows.Forms.ComboBox();
            this.ArgLabel1 = new System.Windows.Forms.Label();
            this.Arg1TextBox = new BelriTia.MyTextBox();
            this.Arg1CheckBox = new System.Windows.Forms.CheckBox();
            this.ArgLabel2 = new System.Windows.Forms.Label();
            this.Arg2TextBox = new BelriTia.MyTextBox();
            this.Arg2CheckBox = new System.Windows.Forms.CheckBox();
            this.ArgLabel3 = new System.Windows.Forms.Label();
            this.Arg3TextBox = new BelriTia.MyTextBox();
            this.Arg3CheckBox = new System.Windows.Forms.CheckBox();
            this.ArgLabel4 = new System.Windows.Forms.Label();
            this.Arg4TextBox = new BelriTia.MyTextBox();
            this.Arg4CheckBox = new System.Windows.Forms.CheckBox();
            this.ArgLabel5 = new System.Windows.Forms.Label();
            this.Arg5TextBox = new BelriTia.MyTextBox();
            this.Arg5CheckBox = new System.Windows.Forms.CheckBox();
            this.ArgLabel6 = new System.Windows.Forms.Label();
            this.Arg6TextBox = new BelriTia.MyTextBox();
            this.Arg6CheckBox = new System.Windows.Forms.CheckBox();
            this.ArgLabel7 = new System.Windows.Forms.Label();
            this.Arg7TextBox = new BelriTia.MyTextBox();
            this.Arg7CheckBox = new System.Windows.Forms.CheckBox();
            this.ArgLabel8 = new System.Windows.Forms.Label();
            this.Arg8TextBox = new BelriTia.MyTextBox();
            this.Arg8CheckBox = new System.Windows.Forms.CheckBox();
            this.ArgLabel9 = new System.Windows.Forms.Label();
            this.Arg9TextBox = new BelriTia.MyTextBox();
            this.Arg9CheckBox = new System.Windows.Forms.CheckBox();
            this.ArgLabel10 = new System.Windows.Forms.Label();
            this.Arg10TextBox = new BelriTia.MyTextBox();
            this.Arg10CheckBox = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.FileNameTextBox = new BelriTia.MyTextBox();
            this.BrowseButton = new System.Windows.Forms.Button();
            this.SendButton = new System.Windows.Forms.Button();
            this.RestartButton = new System.Windows.Forms.Button();
            this.StopPGButton = new System.Windows.Forms.Button();
            this.MacroButton = new System.Windows.Forms.Button();
            this.CtlTabControl = new BelriTia.CustomTabControl();
            this.ConfigPage = new System.Windows.Forms.TabPage();
            this.MacroPage = new System.Windows.Forms.TabPage();
            this.label5 = new System.Windows.Forms.Label();
            this.HSBitRateTextBox = new BelriTia.MyTextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.LPFreqTextBox = new BelriTia.MyTextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.DTModeComboBox = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.LaneCntComboBox = new System.Windows.Forms.ComboBox();
            this.label11 = new System.Windows.Forms.Label();
            this.SubLinkCntComboBox = new System.Windows.Forms.ComboBox();
            this.ConfigButton = new System.Windows.Forms.Button();
            this.TimingConfigButton = new System.Windows.Forms.Button();
            this.MacroListBox = new System.Windows.Forms.ListBox();
            this.UpMacroCmdButton = new System.Windows.Forms.Button();
            this.DownMacroCmdButton = new System.Windows.Forms.Button();
            this.DeleteMacroCmdButton = new System.Windows.Forms.Button();
            this.RenameMacroCmdButton = new System.Windows.Forms.Button();
            this.ClearMacroCmdButton = new System.Windows.Forms.Button();
            this.ButtonTabControl = new BelriTia.CustomTabControl();
            this.CmdPage1 = new System.Windows.Forms.TabPage();
            this.CmdPage2 = new System.Windows.Forms.TabPage();
            this.CmdPage3 = new System.Windows.Forms.TabPage();
            this.CmdPage4 = new System.Windows.Forms.TabPage();
            this.PGRunningLabel = new System.Windows.Forms.Label();
            this.HSBitRateLabel = new System.Windows.Forms.Label();
            this.DataLabel = new System.Windows.Forms.Label();
            this.ContentionLabel = new System.Windows.Forms.Label();
            this.DUTRespLabel = new System.Windows.Forms.Label();
            this.ViewDUTResponseButton = new System.Windows.Forms.Button();
            this.DUTResp2Label = new System.Windows.Forms.Label();
            this.ResetStatusButton = new System.Windows.Forms.Button();
            this.GetDUTRespButton = new System.Windows.Forms.Button();
            this.TrigEvtButton = new System.Windows.Forms.Button();
            this.HostEvtButton = new System.Windows.Forms.Button();
            this.CtlTabControl.SuspendLayout();
            this.ConfigPage.SuspendLayout();
            this.MacroPage.SuspendLayout();
            this.ButtonTabControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 21);
            this.label1.Text = "Pkt Type";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // PktTypeCombo
            // 
            this.PktTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PktTypeCombo.Location = new System.Drawing.Point(92, 8);
            this.PktTypeCombo.Name = "PktTypeCombo";
            this.PktTypeCombo.Size = new System.Drawing.Size(200, 21);
            this.PktTypeCombo.TabIndex = 0;
            this.PktTypeCombo.SelectedIndexChanged += new System.EventHandler(this.PktTypeCombo_SelectedIndexChanged);
            // 
            // MacroStatusLabel
            // 
            this.MacroStatusLabel.AutoSize = true;
            this.MacroStatusLabel.Location = new System.Drawing.Point(298, 12);
            this.MacroStatusLabel.Name = "MacroStatusLabel";
            this.MacroStatusLabel.Size = new System.Drawing.Size(80, 13);
            this.MacroStatusLabel.Text = "MACRO";
            this.MacroStatusLabel.Visible = false;
            // 
            // CmdNameLabel
            // 
            this.CmdNameLabel.AutoSize = true;
            this.CmdNameLabel.Location = new System.Drawing.Point(34, 40);
            this.CmdNameLabel.Name = "CmdNameLabel";
            this.CmdNameLabel.Size = new System.Drawing.Size(55, 13);
            this.CmdNameLabel.Text = "Cmd Name";
            // 
            // CmdNameCombo
            // 
            this.CmdNameCombo.Location = new System.Drawing.Point(92, 36);
            this.CmdNameCombo.Name = "CmdNameCombo";
            this.CmdNameCombo.Size = new System.Drawing.Size(200, 21);
            this.CmdNameCombo.TabIndex = 1;
            this.CmdNameCombo.SelectedIndexChanged += new System.EventHandler(this.CmdNameCombo_SelectedIndexChanged);
            this.CmdNameCombo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.CmdNameCombo_KeyPress);
            // 
            // EditCmdListButton
            // 
            this.EditCmdListButton.Location = new System.Drawing.Point(296, 35);
            this.EditCmdListButton.Name = "EditCmdListButton";
            this.EditCmdListButton.Size = new System.Drawing.Size(26, 23);
            this.EditCmdListButton.TabIndex = 2;
            this.EditCmdListButton.Text = "...";
            this.EditCmdListButton.Click += new System.EventHandler(this.EditCmdListButton_Click);
            // 
            // SaveButton
            // 
            this.SaveButton.Location = new System.Drawing.Point(326, 35);
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Size = new System.Drawing.Size(50, 23);
            this.SaveButton.TabIndex = 3;
            this.SaveButton.Text = "Save";
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // CmdModifiedLabel
            // 
            this.CmdModifiedLabel.AutoSize = true;
            this.CmdModifiedLabel.Location = new System.Drawing.Point(92, 60);
            this.CmdModifiedLabel.Name = "CmdModifiedLabel";
            this.CmdModifiedLabel.Size = new System.Drawing.Size(0, 13);
            this.CmdModifiedLabel.Text = "";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 78);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(80, 21);
            this.label2.Text = "DCS Cmd";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // DCSCmdCombo
            // 
            this.DCSCmdCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DCSCmdCombo.Location = new System.Drawing.Point(92, 78);
            this.DCSCmdCombo.Name = "DCSCmdCombo";
            this.DCSCmdCombo.Size = new System.Drawing.Size(200, 21);
            this.DCSCmdCombo.TabIndex = 4;
            this.DCSCmdCombo.SelectedIndexChanged += new System.EventHandler(this.DCSCmdCombo_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 104);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(80, 21);
            this.label3.Text = "BTA";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // BTACombo
            // 
            this.BTACombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.BTACombo.Location = new System.Drawing.Point(92, 104);
            this.BTACombo.Name = "BTACombo";
            this.BTACombo.Size = new System.Drawing.Size(60, 21);
            this.BTACombo.TabIndex = 5;
            this.BTACombo.SelectedIndexChanged += new System.EventHandler(this.BTACombo_SelectedIndexChanged);
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(156, 104);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(44, 21);
            this.label10.Text = "Mode";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // CmdDTModeCombo
            // 
            this.CmdDTModeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CmdDTModeCombo.Location = new System.Drawing.Point(204, 104);
            this.CmdDTModeCombo.Name = "CmdDTModeCombo";
            this.CmdDTModeCombo.Size = new System.Drawing.Size(88, 21);
            this.CmdDTModeCombo.TabIndex = 6;
            this.CmdDTModeCombo.SelectedIndexChanged += new System.EventHandler(this.DTModeCombo_SelectedIndexChanged);
            // 
            // ArgLabel1
            // 
            this.ArgLabel1.Location = new System.Drawing.Point(8, 132);
            this.ArgLabel1.Name = "ArgLabel1";
            this.ArgLabel1.Size = new System.Drawing.Size(180, 20);
            this.ArgLabel1.Text = "Arg 1";
            this.ArgLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Arg1TextBox
            // 
            this.Arg1TextBox.Location = new System.Drawing.Point(192, 132);
            this.Arg1TextBox.Name = "Arg1TextBox";
            this.Arg1TextBox.Size = new System.Drawing.Size(180, 20);
            this.Arg1TextBox.TabIndex = 7;
            // 
            // Arg1CheckBox
            // 
            this.Arg1CheckBox.Location = new System.Drawing.Point(352, 134);
            this.Arg1CheckBox.Name = "Arg1CheckBox";
            this.Arg1CheckBox.Size = new System.Drawing.Size(16, 16);
            this.Arg1CheckBox.TabIndex = 8;
            // 
            // ArgLabel2
            // 
            this.ArgLabel2.Location = new System.Drawing.Point(8, 156);
            this.ArgLabel2.Name = "ArgLabel2";
            this.ArgLabel2.Size = new System.Drawing.Size(180, 20);
            this.ArgLabel2.Text = "Arg 2";
            this.ArgLabel2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Arg2TextBox
            // 
            this.Arg2TextBox.Location = new System.Drawing.Point(192, 156);
            this.Arg2TextBox.Name = "Arg2TextBox";
            this.Arg2TextBox.Size = new System.Drawing.Size(180, 20);
            this.Arg2TextBox.TabIndex = 9;
            // 
            // Arg2CheckBox
            // 
            this.Arg2CheckBox.Location = new System.Drawing.Point(352, 158);
            this.Arg2CheckBox.Name = "Arg2CheckBox";
            this.Arg2CheckBox.Size = new System.Drawing.Size(16, 16);
            this.Arg2CheckBox.TabIndex = 10;
            // 
            // ArgLabel3
            // 
            this.ArgLabel3.Location = new System.Drawing.Point(8, 180);
            this.ArgLabel3.Name = "ArgLabel3";
            this.ArgLabel3.Size = new System.Drawing.Size(180, 20);
            this.ArgLabel3.Text = "Arg 3";
            this.ArgLabel3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Arg3TextBox
            // 
            this.Arg3TextBox.Location = new System.Drawing.Point(192, 180);
            this.Arg3TextBox.Name = "Arg3TextBox";
            this.Arg3TextBox.Size = new System.Drawing.Size(180, 20);
            this.Arg3TextBox.TabIndex = 11;
            // 
            // Arg3CheckBox
            // 
            this.Arg3CheckBox.Location = new System.Drawing.Point(352, 182);
            this.Arg3CheckBox.Name = "Arg3CheckBox";
            this.Arg3CheckBox.Size = new System.Drawing.Size(16, 16);
            this.Arg3CheckBox.TabIndex = 12;
            // 
            // ArgLabel4
            // 
            this.ArgLabel4.Location = new System.Drawing.Point(8, 204);
            this.ArgLabel4.Name = "ArgLabel4";
            this.ArgLabel4.Size = new System.Drawing.Size(180, 20);
            this.ArgLabel4.Text = "Arg 4";
            this.ArgLabel4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Arg4TextBox
            // 
            this.Arg4TextBox.Location = new System.Drawing.Point(192, 204);
            this.Arg4TextBox.Name = "Arg4TextBox";
            this.Arg4TextBox.Size = new System.Drawing.Size(180, 20);
            this.Arg4TextBox.TabIndex = 13;
            // 
            // Arg4CheckBox
            // 
            this.Arg4CheckBox.Location = new System.Drawing.Point(352, 206);
            this.Arg4CheckBox.Name = "Arg4CheckBox";
            this.Arg4CheckBox.Size = new System.Drawing.Size(16, 16);
            this.Arg4CheckBox.TabIndex = 14;
            // 
            // ArgLabel5
            // 
            this.ArgLabel5.Location = new System.Drawing.Point(8, 228);
            this.ArgLabel5.Name = "ArgLabel5";
            this.ArgLabel5.Size = new System.Drawing.Size(180, 20);
            this.ArgLabel5.Text = "Arg 5";
            this.ArgLabel5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Arg5TextBox
            // 
            this.Arg5TextBox.Location = new System.Drawing.Point(192, 228);
            this.Arg5TextBox.Name = "Arg5TextBox";
            this.Arg5TextBox.Size = new System.Drawing.Size(180, 20);
            this.Arg5TextBox.TabIndex = 15;
            // 
            // Arg5CheckBox
            // 
            this.Arg5CheckBox.Location = new System.Drawing.Point(352, 230);
            this.Arg5CheckBox.Name = "Arg5CheckBox";
            this.Arg5CheckBox.Size = new System.Drawing.Size(16, 16);
            this.Arg5CheckBox.TabIndex = 16;
            // 
            // ArgLabel6
            // 
            this.ArgLabel6.Location = new System.Drawing.Point(8, 252);
            this.ArgLabel6.Name = "ArgLabel6";
            this.ArgLabel6.Size = new System.Drawing.Size(180, 20);
            this.ArgLabel6.Text = "Arg 6";
            this.ArgLabel6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Arg6TextBox
            // 
            this.Arg6TextBox.Location = new System.Drawing.Point(192, 252);
            this.Arg6TextBox.Name = "Arg6TextBox";
            this.Arg6TextBox.Size = new System.Drawing.Size(180, 20);
            this.Arg6TextBox.TabIndex = 17;
            // 
            // Arg6CheckBox
            // 
            this.Arg6CheckBox.Location = new System.Drawing.Point(352, 254);
            this.Arg6CheckBox.Name = "Arg6CheckBox";
            this.Arg6CheckBox.Size = new System.Drawing.Size(16, 16);
            this.Arg6CheckBox.TabIndex = 18;
            // 
            // ArgLabel7
            // 
            this.ArgLabel7.Location = new System.Drawing.Point(8, 276);
            this.ArgLabel7.Name = "ArgLabel7";
            this.ArgLabel7.Size = new System.Drawing.Size(180, 20);
            this.ArgLabel7.Text = "Arg 7";
            this.ArgLabel7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Arg7TextBox
            // 
            this.Arg7TextBox.Location = new System.Drawing.Point(192, 276);
            this.Arg7TextBox.Name = "Arg7TextBox";
            this.Arg7TextBox.Size = new System.Drawing.Size(180, 20);
            this.Arg7TextBox.TabIndex = 19;
            // 
            // Arg7CheckBox
            // 
            this.Arg7CheckBox.Location = new System.Drawing.Point(352, 278);
            this.Arg7CheckBox.Name = "Arg7CheckBox";
            this.Arg7CheckBox.Size = new System.Drawing.Size(16, 16);
            this.Arg7CheckBox.TabIndex = 20;
            // 
            // ArgLabel8
            // 
            this.ArgLabel8.Location = new System.Drawing.Point(8, 300);
            this.ArgLabel8.Name = "ArgLabel8";
            this.ArgLabel8.Size = new System.Drawing.Size(180, 20);
            this.ArgLabel8.Text = "Arg 8";
            this.ArgLabel8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Arg8TextBox
            // 
            this.Arg8TextBox.Location = new System.Drawing.Point(192, 300);
            this.Arg8TextBox.Name = "Arg8TextBox";
            this.Arg8TextBox.Size = new System.Drawing.Size(180, 20);
            this.Arg8TextBox.TabIndex = 21;
            // 
            // Arg8CheckBox
            // 
            this.Arg8CheckBox.Location = new System.Drawing.Point(352, 302);
            this.Arg8CheckBox.Name = "Arg8CheckBox";
            this.Arg8CheckBox.Size = new System.Drawing.Size(16, 16);
            this.Arg8CheckBox.TabIndex = 22;
            // 
            // ArgLabel9
            // 
            this.ArgLabel9.Location = new System.Drawing.Point(8, 324);
            this.ArgLabel9.Name = "ArgLabel9";
            this.ArgLabel9.Size = new System.Drawing.Size(180, 20);
            this.ArgLabel9.Text = "Arg 9";
            this.ArgLabel9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Arg9TextBox
            // 
            this.Arg9TextBox.Location = new System.Drawing.Point(192, 324);
            this.Arg9TextBox.Name = "Arg9TextBox";
            this.Arg9TextBox.Size = new System.Drawing.Size(180, 20);
            this.Arg9TextBox.TabIndex = 23;
            // 
            // Arg9CheckBox
            // 
            this.Arg9CheckBox.Location = new System.Drawing.Point(352, 326);
            this.Arg9CheckBox.Name = "Arg9CheckBox";
            this.Arg9CheckBox.Size = new System.Drawing.Size(16, 16);
            this.Arg9CheckBox.TabIndex = 24;
            // 
            // ArgLabel10
            // 
            this.ArgLabel10.Location = new System.Drawing.Point(8, 348);
            this.ArgLabel10.Name = "ArgLabel10";
            this.ArgLabel10.Size = new System.Drawing.Size(180, 20);
            this.ArgLabel10.Text = "Arg 10";
            this.ArgLabel10.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // Arg10TextBox
            // 
            this.Arg10TextBox.Location = new System.Drawing.Point(192, 348);
            this.Arg10TextBox.Name = "Arg10TextBox";
            this.Arg10TextBox.Size = new System.Drawing.Size(180, 20);
            this.Arg10TextBox.TabIndex = 25;
            // 
            // Arg10CheckBox
            // 
            this.Arg10CheckBox.Location = new System.Drawing.Point(352, 350);
            this.Arg10CheckBox.Name = "Arg10CheckBox";
            this.Arg10CheckBox.Size = new System.Drawing.Size(16, 16);
            this.Arg10CheckBox.TabIndex = 26;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(8, 376);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(40, 21);
            this.label4.Text = "File";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // FileNameTextBox
            // 
            this.FileNameTextBox.Location = new System.Drawing.Point(52, 376);
            this.FileNameTextBox.Name = "FileNameTextBox";
            this.FileNameTextBox.Size = new System.Drawing.Size(260, 20);
            this.FileNameTextBox.TabIndex = 27;
            // 
            // BrowseButton
            // 
            this.BrowseButton.Location = new System.Drawing.Point(316, 374);
            this.BrowseButton.Name = "BrowseButton";
            this.BrowseButton.Size = new System.Drawing.Size(60, 23);
            this.BrowseButton.TabIndex = 28;
            this.BrowseButton.Text = "Browse";
            this.BrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // SendButton
            // 
            this.SendButton.Location = new System.Drawing.Point(8, 406);
            this.SendButton.Name = "SendButton";
            this.SendButton.Size = new System.Drawing.Size(90, 30);
            this.SendButton.TabIndex = 29;
            this.SendButton.Text = "Send";
            this.SendButton.Click += new System.EventHandler(this.SendButton_Click);
            // 
            // RestartButton
            // 
            this.RestartButton.Location = new System.Drawing.Point(102, 406);
            this.RestartButton.Name = "RestartButton";
            this.RestartButton.Size = new System.Drawing.Size(90, 30);
            this.RestartButton.TabIndex = 30;
            this.RestartButton.Text = "Restart";
            this.RestartButton.Click += new System.EventHandler(this.RestartButton_Click);
            // 
            // StopPGButton
            // 
            this.StopPGButton.Location = new System.Drawing.Point(196, 406);
            this.StopPGButton.Name = "StopPGButton";
            this.StopPGButton.Size = new System.Drawing.Size(90, 30);
            this.StopPGButton.TabIndex = 31;
            this.StopPGButton.Text = "Stop PG";
            this.StopPGButton.Click += new System.EventHandler(this.PGAbortButton_Click);
            // 
            // MacroButton
            // 
            this.MacroButton.Location = new System.Drawing.Point(290, 406);
            this.MacroButton.Name = "MacroButton";
            this.MacroButton.Size = new System.Drawing.Size(86, 30);
            this.MacroButton.TabIndex = 32;
            this.MacroButton.Text = "Start Macro";
            this.MacroButton.Click += new System.EventHandler(this.MacroButton_Click);
            // 
            // CtlTabControl
            // 
            this.CtlTabControl.Controls.Add(this.ConfigPage);
            this.CtlTabControl.Controls.Add(this.MacroPage);
            this.CtlTabControl.Location = new System.Drawing.Point(8, 444);
            this.CtlTabControl.Name = "CtlTabControl";
            this.CtlTabControl.SelectedIndex = 0;
            this.CtlTabControl.Size = new System.Drawing.Size(380, 112);
            this.CtlTabControl.TabIndex = 33;
            // 
            // ConfigPage
            // 
            this.ConfigPage.Controls.Add(this.TimingConfigButton);
            this.ConfigPage.Controls.Add(this.ConfigButton);
            this.ConfigPage.Controls.Add(this.SubLinkCntComboBox);
            this.ConfigPage.Controls.Add(this.label11);
            this.ConfigPage.Controls.Add(this.LaneCntComboBox);
            this.ConfigPage.Controls.Add(this.label8);
            this.ConfigPage.Controls.Add(this.DTModeComboBox);
            this.ConfigPage.Controls.Add(this.label7);
            this.ConfigPage.Controls.Add(this.LPFreqTextBox);
            this.ConfigPage.Controls.Add(this.label6);
            this.ConfigPage.Controls.Add(this.HSBitRateTextBox);
            this.ConfigPage.Controls.Add(this.label5);
            this.ConfigPage.Location = new System.Drawing.Point(4, 24);
            this.ConfigPage.Name = "ConfigPage";
            this.ConfigPage.Size = new System.Drawing.Size(372, 84);
            this.ConfigPage.TabIndex = 34;
            this.ConfigPage.Text = "Link";
            // 
            // MacroPage
            // 
            this.MacroPage.Controls.Add(this.ClearMacroCmdButton);
            this.MacroPage.Controls.Add(this.RenameMacroCmdButton);
            this.MacroPage.Controls.Add(this.DeleteMacroCmdButton);
            this.MacroPage.Controls.Add(this.DownMacroCmdButton);
            this.MacroPage.Controls.Add(this.UpMacroCmdButton);
            this.MacroPage.Controls.Add(this.MacroListBox);
            this.MacroPage.Location = new System.Drawing.Point(4, 24);
            this.MacroPage.Name = "MacroPage";
            this.MacroPage.Size = new System.Drawing.Size(372, 84);
            this.MacroPage.TabIndex = 35;
            this.MacroPage.Text = "Macro";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(4, 6);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(110, 20);
            this.label5.Text = "HS Bit Rate (Mbps)";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // HSBitRateTextBox
            // 
            this.HSBitRateTextBox.Location = new System.Drawing.Point(118, 6);
            this.HSBitRateTextBox.Name = "HSBitRateTextBox";
            this.HSBitRateTextBox.Size = new System.Drawing.Size(70, 20);
            this.HSBitRateTextBox.TabIndex = 36;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(194, 6);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(90, 20);
            this.label6.Text = "LP Freq (MHz)";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LPFreqTextBox
            // 
            this.LPFreqTextBox.Location = new System.Drawing.Point(288, 6);
            this.LPFreqTextBox.Name = "LPFreqTextBox";
            this.LPFreqTextBox.Size = new System.Drawing.Size(70, 20);
            this.LPFreqTextBox.TabIndex = 37;
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(4, 32);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(60, 21);
            this.label7.Text = "Data Mode";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // DTModeComboBox
            // 
            this.DTModeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.DTModeComboBox.Items.AddRange(new object[] {
            "LP",
            "HS"});
            this.DTModeComboBox.Location = new System.Drawing.Point(68, 32);
            this.DTModeComboBox.Name = "DTModeComboBox";
            this.DTModeComboBox.Size = new System.Drawing.Size(50, 21);
            this.DTModeComboBox.TabIndex = 38;
            this.DTModeComboBox.SelectedIndexChanged += new System.EventHandler(this.DTModeComboBox_SelectedIndexChanged);
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(124, 32);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(40, 21);
            this.label8.Text = "Lanes";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LaneCntComboBox
            // 
            this.LaneCntComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.LaneCntComboBox.Location = new System.Drawing.Point(168, 32);
            this.LaneCntComboBox.Name = "LaneCntComboBox";
            this.LaneCntComboBox.Size = new System.Drawing.Size(40, 21);
            this.LaneCntComboBox.TabIndex = 39;
            this.LaneCntComboBox.SelectedIndexChanged += new System.EventHandler(this.LaneCntComboBox_SelectedIndexChanged);
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(214, 32);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(55, 21);
            this.label11.Text = "Sub-links";
            this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // SubLinkCntComboBox
            // 
            this.SubLinkCntComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SubLinkCntComboBox.Location = new System.Drawing.Point(273, 32);
            this.SubLinkCntComboBox.Name = "SubLinkCntComboBox";
            this.SubLinkCntComboBox.Size = new System.Drawing.Size(40, 21);
            this.SubLinkCntComboBox.TabIndex = 40;
            this.SubLinkCntComboBox.SelectedIndexChanged += new System.EventHandler(this.SubLinkCntComboBox_SelectedIndexChanged);
            // 
            // ConfigButton
            // 
            this.ConfigButton.Location = new System.Drawing.Point(4, 58);
            this.ConfigButton.Name = "ConfigButton";
            this.ConfigButton.Size = new System.Drawing.Size(110, 23);
            this.ConfigButton.TabIndex = 41;
            this.ConfigButton.Text = "HW Config...";
            this.ConfigButton.Click += new System.EventHandler(this.ConfigButton_Click);
            // 
            // TimingConfigButton
            // 
            this.TimingConfigButton.Location = new System.Drawing.Point(118, 58);
            this.TimingConfigButton.Name = "TimingConfigButton";
            this.TimingConfigButton.Size = new System.Drawing.Size(110, 23);
            this.TimingConfigButton.TabIndex = 42;
            this.TimingConfigButton.Text = "Timing Config...";
            this.TimingConfigButton.Click += new System.EventHandler(this.TimingConfigButton_Click);
            // 
            // MacroListBox
            // 
            this.MacroListBox.IntegralHeight = false;
            this.MacroListBox.Location = new System.Drawing.Point(4, 4);
            this.MacroListBox.Name = "MacroListBox";
            this.MacroListBox.Size = new System.Drawing.Size(270, 76);
            this.MacroListBox.TabIndex = 43;
            this.MacroListBox.SelectedIndexChanged += new System.EventHandler(this.MacroListBox_SelectedIndexChanged);
            // 
            // UpMacroCmdButton
            // 
            this.UpMacroCmdButton.Location = new System.Drawing.Point(280, 4);
            this.UpMacroCmdButton.Name = "UpMacroCmdButton";
            this.UpMacroCmdButton.Size = new System.Drawing.Size(42, 23);
            this.UpMacroCmdButton.TabIndex = 44;
            this.UpMacroCmdButton.Text = "Up";
            this.UpMacroCmdButton.Click += new System.EventHandler(this.UpMacroCmdButton_Click);
            // 
            // DownMacroCmdButton
            // 
            this.DownMacroCmdButton.Location = new System.Drawing.Point(326, 4);
            this.DownMacroCmdButton.Name = "DownMacroCmdButton";
            this.DownMacroCmdButton.Size = new System.Drawing.Size(42, 23);
            this.DownMacroCmdButton.TabIndex = 45;
            this.DownMacroCmdButton.Text = "Down";
            this.DownMacroCmdButton.Click += new System.EventHandler(this.DownMacroCmdButton_Click);
            // 
            // DeleteMacroCmdButton
            // 
            this.DeleteMacroCmdButton.Location = new System.Drawing.Point(280, 30);
            this.DeleteMacroCmdButton.Name = "DeleteMacroCmdButton";
            this.DeleteMacroCmdButton.Size = new System.Drawing.Size(42, 23);
            this.DeleteMacroCmdButton.TabIndex = 46;
            this.DeleteMacroCmdButton.Text = "Del";
            this.DeleteMacroCmdButton.Click += new System.EventHandler(this.DeleteMacroCmdButton_Click);
            // 
            // RenameMacroCmdButton
            // 
            this.RenameMacroCmdButton.Location = new System.Drawing.Point(326, 30);
            this.RenameMacroCmdButton.Name = "RenameMacroCmdButton";
            this.RenameMacroCmdButton.Size = new System.Drawing.Size(42, 23);
            this.RenameMacroCmdButton.TabIndex = 47;
            this.RenameMacroCmdButton.Text = "Ren";
            this.RenameMacroCmdButton.Click += new System.EventHandler(this.RenameMacroCmdButton_Click);
            // 
            // ClearMacroCmdButton
            // 
            this.ClearMacroCmdButton.Location = new System.Drawing.Point(280, 56);
            this.ClearMacroCmdButton.Name = "ClearMacroCmdButton";
            this.ClearMacroCmdButton.Size = new System.Drawing.Size(88, 23);
            this.ClearMacroCmdButton.TabIndex = 48;
            this.ClearMacroCmdButton.Text = "Clear";
            this.ClearMacroCmdButton.Click += new System.EventHandler(this.ClearMacroCmdButton_Click);
            // 
            // ButtonTabControl
            // 
            this.ButtonTabControl.Controls.Add(this.CmdPage1);
            this.ButtonTabControl.Controls.Add(this.CmdPage2);
            this.ButtonTabControl.Controls.Add(this.CmdPage3);
            this.ButtonTabControl.Controls.Add(this.CmdPage4);
            this.ButtonTabControl.Location = new System.Drawing.Point(400, 8);
            this.ButtonTabControl.Name = "ButtonTabControl";
            this.ButtonTabControl.SelectedIndex = 0;
            this.ButtonTabControl.Size = new System.Drawing.Size(382, 478);
            this.ButtonTabControl.TabIndex = 49;
            // 
            // CmdPage1
            // 
            this.CmdPage1.Location = new System.Drawing.Point(4, 24);
            this.CmdPage1.Name = "CmdPage1";
            this.CmdPage1.Size = new System.Drawing.Size(374, 450);
            this.CmdPage1.TabIndex = 50;
            this.CmdPage1.Text = "Page 1";
            // 
            // CmdPage2
            // 
            this.CmdPage2.Location = new System.Drawing.Point(4, 24);
            this.CmdPage2.Name = "CmdPage2";
            this.CmdPage2.Size = new System.Drawing.Size(374, 450);
            this.CmdPage2.TabIndex = 51;
            this.CmdPage2.Text = "Page 2";
            // 
            // CmdPage3
            // 
            this.CmdPage3.Location = new System.Drawing.Point(4, 24);
            this.CmdPage3.Name = "CmdPage3";
            this.CmdPage3.Size = new System.Drawing.Size(374, 450);
            this.CmdPage3.TabIndex = 52;
            this.CmdPage3.Text = "Page 3";
            // 
            // CmdPage4
            // 
            this.CmdPage4.Location = new System.Drawing.Point(4, 24);
            this.CmdPage4.Name = "CmdPage4";
            this.CmdPage4.Size = new System.Drawing.Size(374, 450);
            this.CmdPage4.TabIndex = 53;
            this.CmdPage4.Text = "Page 4";
            // 
            // PGRunningLabel
            // 
            this.PGRunningLabel.AutoSize = true;
            this.PGRunningLabel.Location = new System.Drawing.Point(400, 494);
            this.PGRunningLabel.Name = "PGRunningLabel";
            this.PGRunningLabel.Size = new System.Drawing.Size(50, 13);
            this.PGRunningLabel.Text = "PG: ---";
            // 
            // HSBitRateLabel
            // 
            this.HSBitRateLabel.AutoSize = true;
            this.HSBitRateLabel.Location = new System.Drawing.Point(600, 494);
            this.HSBitRateLabel.Name = "HSBitRateLabel";
            this.HSBitRateLabel.Size = new System.Drawing.Size(90, 13);
            this.HSBitRateLabel.Text = "HS Sym Rate: ---";
            // 
            // DataLabel
            // 
            this.DataLabel.AutoSize = true;
            this.DataLabel.Location = new System.Drawing.Point(400, 514);
            this.DataLabel.Name = "DataLabel";
            this.DataLabel.Size = new System.Drawing.Size(50, 13);
            this.DataLabel.Text = "Data: --";
            // 
            // ContentionLabel
            // 
            this.ContentionLabel.AutoSize = true;
            this.ContentionLabel.Location = new System.Drawing.Point(600, 514);
            this.ContentionLabel.Name = "ContentionLabel";
            this.ContentionLabel.Size = new System.Drawing.Size(90, 13);
            this.ContentionLabel.Text = "Contention: ---";
            // 
            // DUTRespLabel
            // 
            this.DUTRespLabel.AutoSize = true;
            this.DUTRespLabel.Location = new System.Drawing.Point(400, 534);
            this.DUTRespLabel.Name = "DUTRespLabel";
            this.DUTRespLabel.Size = new System.Drawing.Size(80, 13);
            this.DUTRespLabel.Text = "DUT Resp: ---";
            // 
            // ViewDUTResponseButton
            // 
            this.ViewDUTResponseButton.Location = new System.Drawing.Point(482, 530);
            this.ViewDUTResponseButton.Name = "ViewDUTResponseButton";
            this.ViewDUTResponseButton.Size = new System.Drawing.Size(30, 20);
            this.ViewDUTResponseButton.TabIndex = 54;
            this.ViewDUTResponseButton.Text = "...";
            this.ViewDUTResponseButton.Visible = false;
            this.ViewDUTResponseButton.Click += new System.EventHandler(this.ViewDUTResponseButton_Click);
            // 
            // DUTResp2Label
            // 
            this.DUTResp2Label.AutoSize = true;
            this.DUTResp2Label.Location = new System.Drawing.Point(400, 552);
            this.DUTResp2Label.Name = "DUTResp2Label";
            this.DUTResp2Label.Size = new System.Drawing.Size(0, 13);
            this.DUTResp2Label.Text = "";
            // 
            // ResetStatusButton
            // 
            this.ResetStatusButton.Location = new System.Drawing.Point(400, 580);
            this.ResetStatusButton.Name = "ResetStatusButton";
            this.ResetStatusButton.Size = new System.Drawing.Size(92, 30);
            this.ResetStatusButton.TabIndex = 55;
            this.ResetStatusButton.Text = "Reset Status";
            this.ResetStatusButton.Click += new System.EventHandler(this.StatusResetButton_Click);
            // 
            // GetDUTRespButton
            // 
            this.GetDUTRespButton.Location = new System.Drawing.Point(496, 580);
            this.GetDUTRespButton.Name = "GetDUTRespButton";
            this.GetDUTRespButton.Size = new System.Drawing.Size(92, 30);
            this.GetDUTRespButton.TabIndex = 56;
            this.GetDUTRespButton.Text = "Get DUT Resp";
            this.GetDUTRespButton.Click += new System.EventHandler(this.GetDUTRespButton_Click);
            // 
            // TrigEvtButton
            // 
            this.TrigEvtButton.Location = new System.Drawing.Point(592, 580);
            this.TrigEvtButton.Name = "TrigEvtButton";
            this.TrigEvtButton.Size = new System.Drawing.Size(92, 30);
            this.TrigEvtButton.TabIndex = 57;
            this.TrigEvtButton.Text = "Trig Evt";
            this.TrigEvtButton.Click += new System.EventHandler(this.TrigEvtButton_Click);
            // 
            // HostEvtButton
            // 
            this.HostEvtButton.Location = new System.Drawing.Point(688, 580);
            this.HostEvtButton.Name = "HostEvtButton";
            this.HostEvtButton.Size = new System.Drawing.Size(92, 30);
            this.HostEvtButton.TabIndex = 58;
            this.HostEvtButton.Text = "Host Evt";
            this.HostEvtButton.Click += new System.EventHandler(this.HostEvtButton_Click);
            // 
            // CPhyGenForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(790, 644);
            this.ControlBox = false;
            this.Controls.Add(this.HostEvtButton);
            this.Controls.Add(this.TrigEvtButton);
            this.Controls.Add(this.GetDUTRespButton);
            this.Controls.Add(this.ResetStatusButton);
            this.Controls.Add(this.DUTResp2Label);
            this.Controls.Add(this.ViewDUTResponseButton);
            this.Controls.Add(this.DUTRespLabel);
            this.Controls.Add(this.ContentionLabel);
            this.Controls.Add(this.DataLabel);
            this.Controls.Add(this.HSBitRateLabel);
            this.Controls.Add(this.PGRunningLabel);
            this.Controls.Add(this.ButtonTabControl);
            this.Controls.Add(this.CtlTabControl);
            this.Controls.Add(this.MacroButton);
            this.Controls.Add(this.StopPGButton);
            this.Controls.Add(this.RestartButton);
            this.Controls.Add(this.SendButton);
            this.Controls.Add(this.BrowseButton);
            this.Controls.Add(this.FileNameTextBox);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.Arg10CheckBox);
            this.Controls.Add(this.Arg10TextBox);
            this.Controls.Add(this.ArgLabel10);
            this.Controls.Add(this.Arg9CheckBox);
            this.Controls.Add(this.Arg9TextBox);
            this.Controls.Add(this.ArgLabel9);
            this.Controls.Add(this.Arg8CheckBox);
            this.Controls.Add(this.Arg8TextBox);
            this.Controls.Add(this.ArgLabel8);
            this.Controls.Add(this.Arg7CheckBox);
            this.Controls.Add(this.Arg7TextBox);
            this.Controls.Add(this.ArgLabel7);
            this.Controls.Add(this.Arg6CheckBox);
            this.Controls.Add(this.Arg6TextBox);
            this.Controls.Add(this.ArgLabel6);
            this.Controls.Add(this.Arg5CheckBox);
            this.Controls.Add(this.Arg5TextBox);
            this.Controls.Add(this.ArgLabel5);
            this.Controls.Add(this.Arg4CheckBox);
            this.Controls.Add(this.Arg4TextBox);
            this.Controls.Add(this.ArgLabel4);
            this.Controls.Add(this.Arg3CheckBox);
            this.Controls.Add(this.Arg3TextBox);
            this.Controls.Add(this.ArgLabel3);
            this.Controls.Add(this.Arg2CheckBox);
            this.Controls.Add(this.Arg2TextBox);
            this.Controls.Add(this.ArgLabel2);
            this.Controls.Add(this.Arg1CheckBox);
            this.Controls.Add(this.Arg1TextBox);
            this.Controls.Add(this.ArgLabel1);
            this.Controls.Add(this.CmdDTModeCombo);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.BTACombo);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.DCSCmdCombo);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.CmdModifiedLabel);
            this.Controls.Add(this.SaveButton);
            this.Controls.Add(this.EditCmdListButton);
            this.Controls.Add(this.CmdNameCombo);
            this.Controls.Add(this.CmdNameLabel);
            this.Controls.Add(this.MacroStatusLabel);
            this.Controls.Add(this.PktTypeCombo);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "CPhyGenForm";
            this.Text = "CPhyGen";
            this.Resize += new System.EventHandler(this.aPGRemoteForm_Resize);
            this.CtlTabControl.ResumeLayout(false);
            this.ConfigPage.ResumeLayout(false);
            this.ConfigPage.PerformLayout();
            this.MacroPage.ResumeLayout(false);
            this.ButtonTabControl.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
