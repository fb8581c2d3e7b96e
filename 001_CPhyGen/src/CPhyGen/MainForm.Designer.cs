namespace CPhyGen
{
partial class MainForm
{
  // Required designer variable.
  private System.ComponentModel.IContainer components = null;

  // Clean up any resources being used.
  protected override void Dispose(bool disposing)
  {
    if (disposing && (components != null))
    {
      components.Dispose();
    }
    base.Dispose(disposing);
  }

  #region Windows Forms Designer generated code
  private void InitializeComponent()
  {
    System.ComponentModel.ComponentResourceManager resources =
      new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
    this.mainStatus = new System.Windows.Forms.StatusStrip();
    this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
    this.recordingLabel = new System.Windows.Forms.ToolStripStatusLabel();
    this.devLabel = new System.Windows.Forms.ToolStripStatusLabel();
    this.versionLabel = new System.Windows.Forms.ToolStripStatusLabel();
    this.PELNOFENLabel = new System.Windows.Forms.ToolStripStatusLabel();
    this.mainMenuStrip = new System.Windows.Forms.MenuStrip();
    this.fileMenu = new System.Windows.Forms.ToolStripMenuItem();
    this.fileOpenMenu = new System.Windows.Forms.ToolStripMenuItem();
    this.fileSaveMenu = new System.Windows.Forms.ToolStripMenuItem();
    this.fileSaveAsMenu = new System.Windows.Forms.ToolStripMenuItem();
    this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
    this.fileRecentMenu = new System.Windows.Forms.ToolStripMenuItem();
    this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
    this.clearMRUFilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
    this.sendCmdToFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.runScriptToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
    this.fileExitMenu = new System.Windows.Forms.ToolStripMenuItem();
    this.connectMenu = new System.Windows.Forms.ToolStripMenuItem();
    this.connectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.disconnectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
    this.enableRPCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
    this.updateFirmwareToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.standardMenu = new System.Windows.Forms.ToolStripMenuItem();
    this.dSIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.cSIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.genericToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.optionsMenu = new System.Windows.Forms.ToolStripMenuItem();
    this.loopCommandToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.startOnExtEventToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.disableEventTimeoutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.holdLastSymbolTestModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
    this.enableCommandInsertionDuringVideoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.discardDuringInsertionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.enableVideoModeInMacrosToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.sendSinglePacketPerHSBurstToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.allowImageRescalingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripSeparator();
    this.sendPPSWithCompressedVideoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.enableDSIScramblingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.enableEoTPacketsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.encodeRAWFormatAsBayerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.alwaysUsePredictor1ForCompressionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
    this.configureCPhyTimingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.configureWriteMemoryBehaviorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.configureDSCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
    this.gUIOptionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.configureColorOptionsTooLStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.scriptMenu = new System.Windows.Forms.ToolStripMenuItem();
    this.startRecordingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.endRecordingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.writeAllStateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.aboutMenu = new System.Windows.Forms.ToolStripMenuItem();
    this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.helpRPCToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
    this.aboutAboutMenu = new System.Windows.Forms.ToolStripMenuItem();
    this.debugMenu = new System.Windows.Forms.ToolStripMenuItem();
    this.loopInHSonlyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.testDDRMemoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.loadTemporaryFirmwareToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
    this.mainStatus.SuspendLayout();
    this.mainMenuStrip.SuspendLayout();
    this.SuspendLayout();
    // 
    // mainStatus
    // 
    this.mainStatus.GripMargin = new System.Windows.Forms.Padding(4, 2, 4, 2);
    this.mainStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabel,
            this.recordingLabel,
            this.devLabel,
            this.versionLabel,
            this.PELNOFENLabel});
    this.mainStatus.Location = new System.Drawing.Point(0, 631);
    this.mainStatus.Name = "mainStatus";
    this.mainStatus.Size = new System.Drawing.Size(819, 22);
    this.mainStatus.TabIndex = 0;
    this.mainStatus.Text = "statusStrip1";
    // 
    // statusLabel
    // 
    this.statusLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
    this.statusLabel.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
    this.statusLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
    this.statusLabel.Name = "statusLabel";
    this.statusLabel.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
    this.statusLabel.Size = new System.Drawing.Size(508, 17);
    this.statusLabel.Spring = true;
    this.statusLabel.Text = "Status";
    this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
    // 
    // recordingLabel
    // 
    this.recordingLabel.AutoSize = false;
    this.recordingLabel.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left 
                | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right)));
    this.recordingLabel.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
    this.recordingLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
    this.recordingLabel.Name = "recordingLabel";
    this.recordingLabel.Size = new System.Drawing.Size(109, 17);
    this.recordingLabel.Text = "Recording";
    // 
    // devLabel
    // 
    this.devLabel.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left 
                | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right)));
    this.devLabel.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
    this.devLabel.Name = "devLabel";
    this.devLabel.Padding = new System.Windows.Forms.Padding(6, 0, 6, 0);
    this.devLabel.Size = new System.Drawing.Size(55, 17);
    this.devLabel.Text = "Offline";
    // 
    // versionLabel
    // 
    this.versionLabel.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left 
                | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right)));
    this.versionLabel.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
    this.versionLabel.Name = "versionLabel";
    this.versionLabel.Size = new System.Drawing.Size(50, 17);
    this.versionLabel.Text = "Ver. 0.0";
    // 
    // PELNOFENLabel
    // 
    this.PELNOFENLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
    this.PELNOFENLabel.BorderStyle = System.Windows.Forms.Border3DStyle.SunkenOuter;
    this.PELNOFENLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
    this.PELNOFENLabel.Name = "PELNOFENLabel";
    this.PELNOFENLabel.Padding = new System.Windows.Forms.Padding(6, 0, 6, 0);
    this.PELNOFENLabel.Size = new System.Drawing.Size(82, 17);
    this.PELNOFENLabel.Text = "Example Labs";
    // 
    // mainMenuStrip
    // 
    this.mainMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileMenu,
            this.connectMenu,
            this.standardMenu,
            this.optionsMenu,
            this.scriptMenu,
            this.debugMenu,
            this.aboutMenu});
    this.mainMenuStrip.Location = new System.Drawing.Point(0, 0);
    this.mainMenuStrip.Name = "mainMenuStrip";
    this.mainMenuStrip.Size = new System.Drawing.Size(819, 24);
    this.mainMenuStrip.TabIndex = 1;
    this.mainMenuStrip.Text = "menuStrip1";
    // 
    // fileMenu
    // 
    this.fileMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileOpenMenu,
            this.fileSaveMenu,
            this.fileSaveAsMenu,
            this.toolStripSeparator1,
            this.fileRecentMenu,
            this.toolStripSeparator2,
            this.clearMRUFilesToolStripMenuItem,
            this.toolStripMenuItem2,
            this.sendCmdToFileToolStripMenuItem,
            this.runScriptToolStripMenuItem,
            this.toolStripMenuItem3,
            this.fileExitMenu});
    this.fileMenu.Name = "fileMenu";
    this.fileMenu.Size = new System.Drawing.Size(35, 20);
    this.fileMenu.Text = "File";
    this.fileMenu.DropDownOpening += new System.EventHandler(this.fileMenu_DropDownOpening);
    // 
    // fileOpenMenu
    // 
    this.fileOpenMenu.Name = "fileOpenMenu";
    this.fileOpenMenu.Size = new System.Drawing.Size(174, 22);
    this.fileOpenMenu.Text = "Load...";
    this.fileOpenMenu.Click += new System.EventHandler(this.fileOpenCfgMenu_Click);
    // 
    // fileSaveMenu
    // 
    this.fileSaveMenu.Name = "fileSaveMenu";
    this.fileSaveMenu.Size = new System.Drawing.Size(174, 22);
    this.fileSaveMenu.Text = "Save Cfg";
    this.fileSaveMenu.Click += new System.EventHandler(this.fileSaveCfgMenu_Click);
    // 
    // fileSaveAsMenu
    // 
    this.fileSaveAsMenu.Name = "fileSaveAsMenu";
    this.fileSaveAsMenu.Size = new System.Drawing.Size(174, 22);
    this.fileSaveAsMenu.Text = "Save Cfg As...";
    this.fileSaveAsMenu.Click += new System.EventHandler(this.fileSaveAsMenu_Click);
    // 
    // toolStripSeparator1
    // 
    this.toolStripSeparator1.Name = "toolStripSeparator1";
    this.toolStripSeparator1.Size = new System.Drawing.Size(171, 6);
    // 
    // fileRecentMenu
    // 
    this.fileRecentMenu.Name = "fileRecentMenu";
    this.fileRecentMenu.Size = new System.Drawing.Size(174, 22);
    this.fileRecentMenu.Text = "Recent Files";
    // 
    // toolStripSeparator2
    // 
    this.toolStripSeparator2.Name = "toolStripSeparator2";
    this.toolStripSeparator2.Size = new System.Drawing.Size(171, 6);
    // 
    // clearMRUFilesToolStripMenuItem
    // 
    this.clearMRUFilesToolStripMenuItem.Name = "clearMRUFilesToolStripMenuItem";
    this.clearMRUFilesToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
    this.clearMRUFilesToolStripMenuItem.Text = "Clear Recent File List";
    this.clearMRUFilesToolStripMenuItem.Click += new System.EventHandler(this.clearMRUFilesToolStripMenuItem_Click);
    // 
    // toolStripMenuItem2
    // 
    this.toolStripMenuItem2.Name = "toolStripMenuItem2";
    this.toolStripMenuItem2.Size = new System.Drawing.Size(171, 6);
    // 
    // sendCmdToFileToolStripMenuItem
    // 
    this.sendCmdToFileToolStripMenuItem.Name = "sendCmdToFileToolStripMenuItem";
    this.sendCmdToFileToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
    this.sendCmdToFileToolStripMenuItem.Text = "Send Cmd To File...";
    this.sendCmdToFileToolStripMenuItem.Visible = false;
    this.sendCmdToFileToolStripMenuItem.Click += new System.EventHandler(this.sendCmdToFileToolStripMenuItem_Click);
    // 
    // runScriptToolStripMenuItem
    // 
    this.runScriptToolStripMenuItem.Name = "runScriptToolStripMenuItem";
    this.runScriptToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
    this.runScriptToolStripMenuItem.Text = "Run Script...";
    this.runScriptToolStripMenuItem.Visible = false;
    this.runScriptToolStripMenuItem.Click += new System.EventHandler(this.runScriptToolStripMenuItem_Click);
    // 
    // toolStripMenuItem3
    // 
    this.toolStripMenuItem3.Name = "toolStripMenuItem3";
    this.toolStripMenuItem3.Size = new System.Drawing.Size(171, 6);
    // 
    // fileExitMenu
    // 
    this.fileExitMenu.Name = "fileExitMenu";
    this.fileExitMenu.Size = new System.Drawing.Size(174, 22);
    this.fileExitMenu.Text = "Exit";
    this.fileExitMenu.Click += new System.EventHandler(this.fileExitMenu_Click);
    // 
    // connectMenu
    // 
    this.connectMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.connectToolStripMenuItem,
            this.disconnectToolStripMenuItem,
            this.toolStripMenuItem1,
            this.enableRPCToolStripMenuItem,
            this.toolStripMenuItem7,
            this.updateFirmwareToolStripMenuItem});
    this.connectMenu.Name = "connectMenu";
    this.connectMenu.Size = new System.Drawing.Size(59, 20);
    this.connectMenu.Text = "Connect";
    this.connectMenu.DropDownOpening += new System.EventHandler(this.connectMenu_DropDownOpening);
    // 
    // connectToolStripMenuItem
    // 
    this.connectToolStripMenuItem.Name = "connectToolStripMenuItem";
    this.connectToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
    this.connectToolStripMenuItem.Text = "Connect...";
    this.connectToolStripMenuItem.Click += new System.EventHandler(this.connectToolStripMenuItem_Click);
    // 
    // disconnectToolStripMenuItem
    // 
    this.disconnectToolStripMenuItem.Name = "disconnectToolStripMenuItem";
    this.disconnectToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
    this.disconnectToolStripMenuItem.Text = "Disconnect";
    this.disconnectToolStripMenuItem.Click += new System.EventHandler(this.disconnectToolStripMenuItem_Click);
    // 
    // toolStripMenuItem1
    // 
    this.toolStripMenuItem1.Name = "toolStripMenuItem1";
    this.toolStripMenuItem1.Size = new System.Drawing.Size(165, 6);
    // 
    // enableRPCToolStripMenuItem
    // 
    this.enableRPCToolStripMenuItem.Name = "enableRPCToolStripMenuItem";
    this.enableRPCToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
    this.enableRPCToolStripMenuItem.Text = "Enable RPC...";
    this.enableRPCToolStripMenuItem.Click += new System.EventHandler(this.enableRPCToolStripMenuItem_Click);
    // 
    // toolStripMenuItem7
    // 
    this.toolStripMenuItem7.Name = "toolStripMenuItem7";
    this.toolStripMenuItem7.Size = new System.Drawing.Size(165, 6);
    // 
    // updateFirmwareToolStripMenuItem
    // 
    this.updateFirmwareToolStripMenuItem.Name = "updateFirmwareToolStripMenuItem";
    this.updateFirmwareToolStripMenuItem.Size = new System.Drawing.Size(168, 22);
    this.updateFirmwareToolStripMenuItem.Text = "Update Firmware...";
    this.updateFirmwareToolStripMenuItem.Click += new System.EventHandler(this.updateFirmwareToolStripMenuItem_Click);
    // 
    // standardMenu
    // 
    this.standardMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dSIToolStripMenuItem,
            this.cSIToolStripMenuItem,
            this.genericToolStripMenuItem});
    this.standardMenu.Name = "standardMenu";
    this.standardMenu.Size = new System.Drawing.Size(63, 20);
    this.standardMenu.Text = "Standard";
    this.standardMenu.DropDownOpening += new System.EventHandler(this.standardMenu_DropDownOpening);
    // 
    // dSIToolStripMenuItem
    // 
    this.dSIToolStripMenuItem.Name = "dSIToolStripMenuItem";
    this.dSIToolStripMenuItem.Size = new System.Drawing.Size(110, 22);
    this.dSIToolStripMenuItem.Text = "DSI";
    this.dSIToolStripMenuItem.Click += new System.EventHandler(this.dSIToolStripMenuItem_Click);
    // 
    // cSIToolStripMenuItem
    // 
    this.cSIToolStripMenuItem.Name = "cSIToolStripMenuItem";
    this.cSIToolStripMenuItem.Size = new System.Drawing.Size(110, 22);
    this.cSIToolStripMenuItem.Text = "CSI";
    this.cSIToolStripMenuItem.Click += new System.EventHandler(this.cSIToolStripMenuItem_Click);
    // 
    // genericToolStripMenuItem
    // 
    this.genericToolStripMenuItem.Name = "genericToolStripMenuItem";
    this.genericToolStripMenuItem.Size = new System.Drawing.Size(110, 22);
    this.genericToolStripMenuItem.Text = "Generic";
    this.genericToolStripMenuItem.Visible = false;
    this.genericToolStripMenuItem.Click += new System.EventHandler(this.genericToolStripMenuItem_Click);
    // 
    // optionsMenu
    // 
    this.optionsMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loopCommandToolStripMenuItem,
            this.startOnExtEventToolStripMenuItem,
            this.disableEventTimeoutToolStripMenuItem,
            this.holdLastSymbolTestModeToolStripMenuItem,
            this.toolStripMenuItem6,
            this.enableCommandInsertionDuringVideoToolStripMenuItem,
            this.discardDuringInsertionToolStripMenuItem,
            this.enableVideoModeInMacrosToolStripMenuItem,
            this.sendSinglePacketPerHSBurstToolStripMenuItem,
            this.allowImageRescalingToolStripMenuItem,
            this.toolStripMenuItem8,
            this.sendPPSWithCompressedVideoToolStripMenuItem,
            this.enableDSIScramblingToolStripMenuItem,
            this.enableEoTPacketsToolStripMenuItem,
            this.encodeRAWFormatAsBayerToolStripMenuItem,
            this.alwaysUsePredictor1ForCompressionToolStripMenuItem,
            this.toolStripMenuItem5,
            this.configureCPhyTimingToolStripMenuItem,
            this.configureWriteMemoryBehaviorToolStripMenuItem,
            this.configureDSCToolStripMenuItem,
            this.toolStripSeparator4,
            this.gUIOptionsToolStripMenuItem,
            this.configureColorOptionsTooLStripMenuItem});
    this.optionsMenu.Name = "optionsMenu";
    this.optionsMenu.Size = new System.Drawing.Size(56, 20);
    this.optionsMenu.Text = "Options";
    this.optionsMenu.DropDownOpening += new System.EventHandler(this.optionsMenu_DropDownOpening);
    // 
    // loopCommandToolStripMenuItem
    // 
    this.loopCommandToolStripMenuItem.Name = "loopCommandToolStripMenuItem";
    this.loopCommandToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
    this.loopCommandToolStripMenuItem.Text = "Loop commands";
    this.loopCommandToolStripMenuItem.Click += new System.EventHandler(this.loopNonvideoCommandToolStripMenuItem_Click);
    // 
    // startOnExtEventToolStripMenuItem
    // 
    this.startOnExtEventToolStripMenuItem.Name = "startOnExtEventToolStripMenuItem";
    this.startOnExtEventToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
    this.startOnExtEventToolStripMenuItem.Text = "Wait on external event to start";
    this.startOnExtEventToolStripMenuItem.Click += new System.EventHandler(this.startOnExtEventToolStripMenuItem_Click);
    // 
    // disableEventTimeoutToolStripMenuItem
    // 
    this.disableEventTimeoutToolStripMenuItem.Name = "disableEventTimeoutToolStripMenuItem";
    this.disableEventTimeoutToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
    this.disableEventTimeoutToolStripMenuItem.Text = "Disable event timeout";
    this.disableEventTimeoutToolStripMenuItem.Click += new System.EventHandler(this.disableEventTimeoutToolStripMenuItem_Click);
    // 
    // holdLastSymbolTestModeToolStripMenuItem
    // 
    this.holdLastSymbolTestModeToolStripMenuItem.Name = "holdLastSymbolTestModeToolStripMenuItem";
    this.holdLastSymbolTestModeToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
    this.holdLastSymbolTestModeToolStripMenuItem.Text = "Enable \"Hold Last Symbol\" test mode";
    this.holdLastSymbolTestModeToolStripMenuItem.Click += new System.EventHandler(this.holdLastSymbolTestModeToolStripMenuItem_Click);
    // 
    // toolStripMenuItem6
    // 
    this.toolStripMenuItem6.Name = "toolStripMenuItem6";
    this.toolStripMenuItem6.Size = new System.Drawing.Size(256, 6);
    // 
    // enableCommandInsertionDuringVideoToolStripMenuItem
    // 
    this.enableCommandInsertionDuringVideoToolStripMenuItem.Name = "enableCommandInsertionDuringVideoToolStripMenuItem";
    this.enableCommandInsertionDuringVideoToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
    this.enableCommandInsertionDuringVideoToolStripMenuItem.Text = "Enable command insertion";
    this.enableCommandInsertionDuringVideoToolStripMenuItem.Click += new System.EventHandler(this.enableCommandInsertionDuringVideoToolStripMenuItem_Click);
    // 
    // discardDuringInsertionToolStripMenuItem
    // 
    this.discardDuringInsertionToolStripMenuItem.Name = "discardDuringInsertionToolStripMenuItem";
    this.discardDuringInsertionToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
    this.discardDuringInsertionToolStripMenuItem.Text = "Discard data during command insertion";
    this.discardDuringInsertionToolStripMenuItem.Click += new System.EventHandler(this.discardDuringInsertionToolStripMenuItem_Click);
    // 
    // enableVideoModeInMacrosToolStripMenuItem
    // 
    this.enableVideoModeInMacrosToolStripMenuItem.Name = "enableVideoModeInMacrosToolStripMenuItem";
    this.enableVideoModeInMacrosToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
    this.enableVideoModeInMacrosToolStripMenuItem.Text = "Enable video-mode in macros";
    this.enableVideoModeInMacrosToolStripMenuItem.Click += new System.EventHandler(this.enableVideoModeInMacrosToolStripMenuItem_Click);
    // 
    // sendSinglePacketPerHSBurstToolStripMenuItem
    // 
    this.sendSinglePacketPerHSBurstToolStripMenuItem.Name = "sendSinglePacketPerHSBurstToolStripMenuItem";
    this.sendSinglePacketPerHSBurstToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
    this.sendSinglePacketPerHSBurstToolStripMenuItem.Text = "Send single packet per HS burst";
    this.sendSinglePacketPerHSBurstToolStripMenuItem.Click += new System.EventHandler(this.sendSinglePacketPerHSBurstToolStripMenuItem_Click);
    // 
    // allowImageRescalingToolStripMenuItem
    // 
    this.allowImageRescalingToolStripMenuItem.Name = "allowImageRescalingToolStripMenuItem";
    this.allowImageRescalingToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
    this.allowImageRescalingToolStripMenuItem.Text = "Allow image rescaling";
    this.allowImageRescalingToolStripMenuItem.Click += new System.EventHandler(this.allowImageRescalingToolStripMenuItem_Click);
    // 
    // toolStripMenuItem8
    // 
    this.toolStripMenuItem8.Name = "toolStripMenuItem8";
    this.toolStripMenuItem8.Size = new System.Drawing.Size(256, 6);
    // 
    // sendPPSWithCompressedVideoToolStripMenuItem
    // 
    this.sendPPSWithCompressedVideoToolStripMenuItem.Name = "sendPPSWithCompressedVideoToolStripMenuItem";
    this.sendPPSWithCompressedVideoToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
    this.sendPPSWithCompressedVideoToolStripMenuItem.Text = "Send PPS with compressed video";
    this.sendPPSWithCompressedVideoToolStripMenuItem.Click += new System.EventHandler(this.sendPPSWithCompressedVideoToolStripMenuItem_Click);
    // 
    // enableDSIScramblingToolStripMenuItem
    // 
    this.enableDSIScramblingToolStripMenuItem.Name = "enableDSIScramblingToolStripMenuItem";
    this.enableDSIScramblingToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
    this.enableDSIScramblingToolStripMenuItem.Text = "Enable DSI Scrambling";
    this.enableDSIScramblingToolStripMenuItem.Click += new System.EventHandler(this.enableDSIScramblingToolStripMenuItem_Click);
    // 
    // enableEoTPacketsToolStripMenuItem
    // 
    this.enableEoTPacketsToolStripMenuItem.Name = "enableEoTPacketsToolStripMenuItem";
    this.enableEoTPacketsToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
    this.enableEoTPacketsToolStripMenuItem.Text = "Enable EoT packets";
    this.enableEoTPacketsToolStripMenuItem.Click += new System.EventHandler(this.enableEoTPacketsToolStripMenuItem_Click);
    // 
    // encodeRAWFormatAsBayerToolStripMenuItem
    // 
    this.encodeRAWFormatAsBayerToolStripMenuItem.Name = "encodeRAWFormatAsBayerToolStripMenuItem";
    this.encodeRAWFormatAsBayerToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
    this.encodeRAWFormatAsBayerToolStripMenuItem.Text = "Encode RAW format as Bayer";
    this.encodeRAWFormatAsBayerToolStripMenuItem.Click += new System.EventHandler(this.encodeRAWFormatAsBayerToolStripMenuItem_Click);
    // 
    // alwaysUsePredictor1ForCompressionToolStripMenuItem
    // 
    this.alwaysUsePredictor1ForCompressionToolStripMenuItem.Name = "alwaysUsePredictor1ForCompressionToolStripMenuItem";
    this.alwaysUsePredictor1ForCompressionToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
    this.alwaysUsePredictor1ForCompressionToolStripMenuItem.Text = "Always use predictor1 for compression";
    this.alwaysUsePredictor1ForCompressionToolStripMenuItem.Click += new System.EventHandler(this.alwaysUsePredictor1ForCompressionToolStripMenuItem_Click);
    // 
    // toolStripMenuItem5
    // 
    this.toolStripMenuItem5.Name = "toolStripMenuItem5";
    this.toolStripMenuItem5.Size = new System.Drawing.Size(256, 6);
    // 
    // configureCPhyTimingToolStripMenuItem
    // 
    this.configureCPhyTimingToolStripMenuItem.Name = "configureCPhyTimingToolStripMenuItem";
    this.configureCPhyTimingToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
    this.configureCPhyTimingToolStripMenuItem.Text = "Configure CPhy timing...";
    this.configureCPhyTimingToolStripMenuItem.Click += new System.EventHandler(this.configureDPhyTimingToolStripMenuItem_Click);
    // 
    // configureWriteMemoryBehaviorToolStripMenuItem
    // 
    this.configureWriteMemoryBehaviorToolStripMenuItem.Name = "configureWriteMemoryBehaviorToolStripMenuItem";
    this.configureWriteMemoryBehaviorToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
    this.configureWriteMemoryBehaviorToolStripMenuItem.Text = "Configure WriteMemory commands...";
    this.configureWriteMemoryBehaviorToolStripMenuItem.Click += new System.EventHandler(this.configureWriteMemoryBehaviorToolStripMenuItem_Click);
    // 
    // configureDSCToolStripMenuItem
    // 
    this.configureDSCToolStripMenuItem.Name = "configureDSCToolStripMenuItem";
    this.configureDSCToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
    this.configureDSCToolStripMenuItem.Text = "Configure DSC...";
    this.configureDSCToolStripMenuItem.Click += new System.EventHandler(this.configureDSCToolStripMenuItem_Click);
    // 
    // toolStripSeparator4
    // 
    this.toolStripSeparator4.Name = "toolStripSeparator4";
    this.toolStripSeparator4.Size = new System.Drawing.Size(256, 6);
    // 
    // gUIOptionsToolStripMenuItem
    // 
    this.gUIOptionsToolStripMenuItem.Name = "gUIOptionsToolStripMenuItem";
    this.gUIOptionsToolStripMenuItem.Size = new System.Drawing.Size(259, 22);
    this.gUIOptionsToolStripMenuItem.Text = "Set GUI Options...";
    this.gUIOptionsToolStripMenuItem.Click += new System.EventHandler(this.gUIOptionsToolStripMenuItem_Click);
    // 
    // configureColorOptionsTooLStripMenuItem
    // 
    this.configureColorOptionsTooLStripMenuItem.Name = "configureColorOptionsTooLStripMenuItem";
    this.configureColorOptionsTooLStripMenuItem.Size = new System.Drawing.Size(259, 22);
    this.configureColorOptionsTooLStripMenuItem.Text = "Set Colors...";
    this.configureColorOptionsTooLStripMenuItem.Click += new System.EventHandler(this.configureColorOptionsTooLStripMenuItem_Click);
    // 
    // scriptMenu
    // 
    this.scriptMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.startRecordingToolStripMenuItem,
            this.endRecordingToolStripMenuItem,
            this.writeAllStateToolStripMenuItem});
    this.scriptMenu.Name = "scriptMenu";
    this.scriptMenu.Size = new System.Drawing.Size(46, 20);
    this.scriptMenu.Text = "Script";
    this.scriptMenu.DropDownOpening += new System.EventHandler(this.scriptMenu_DropDownOpening);
    // 
    // startRecordingToolStripMenuItem
    // 
    this.startRecordingToolStripMenuItem.Name = "startRecordingToolStripMenuItem";
    this.startRecordingToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
    this.startRecordingToolStripMenuItem.Text = "Start Recording...";
    this.startRecordingToolStripMenuItem.Click += new System.EventHandler(this.startRecordingToolStripMenuItem_Click);
    // 
    // endRecordingToolStripMenuItem
    // 
    this.endRecordingToolStripMenuItem.Name = "endRecordingToolStripMenuItem";
    this.endRecordingToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
    this.endRecordingToolStripMenuItem.Text = "End Recording";
    this.endRecordingToolStripMenuItem.Click += new System.EventHandler(this.endRecordingToolStripMenuItem_Click);
    // 
    // writeAllStateToolStripMenuItem
    // 
    this.writeAllStateToolStripMenuItem.Name = "writeAllStateToolStripMenuItem";
    this.writeAllStateToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
    this.writeAllStateToolStripMenuItem.Text = "Write Current State";
    this.writeAllStateToolStripMenuItem.Click += new System.EventHandler(this.writeCurrentStateToolStripMenuItem_Click);
    // 
    // aboutMenu
    // 
    this.aboutMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpToolStripMenuItem,
            this.helpRPCToolStripMenuItem,
            this.toolStripMenuItem4,
            this.aboutAboutMenu});
    this.aboutMenu.Name = "aboutMenu";
    this.aboutMenu.Size = new System.Drawing.Size(48, 20);
    this.aboutMenu.Text = "&About";
    this.aboutMenu.DropDownOpening += new System.EventHandler(this.aboutMenu_DropDownOpening);
    // 
    // helpToolStripMenuItem
    // 
    this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
    this.helpToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
    this.helpToolStripMenuItem.Text = "Help...";
    this.helpToolStripMenuItem.Click += new System.EventHandler(this.helpToolStripMenuItem_Click);
    // 
    // helpRPCToolStripMenuItem
    // 
    this.helpRPCToolStripMenuItem.Name = "helpRPCToolStripMenuItem";
    this.helpRPCToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
    this.helpRPCToolStripMenuItem.Text = "Help RPC...";
    this.helpRPCToolStripMenuItem.Click += new System.EventHandler(this.helpRPCToolStripMenuItem_Click);
    // 
    // toolStripMenuItem4
    // 
    this.toolStripMenuItem4.Name = "toolStripMenuItem4";
    this.toolStripMenuItem4.Size = new System.Drawing.Size(149, 6);
    // 
    // aboutAboutMenu
    // 
    this.aboutAboutMenu.Name = "aboutAboutMenu";
    this.aboutAboutMenu.Size = new System.Drawing.Size(152, 22);
    this.aboutAboutMenu.Text = "About...";
    this.aboutAboutMenu.Click += new System.EventHandler(this.aboutAboutMenu_Click);
    // 
    // debugMenu
    // 
    this.debugMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loopInHSonlyToolStripMenuItem,
            this.testDDRMemoryToolStripMenuItem,
            this.loadTemporaryFirmwareToolStripMenuItem});
    this.debugMenu.Name = "debugMenu";
    this.debugMenu.Size = new System.Drawing.Size(50, 20);
    this.debugMenu.Text = "Debug";
    this.debugMenu.DropDownOpening += new System.EventHandler(this.debugMenu_DropDownOpening);
    // 
    // loopInHSonlyToolStripMenuItem
    // 
    this.loopInHSonlyToolStripMenuItem.Name = "loopInHSonlyToolStripMenuItem";
    this.loopInHSonlyToolStripMenuItem.Size = new System.Drawing.Size(199, 22);
    this.loopInHSonlyToolStripMenuItem.Text = "Loop in HS-only";
    this.loopInHSonlyToolStripMenuItem.Visible = false;
    this.loopInHSonlyToolStripMenuItem.Click += new System.EventHandler(this.loopInHSonlyToolStripMenuItem_Click);
    // 
    // testDDRMemoryToolStripMenuItem
    // 
    this.testDDRMemoryToolStripMenuItem.Name = "testDDRMemoryToolStripMenuItem";
    this.testDDRMemoryToolStripMenuItem.Size = new System.Drawing.Size(199, 22);
    this.testDDRMemoryToolStripMenuItem.Text = "Test DDR Memory";
    this.testDDRMemoryToolStripMenuItem.Click += new System.EventHandler(this.testDDRMemoryToolStripMenuItem_Click);
    // 
    // loadTemporaryFirmwareToolStripMenuItem
    // 
    this.loadTemporaryFirmwareToolStripMenuItem.Name = "loadTemporaryFirmwareToolStripMenuItem";
    this.loadTemporaryFirmwareToolStripMenuItem.Size = new System.Drawing.Size(199, 22);
    this.loadTemporaryFirmwareToolStripMenuItem.Text = "Load Temporary Firmware";
    this.loadTemporaryFirmwareToolStripMenuItem.Click += new System.EventHandler(this.loadTemporaryFirmwareToolStripMenuItem_Click);
    // 
    // MainForm
    // 
    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
    this.ClientSize = new System.Drawing.Size(819, 653);
    this.Controls.Add(this.mainStatus);
    this.Controls.Add(this.mainMenuStrip);
    this.DoubleBuffered = true;
    this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
    this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
    this.IsMdiContainer = true;
    this.MainMenuStrip = this.mainMenuStrip;
    this.Name = "MainForm";
    this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
    this.Text = "CPhyGenCtl";
    this.Load += new System.EventHandler(this.MainForm_Load);
    this.mainStatus.ResumeLayout(false);
    this.mainStatus.PerformLayout();
    this.mainMenuStrip.ResumeLayout(false);
    this.mainMenuStrip.PerformLayout();
    this.ResumeLayout(false);
    this.PerformLayout();

        }

    #endregion

    private System.Windows.Forms.StatusStrip mainStatus;
    private System.Windows.Forms.MenuStrip mainMenuStrip;
    private System.Windows.Forms.ToolStripMenuItem fileMenu;
    private System.Windows.Forms.ToolStripMenuItem fileOpenMenu;
    private System.Windows.Forms.ToolStripMenuItem fileSaveMenu;
    private System.Windows.Forms.ToolStripMenuItem fileRecentMenu;
    private System.Windows.Forms.ToolStripMenuItem aboutMenu;
    private System.Windows.Forms.ToolStripMenuItem aboutAboutMenu;
    private System.Windows.Forms.ToolStripMenuItem fileExitMenu;
    private System.Windows.Forms.ToolStripStatusLabel statusLabel;
    private System.Windows.Forms.ToolStripStatusLabel PELNOFENLabel;
    private System.Windows.Forms.ToolStripMenuItem fileSaveAsMenu;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripStatusLabel devLabel;
    private System.Windows.Forms.ToolStripMenuItem connectMenu;
    private System.Windows.Forms.ToolStripMenuItem connectToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem disconnectToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem clearMRUFilesToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
    private System.Windows.Forms.ToolStripMenuItem standardMenu;
    private System.Windows.Forms.ToolStripMenuItem dSIToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem cSIToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem optionsMenu;
    private System.Windows.Forms.ToolStripMenuItem runScriptToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
    private System.Windows.Forms.ToolStripMenuItem enableCommandInsertionDuringVideoToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem enableRPCToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
    private System.Windows.Forms.ToolStripMenuItem loopCommandToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem genericToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
    private System.Windows.Forms.ToolStripMenuItem configureCPhyTimingToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem sendCmdToFileToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem configureWriteMemoryBehaviorToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem enableEoTPacketsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem disableEventTimeoutToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem startOnExtEventToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem6;
    private System.Windows.Forms.ToolStripStatusLabel versionLabel;
    private System.Windows.Forms.ToolStripMenuItem encodeRAWFormatAsBayerToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
    private System.Windows.Forms.ToolStripMenuItem configureColorOptionsTooLStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem scriptMenu;
    private System.Windows.Forms.ToolStripMenuItem startRecordingToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem endRecordingToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem writeAllStateToolStripMenuItem;
    private System.Windows.Forms.ToolStripStatusLabel recordingLabel;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem7;
    private System.Windows.Forms.ToolStripMenuItem updateFirmwareToolStripMenuItem;
    private System.Windows.Forms.ToolStripSeparator toolStripMenuItem8;
    private System.Windows.Forms.ToolStripMenuItem gUIOptionsToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem debugMenu;
    private System.Windows.Forms.ToolStripMenuItem loopInHSonlyToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem alwaysUsePredictor1ForCompressionToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem discardDuringInsertionToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem helpRPCToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem enableVideoModeInMacrosToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem sendSinglePacketPerHSBurstToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem allowImageRescalingToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem configureDSCToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem holdLastSymbolTestModeToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem enableDSIScramblingToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem sendPPSWithCompressedVideoToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem testDDRMemoryToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem loadTemporaryFirmwareToolStripMenuItem;
  }
}
