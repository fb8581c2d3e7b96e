/*
 * Runs the application's MDI main window. It hosts the single generator child form held in
 * G.m_pgForm, owns the menu bar and status strip, and routes menu clicks and Ctrl key shortcuts
 * either to that form or to the instrument link in G.m_comm. MainForm_Load builds the shared G
 * objects, loads the app settings and shows the child form, then starts a one-shot timer whose
 * tick loads a config file and connects. Connecting, disconnecting and both firmware paths end in
 * UpdatePostConnect, which refreshes G.m_serNum, the device label and the child form's connection
 * state. App settings and config files both pass through SerialCfg, whose Xfer calls must run in
 * the same order for reading and for writing. Menu check marks are copied from the child form's
 * fields by UpdateMenus each time any top menu except File opens.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;


namespace CPhyGen
{
public partial class MainForm : Form
{
  /// <summary>
  /// Set at the end of OnClosing, after settings, the recent-file list and the debug dialog have
  /// been handled.
  /// </summary>
  public bool m_closedAlready = false;                          // true if MainForm_Closed has already been executed
  /// <summary>
  /// Set once in the constructor by asking a throwaway generator form for its DPI-mode scaling
  /// width.
  /// </summary>
  public bool m_dpi96 = false;                                  // m_dpi == 96?

  /// <summary>
  /// Created in MainForm_Load, so it is null until the form has loaded; the file-menu handlers and
  /// OnClosing rely on it existing.
  /// </summary>
  protected CustomControls.MruStripMenuInline mruMenu = null;   // MruStripMenu to display most recently used file names

  /// <summary>
  /// Logs to the console only when rc is negative and always hands rc back unchanged, so a call can
  /// be wrapped as PSError(Foo(), "Foo") without changing its result.
  /// </summary>
  public int PSError(int rc, string functionName)
  {
    // The message is built for every code, including zero and positive ones, even though only
    // negative codes are printed.
    string msg = String.Format("{0} returned error {1}", functionName, rc.ToString());
    if (rc < 0)
      Console.WriteLine(msg);
    return (rc);
  }

  // app control data
  public string m_outputFn = "";
  /// <summary>
  /// Starting path for the firmware file browser in the temporary-firmware handler; the browser
  /// writes the chosen path back into this field through its ref argument.
  /// </summary>
  public string m_lastFirmwareFn = "";
  /// <summary>
  /// Full path of the current config file, or "" when none is recorded. It is persisted with the
  /// app settings, read again on the startup timer tick, and controls the title bar and the Save
  /// item.
  /// </summary>
  private string m_configFileName = "";

  /// <summary>
  /// One-shot startup timer: MsgTimerTick stops it on its first tick, so the config load and
  /// connect run only once, after the form has loaded.
  /// </summary>
  private System.Windows.Forms.Timer m_schedTimer = new System.Windows.Forms.Timer();
  /// <summary>
  /// Created with the form but only initialised on the first Ctrl+D; it is also used by the DDR
  /// memory test and is closed and disposed in OnClosing.
  /// </summary>
  private DebugDlg m_debugDlg = new DebugDlg();

  // registry key for user's most recently used files to read & write
  static string mruRegKey = @"SOFTWARE\CPhyGen";

  //---------------------------------------------------------------------------
  // constructors
  //
  //---------------------------------------------------------------------------
  public MainForm()
  {
    // Must run first so that every designer field exists before anything below touches the form.
    InitializeComponent();
    StartPosition = FormStartPosition.CenterScreen;

    // The dummy form is never shown. Switching its AutoScaleMode to Dpi makes AutoScaleDimensions
    // report the current screen DPI, so a width of 96 sets m_dpi96 to true and 120 or 144 sets it
    // to false.
    CPhyGenForm pgForm = new CPhyGenForm();    //create a dummy instance of this form just for querying its DPI
    pgForm.AutoScaleMode = AutoScaleMode.Dpi;
    m_dpi96 = (pgForm.AutoScaleDimensions.Width == 96);
  }


  //---------------------------------------------------------------------------
  // MainForm_Load
  //
  //---------------------------------------------------------------------------
  void MainForm_Load(object sender, EventArgs e)
  {
    // Published before anything else so that code reached from the steps below can find the main
    // form through G.
    G.mainFrm = this;
    
    RegistryKey mruKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(mruRegKey);
    if (mruKey != null)
      mruKey.Close();

    // The recent-file list is kept under the "MRU" subkey of mruRegKey, the same path OnClosing
    // writes back with SaveToRegistry. A click on an entry calls OnMruFile.
    mruMenu = new CustomControls.MruStripMenuInline(fileMenu, fileRecentMenu, OnMruFile, mruRegKey + "\\MRU", 16);

    // Sets up the renderers and menu colours before the colour settings are loaded; UpdateColors
    // below repaints them once the real values are known.
    InitMenusAndStatus();

    // hook up
    G.m_commSupport = new BelriTia.PELNOFENCommSupport();
    // The comm object comes from the support object, and the same reference is then handed to the
    // instrument, the packet sender and the debug dialog, so all of them share one connection.
    G.m_comm = G.m_commSupport.m_pelnofenComm;
    G.m_inst = new CPhyGenInst(G.m_comm);
    G.m_pgForm = new CPhyGenForm();
    // The packet builder is handed a delegate into the generator form, which is why the form has
    // to be created on the line above.
    G.m_dphyPkt = new DPhyPkt(G.m_pgForm.GeneratePPSFromFile);
    G.m_dsiToPG = new DSIToPG(G.m_comm, G.m_inst);

    // Comes after the generator form is created because UpdateColors also forwards to
    // G.m_pgForm.UpdateColors.
    UpdateColors(false);

    // Tries the per-machine App.Config first and falls back to DefaultApp.Config in the program
    // folder. The fallback's own result is ignored, so the form still starts when both files are
    // missing, just with the colours and fields it already had.
    if (!ReadAppSettings(false))
      ReadAppSettings(true);                        // revert to default settings if initial settings failed

    // Shows the generator form as an MDI child and sizes the main window around it before the
    // timer below fires.
    Init("");

    m_schedTimer.Tick += new EventHandler(MsgTimerTick);
    // 500 ms after load the tick loads a config file and connects; by then the window has been
    // shown and can display status text.
    m_schedTimer.Interval = 500;
    m_schedTimer.Start();

    // Pumps messages through Status, so the window paints before the first tick arrives.
    Status("Initializing...");
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  void InitMenusAndStatus()
  {
    // use an adaptive renderer for the menu and status
    var menu = MainMenuStrip;
    // The menu strip is set here and again in SetMenuColors, because colours can change later
    // while the renderer is only created once.
    menu.BackColor = Clr.MenuBgClr;
    // Each strip gets its own renderer. The menu draws a 2-pixel highlight on its bottom edge and
    // the status strip a 1-pixel highlight on its top edge, so the two bars frame the client area.
    menu.Renderer = new BelriTia.CustomProfessionalRenderer();
    (menu.Renderer as BelriTia.CustomProfessionalRenderer).topEdgeHiliteWidth = 0;
    (menu.Renderer as BelriTia.CustomProfessionalRenderer).bottomEdgeHiliteWidth = 2;

    // mainStatus is a designer field, so this strip can be reached directly rather than through
    // the MainMenuStrip property used above.
    mainStatus.Renderer = new BelriTia.CustomProfessionalRenderer();
    (mainStatus.Renderer as BelriTia.CustomProfessionalRenderer).topEdgeHiliteWidth = 1;
    (mainStatus.Renderer as BelriTia.CustomProfessionalRenderer).bottomEdgeHiliteWidth = 0;

    // Applies the current Clr values to every top menu and to its items.
    SetMenuColors();
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  void SetMenuColors()
  {
    // Called from InitMenusAndStatus, Init and UpdateColors, so a colour change from the colour
    // dialog or from loaded settings reaches the menus without rebuilding them.
    MainMenuStrip.BackColor = Clr.MenuBgClr;

    ToolStripItemCollection topCol = MainMenuStrip.Items;
    // Only two levels are walked, top menus and their direct items; no menu in the designer has a
    // deeper submenu.
    for (int index1 = 0; index1 < topCol.Count; ++index1)
    {
      // The cast is unconditional: each of the seven top-level items the designer adds is a
      // ToolStripMenuItem, and a top-level separator added later would throw here.
      ToolStripMenuItem topMenu = (ToolStripMenuItem)topCol[index1];  // these will all be dropDownSubMenus

      topMenu.BackColor = Clr.MenuItemBgClr;
      topMenu.ForeColor = Clr.MenuItemFgClr;

      // Also assumes each top menu's DropDown is a ToolStripDropDownMenu, which is what a
      // ToolStripMenuItem creates by default.
      ToolStripDropDownMenu subMenu = (ToolStripDropDownMenu)topMenu.DropDown;
      // With the check margin hidden, checked options can only be told apart by how the custom
      // renderer draws them.
      subMenu.ShowCheckMargin = false;        // all check marks are displayed with highlighting color

      ToolStripItemCollection subCol = subMenu.Items;
      // Separators sit in these lists too, so each item is type-tested before it is recoloured;
      // separators keep their own colours.
      for (int index2 = 0; index2 < subCol.Count; ++index2)
      {
        if (subCol[index2] is ToolStripMenuItem)
        {
          ToolStripMenuItem subItem = (ToolStripMenuItem)subCol[index2];
          subItem.BackColor = Clr.MenuItemBgClr;
          subItem.ForeColor = Clr.MenuItemFgClr;
        }
      }
    }
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  public void Status(string text)
  {
    // Pumps the message queue by default, so a status set in the middle of a long operation is
    // painted at once.
    Status(text, true);
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  public void Status(string text, bool doEvents)
  {
    // The status strip can grow when new text needs more room. The form height is increased by the
    // same amount so the menu and child area are not squeezed; for example a strip going from 22
    // to 39 pixels adds 17 pixels to the form.
    int saveHeight = mainStatus.Height;
    statusLabel.Text = text;
    int deltaHeight = mainStatus.Height - saveHeight;
    if (deltaHeight != 0)
      Height += deltaHeight;         // resize form if text is too long
    // Application.DoEvents lets other queued events, including clicks and timer ticks, run inside
    // this call, so a caller must be able to cope with re-entry here.
    if (doEvents)
      Application.DoEvents();
  }

  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  public string GetStatus()
  {
    // Returns whatever the last Status call set, including "".
    return statusLabel.Text;
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  public void DisplayScriptRecording()
  {
    // The recording state is owned by the generator form; this only mirrors it on the status
    // strip.
    if (G.m_pgForm.ScriptRecording)
    {
      // While recording the label has a fixed 60-pixel width and borders on both sides.
      recordingLabel.AutoSize = false;
      recordingLabel.Width = 60;
      recordingLabel.Text = "RGB(250, 190, 30)Recording";
      recordingLabel.BorderSides = ToolStripStatusLabelBorderSides.Left | ToolStripStatusLabelBorderSides.Right;
    }
    else
    {
      // When idle the label is auto-sized with empty text and no borders, so it takes up almost no
      // room on the strip.
      recordingLabel.AutoSize = true;
      recordingLabel.Text = "";
      recordingLabel.BorderSides = ToolStripStatusLabelBorderSides.None;
      recordingLabel.ForeColor = System.Drawing.Color.White;
    }
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  void Init(string titleBase)
  {
    // The child must have its MDI parent before it is initialised and shown, so it opens inside
    // this window rather than as a top-level form.
    G.m_pgForm.MdiParent = this;
    G.m_pgForm.Init(titleBase, null);

    G.m_pgForm.Show();
    // The main window is sized from the child, with 130 extra pixels for the menu strip, status
    // strip and borders; a 500-pixel child gives a 630-pixel form.
    this.Height = G.m_pgForm.Height + 130;

    versionLabel.Text = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
    SetMenuColors();
    // Clears or shows the recording indicator according to the generator form's state.
    DisplayScriptRecording();
  } // end MainForm.Init()


  //---------------------------------------------------------------------------
  //
  //
  //
  //---------------------------------------------------------------------------
  public void UpdateColors(bool colorEditing)
  {
    // Suspends painting only for live colour editing, so the many property changes below show up
    // as a single repaint instead of a flicker.
    if (colorEditing)
      this.SuspendDrawing();

    // Shared colour helper applied to this form; the generator form gets its own UpdateColors call
    // with the same editing flag.
    BelriTia.ColorMgr.UpdateColors(this);
    G.m_pgForm.UpdateColors(colorEditing);

    // Message boxes use static colour fields, so later message boxes take on the new colours too.
    MsgBox.m_backColor = Clr.FormBgClr;
    MsgBox.m_foreColor = Clr.FormFgClr;
    MsgBox.m_buttonBackColor = Clr.ButtonBgClr;
    MsgBox.m_buttonForeColor = Clr.ButtonFgClr;

    mainStatus.ForeColor = Clr.MenuItemFgClr;
    mainStatus.BackColor = Clr.MenuBgClr;

    SetMenuColors();

    // Must pair with the SuspendDrawing call above; both use the same flag, so they always match.
    if (colorEditing)
      this.ResumeDrawing();
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  void SetAppTitle()
  {
    // Path.GetFileName("") gives "", so when no config file is recorded the title is just the bare
    // program name.
    string cfgName = Path.GetFileName(m_configFileName);
    if (cfgName != "")
      this.Text = "CPhyGenCtl - " + cfgName;
    else
      this.Text = "CPhyGenCtl";
  }


  //---------------------------------------
  // MENU PROCESSING
  //
  //---------------------------------------
  private void aboutAboutMenu_Click(object sender, EventArgs e)
  {
    // show the app about box
    AboutBox aboutBox = new AboutBox();
    // Modal and owned by this form, so the main window is blocked until the box is closed.
    aboutBox.ShowDialog(this);
  }


  //---------------------------------------
  // File Menu
  //
  //---------------------------------------
  private void fileOpenCfgMenu_Click(object sender, EventArgs e)
  {
    OpenFileDialog openFileDialog1 = new OpenFileDialog();
    // The filter offers .cfg files first and then all files.
    openFileDialog1.Filter = "CPhyGenCtl Config Files (*.cfg)|*.cfg|All Files (*.*)|*.*";
    // The dialog refuses missing names, so ReadCfgFile is only handed paths that existed when the
    // dialog closed.
    openFileDialog1.CheckFileExists = true;

    if (openFileDialog1.ShowDialog() == DialogResult.OK)
    {
      string cfgFn = openFileDialog1.FileName;
      // Only a successful read adds the file to the recent list; a failed read leaves the list
      // unchanged and shows an error status because verbose is true.
      if (ReadCfgFile(cfgFn, true))
        mruMenu.AddFile(cfgFn);
    }
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void fileSaveCfgMenu_Click(object sender, EventArgs e)
  {
    // With no recorded file name, Save behaves exactly like Save As.
    if (m_configFileName == "")
    {
      fileSaveAsMenu_Click(null, null);
      return;
    }

    // SaveCfgFile shows its own status and error message, so its return value is not needed here.
    SaveCfgFile(m_configFileName);
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void fileSaveAsMenu_Click(object sender, EventArgs e)
  {
    // The file-exists check is not enabled, so a new name can be typed.
    SaveFileDialog saveFileDialog1 = new SaveFileDialog();
    saveFileDialog1.Filter = "CPhyGenCtl Config Files (*.cfg)|*.cfg|All Files (*.*)|*.*";

    if (saveFileDialog1.ShowDialog() == DialogResult.OK)
    {
      string cfgFn = saveFileDialog1.FileName;
      // Adds the extension when the typed name lacks it; "setup" becomes "setup.cfg".
      if (!cfgFn.EndsWith(".cfg"))
        cfgFn += ".cfg";

      // The title is refreshed only on success; SaveCfgFile has already updated m_configFileName
      // either way.
      if (SaveCfgFile(cfgFn))           // saving succeeded
        SetAppTitle();
    }
  }


  //---------------------------------------------------------------------------
  // ExitMenu_Click
  //
  //---------------------------------------------------------------------------
  private void fileExitMenu_Click(object sender, EventArgs e)
  {
    // Close raises OnClosing below, where all shutdown work happens.
    Close();
  }


  //---------------------------------------------------------------------------
  // OnClosing
  //
  //---------------------------------------------------------------------------
  protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
  {
    // The generator form can veto shutdown; cancelling here leaves settings, the connection and
    // the recent list untouched.
    if (!G.m_pgForm.OkayToClose())
    {
      e.Cancel = true;
      return;
    }

    // Holding Ctrl while closing asks whether to skip saving settings. Answering Yes skips
    // WriteAppSettings; answering No, or not holding Ctrl, saves as usual.
    bool ctrlKeyDown = BelriTia.Util.IsControlKeyPressed();

    if (ctrlKeyDown)
      ctrlKeyDown = MsgBox.YesNo("Because the control key is pressed, do you want to exit without saving the current application configuration?");

    if (!ctrlKeyDown)
      WriteAppSettings();

    // Disconnect stops the generator before the device list is cleared, so the instrument is left
    // idle.
    Disconnect();

    // update mru_file registry key
    mruMenu.SaveToRegistry(mruRegKey + "\\MRU");

    // The debug dialog lives separately from the form's component container, so it is closed and
    // disposed by hand; setting it to null keeps a second pass from touching it.
    if (m_debugDlg != null)
    {
      m_debugDlg.Close();
      m_debugDlg.Dispose();
      m_debugDlg = null;
    }

    // The flag is set before the base handler so any code reached from base.OnClosing already sees
    // the form as closed.
    m_closedAlready = true;
    base.OnClosing(e);
    this.Dispose();
  }


  //---------------------------------------------------------------------------
  // Handle a user click on one of the MRU list items
  //
  //---------------------------------------------------------------------------
  private void OnMruFile(int number, String filename)
  {
    // verbose is false, so ReadCfgFile writes no status and the failure is reported by the message
    // box here instead.
    if (!ReadCfgFile(filename, false))
    {
      // The entry is removed only when the user agrees; otherwise a failing name stays in the
      // list.
      if (MsgBox.YesNo("Error reading " + filename + "\nOkay to remove filename from recent list?", "Error", MsgBox.Icon.Error))
        mruMenu.RemoveFile(number);
    }
    else
      mruMenu.SetFirstFile(number);
  }


  ///-------------------------------------------------------------------------
  /// ReadAppSettings
  ///
  ///-------------------------------------------------------------------------
  private bool ReadAppSettings(bool useDefault)
  {
    // app settings are in the common application data folder as App.Config
    // default setting is in the application directory
    string appFilename;

    // useDefault selects the fallback copy shipped in the program folder; the normal copy sits one
    // folder above CommonAppDataPath, and WriteAppSettings uses the same path.
    if (useDefault)
      appFilename = Application.StartupPath + "\\DefaultApp.Config";
    else
      appFilename = Directory.GetParent(Application.CommonAppDataPath).FullName + "\\App.Config";

    // false means read. XferAppSettings returns false at once when the file is missing, and
    // otherwise returns the SerialCfg error flag.
    bool success = XferAppSettings(appFilename, false);
    // Reapplies colours even when the read failed, since a partial read may already have changed
    // some Clr fields.
    UpdateColors(false);
    return (success);
  }


  ///-------------------------------------------------------------------------
  /// WriteAppSettings
  ///
  ///-------------------------------------------------------------------------
  private bool WriteAppSettings()
  {
    // Must match the non-default path in ReadAppSettings, or settings saved on exit would not be
    // found at the next start.
    string appFilename = Directory.GetParent(Application.CommonAppDataPath).FullName + "\\App.Config";
    // true means write; every field below is saved in the same order the reader expects.
    bool success = XferAppSettings(appFilename, true);

    // give Everybody permission (because Parents()-generated path ends up being owned by Administrators
    BelriTia.FileIO.GrantFullAccess(appFilename);
    return (success);
  }


  ///-------------------------------------------------------------------------
  /// XferAppSettings
  ///
  ///-------------------------------------------------------------------------
  private bool XferAppSettings(string appFn, bool write)
  {
    // Reading a missing file returns false before any SerialCfg is opened, so no field is changed.
    if (!write && !File.Exists(appFn))
    {
      return (false);
    }

    // One routine serves both directions: each Xfer reads into, or writes from, the field it is
    // given by ref. Adding, removing or reordering a call changes the file layout for reader and
    // writer alike.
    SerialCfg appCfg = new SerialCfg(appFn, write);
    // On write this 2 is stored first; on read it is overwritten with the file's version, which
    // gates the version-dependent fields below.
    int version = 2;
    appCfg.Xfer(ref version);
    // The saved serial number is read back here and used by MsgTimerTick to reconnect to the same
    // instrument.
    appCfg.Xfer(ref G.m_serNum);
    // The recorded config file name travels with the app settings, which is how the last config is
    // reopened at startup.
    appCfg.Xfer(ref m_configFileName);

    // Colour entries come next, in this fixed order; UpdateColors afterwards pushes the values
    // onto the forms.
    appCfg.Xfer(ref Clr.FormBgClr);
    appCfg.Xfer(ref Clr.FormFgClr);
    appCfg.Xfer(ref Clr.ButtonBgClr);
    appCfg.Xfer(ref Clr.ButtonFgClr);
    appCfg.Xfer(ref Clr.MenuBgClr);
    appCfg.Xfer(ref Clr.MenuItemBgClr);
    appCfg.Xfer(ref Clr.MenuItemFgClr);
    appCfg.Xfer(ref Clr.MenuItemHiliteBgClr);
    appCfg.Xfer(ref Clr.MenuItemHiliteFgClr);
    appCfg.Xfer(ref Clr.TabTextClr);
    appCfg.Xfer(ref Clr.TabBgClr);
    appCfg.Xfer(ref Clr.TabHiliteBgClr);
    appCfg.Xfer(ref Clr.TabHiliteTextClr);

    // Last-used paths of the firmware dialog are static fields and are kept across sessions here.
    appCfg.Xfer(ref BelriTia.FirmwareDlg.m_lastRbfFn);
    appCfg.Xfer(ref BelriTia.FirmwareDlg.m_lastSecurityFn);
    appCfg.Xfer(ref BelriTia.FirmwareDlg.m_lastFirmwareFn);
    appCfg.Xfer(ref m_outputFn);

    // A version-1 file ends after m_outputFn, so DebugDlg.m_ddrTestPat keeps its current value when
    // such a file is read.
    if (version >= 2)
      appCfg.Xfer(ref DebugDlg.m_ddrTestPat);

    // The generator form then reads or writes its own fields in the same stream, after everything
    // above.
    G.m_pgForm.XferAppSettings(appCfg);
    appCfg.Close();
    // The file is closed before the error flag is read, so an error raised while closing is also
    // reported.
    return (!appCfg.m_error);
  }


  //---------------------------------------------------------------------------
  // ReadCfgFile
  //
  //---------------------------------------------------------------------------
  public bool ReadCfgFile(string fn, bool verbose)
  {
    // If the generator form refuses to give up its current state, nothing is loaded and true is
    // returned, so callers take no error path and the MRU order still updates.
    if (!G.m_pgForm.OkayToClose())
      return (true);

    Status("");
    // Opening for read can set m_error straight away; in that case no settings are transferred and
    // the file is not closed here.
    SerialCfg cfg = new SerialCfg(fn, false);
    if (!cfg.m_error)
    {
      G.m_pgForm.XferCfgSettings(cfg);
      cfg.Close();
    }

    // disable all controls and re-enable them after these operations to force the proper control change dependencies
    G.m_pgForm.EnableAllControlsAndAbort(false, false);        // don't do AbortEvents because happens in DoPG
    G.m_pgForm.SetupInst();
    G.m_pgForm.EnableAllControlsAndAbort(true, true);

    // default.cfg is loaded like any other file, but the recorded name is cleared so a later Save
    // goes through Save As instead of writing default.cfg.
    if (Path.GetFileName(fn) != "default.cfg")
      m_configFileName = fn;              // don't record default.cfg as a cfg filename (however, load its settings)
    else
      m_configFileName = "";

    SetAppTitle();


    // In non-verbose calls the caller reports the outcome itself, as OnMruFile and MsgTimerTick
    // do.
    if (verbose)
    {
      if (cfg.m_error)
        Status("Error reading " + fn);
      else
        Status(fn + " loaded.");
    }

    return (!cfg.m_error);
  }


  //---------------------------------------------------------------------------
  // SaveCfgFile
  //
  //---------------------------------------------------------------------------
  public bool SaveCfgFile(string fn)
  {
    Status("");
    // Writes the generator form's config fields through the same transfer routine used for
    // reading, so read and write share one layout.
    SerialCfg cfg = new SerialCfg(fn, true);
    G.m_pgForm.XferCfgSettings(cfg);
    cfg.Close();
    // The name is recorded and added to the recent list before the error check, so even a failed
    // save changes the title source and the MRU list.
    m_configFileName = fn;
    mruMenu.AddFile(m_configFileName);

    if (cfg.m_error)
    {
      // Saving onto default.cfg gets an extra explanation, since that file is used as the fallback
      // configuration at startup.
      if (Path.GetFileName(fn) == "default.cfg")
        MsgBox.OK("This file is read-only and is used as the default configuration for CPhyGenCtl.  Please select different file name other than \"default.cfg\"", "Error", MsgBox.Icon.Error);

      Status("Error saving " + fn);
    }
    else
      Status(fn + " saved.");

    return (!cfg.m_error);
  }


  //---------------------------------------------------------------------------
  // MsgTimerTick
  //  Initiate communication with instrument by reading the default.cfg file
  //  and connecting to the first instrument in database.
  //
  //---------------------------------------------------------------------------
  void MsgTimerTick(object o, EventArgs e)
  {
    // Stopped first so the 500 ms timer fires only once, even if the work below takes longer than
    // one interval.
    m_schedTimer.Stop();

    // if control key is pressed, don't read main config file -- useful if config file is corrupt
    string defaultFn = Application.StartupPath + "\\default.cfg";
    // Holding Ctrl at startup loads default.cfg and skips both the saved config and the automatic
    // connect.
    if (BelriTia.Util.IsControlKeyPressed())
    {
      ReadCfgFile(defaultFn, false);
      Status("Suppressing auto-initialization because control key is pressed.");
      return;
    }

    bool success = false;
    // Tries the config recorded in the app settings first. With no recorded name, success stays
    // false and default.cfg is used.
    if (m_configFileName != "")
      success = ReadCfgFile(m_configFileName, false);

    if (!success)
    {
      // A missing or unreadable recorded config falls back to default.cfg. ReadCfgFile has by then
      // cleared m_configFileName because the fallback is default.cfg, so the "Can't open config
      // file" message is shown only when that clear did not happen.
      if (ReadCfgFile(defaultFn, false))
      {
        // is there a config file name?
        if (m_configFileName != "")
          Status("Can't open config file. Using default.cfg");
      }
      else
        Status("Can't open default.cfg");
    }

    // Connects to the serial number saved in the app settings. A saved 0 opens the connection
    // dialog.
    Connect(G.m_serNum);
  }


  //---------------------------------------------------------------------------
  // Connect
  //
  // if serNum != 0, connect to instrument with that serial number
  // otherwise, display the connection dialog box
  //
  // returns 0 for success or errorCode
  //
  //---------------------------------------------------------------------------
  public int Connect(int serNum)
  {
    // The same two identifiers are later passed to Open in UpdatePostConnect. The third argument
    // permits firmware-update-only connections, reported back through m_fwUpdateOnly.
    ConnectDlg dlg = new ConnectDlg(0x8776, 0x5438, true);        // allow firmware updates by default

    // A known serial number is tried silently without a dialog; on failure the device state is
    // still refreshed, so the status bar shows Offline.
    if (serNum != 0)
    {
      Status("Connecting to instrument serial #" + serNum.ToString() + "...");

      if (!dlg.ValidateAndAcquireSerNum(serNum))
      {
        string msg = "Connection to instrument serial #" + serNum.ToString() + " failed... setting offline";
        Status(msg);

        UpdatePostConnect(dlg.m_fwUpdateOnly);
        // ERR.RErr returns -1 here, after recording msg as the error.
        return (ERR.RErr(-1, msg));
      }
    }
    else
      dlg.ShowDialog();

    // After the dialog, whatever device it selected, or none, is applied through
    // UpdatePostConnect, whose return code becomes the result.
    return (UpdatePostConnect(dlg.m_fwUpdateOnly));
  }


  //---------------------------------------------------------------------------
  // Disconnect
  //
  // do what's necessary to completely disconnect from instrument
  //
  // returns 0 for success or errorCode
  //
  //---------------------------------------------------------------------------
  public int Disconnect()
  {
    // terminate command to make sure instrument isn't busy
    G.m_pgForm.CleanUpPG();                   // make sure instrument isn't busy
    // A one-element device list holding 0 is set. UpdatePostConnect reads entry 0 of the current
    // list into G.m_serNum, and a 0 there produces the Offline label.
    G.m_commSupport.AcquireCurDevList(new int[1] { 0 });

    // fwUpdateOnly is false, so the generator form gets its normal connection update.
    return (UpdatePostConnect(false));
  }


  //---------------------------------------------------------------------------
  // UpdatePostConnect
  //
  //
  //---------------------------------------------------------------------------
  private int UpdatePostConnect(bool fwUpdateOnly)
  {
    // Stays 0 when offline, so a disconnect ends with "Ready."
    int rc = 0;

    if (fwUpdateOnly)
      Status("Connecting to instrument only for firmware update...");
    else
      Status("Initializing communication to instrument...");

    // update status bar
    G.m_serNum = G.m_commSupport.GetCurDevList()[0];
    // The comm object is opened with whatever serial number is now current, including 0 when
    // offline.
    G.m_commSupport.m_pelnofenComm.Open(0x8776, 0x5438, G.m_serNum);
    if (G.m_serNum == 0)
      devLabel.Text = "Offline";
    else
    {
      // Device label format is the serial number, then " -- v" and the FPGA version to two
      // decimals, e.g. "v2.10", or " -- ???" when initialisation or the version read failed.
      devLabel.Text = G.m_serNum.ToString();
      // do hardware & firmware initialization
      rc = G.m_commSupport.m_pelnofenComm.InitComm(fwUpdateOnly, false, "");

      // read and display firmware version
      float curFPGAVersion = 0;
      // The version is not read in firmware-update-only mode. If InitComm returned 0 the label
      // then shows "v0.00", the initial value of curFPGAVersion.
      if (!fwUpdateOnly && (rc == 0))
        rc = G.m_commSupport.m_pelnofenComm.GetFPGAVersion(0, ref curFPGAVersion);

      if (rc == 0)
        devLabel.Text += " -- v" + curFPGAVersion.ToString("F2");
      else
        devLabel.Text += " -- ???";                               // EZ-USB wasn't loaded, hence no version
    }

    // Firmware-update-only mode and any negative code mark the connection as an error, so the
    // generator form skips its own setup. A positive code leaves the flag clear but still gives an
    // error status below.
    G.m_pgForm.m_errorConnection = fwUpdateOnly || (rc < 0);        // treat special initComm condition as error

    if (!G.m_pgForm.m_errorConnection)
    {
      rc = G.m_pgForm.UpdatePostConnect();
      // These two return codes from the generator form's update also mark the connection as an
      // error, in addition to any earlier one.
      G.m_pgForm.m_errorConnection |= ((rc == -102) || (rc == -202));
    }

    // Any nonzero rc, positive or negative, is shown through ERR.ErrID.
    if (rc == 0)
      Status("Ready.");
    else
      Status(ERR.ErrID(rc) + " communicating with instrument");

    return (rc);
  }


  //---------------------------------------------------------------------------
  // UpdateMenus
  //
  //---------------------------------------------------------------------------
  public void UpdateMenus()
  {
    bool isDSI = G.m_pgForm.m_isDSI;
    bool isCSI = G.m_pgForm.m_isCSI;
    // Standard codes come from the Standard menu handlers: 0 selects DSI, 1 CSI and 2 generic.
    // Only generic is tested by number here; DSI and CSI come from the form's flags.
    bool isGeneric = (G.m_pgForm.GetStandard() == 2);

    // Connect Menu
    dSIToolStripMenuItem.Enabled = true;
    // Disconnect is enabled whenever a serial number is set, including after a failed
    // initialisation.
    disconnectToolStripMenuItem.Enabled = (G.m_serNum != 0);
    enableRPCToolStripMenuItem.Checked = G.m_pgForm.GetRPCEnable();
    enableRPCToolStripMenuItem.Text =    string.Format("Enable RPC... (port {0})", G.m_pgForm.GetRPCPort());
    // The option text names the current Bayer type, taken from the name table at the form's
    // m_bayerType index.
    encodeRAWFormatAsBayerToolStripMenuItem.Text = string.Format("Encode RAW format as Bayer... ({0})", FrameConvert.BAYER_TYPE_NAMES[G.m_pgForm.m_bayerType]);
    // Standard Menu
    dSIToolStripMenuItem.Checked = false;
    cSIToolStripMenuItem.Checked = false;
    genericToolStripMenuItem.Checked = false;
    // All three are cleared first, so at most one standard is checked. If no flag is set, none is
    // checked.
    if (isDSI)
      dSIToolStripMenuItem.Checked = true;
    else if (isCSI)
      cSIToolStripMenuItem.Checked = true;
    else if (isGeneric)
      genericToolStripMenuItem.Checked = true;

    // Options Menu
    enableCommandInsertionDuringVideoToolStripMenuItem.Enabled = !isGeneric;
    // The check shows the stored flag even while the item is disabled for the generic standard.
    enableCommandInsertionDuringVideoToolStripMenuItem.Checked = G.m_pgForm.m_insertOK;
    discardDuringInsertionToolStripMenuItem.Checked = !isGeneric;
    discardDuringInsertionToolStripMenuItem.Checked = G.m_pgForm.m_discardDuringInsert;
    loopCommandToolStripMenuItem.Checked = G.m_pgForm.m_loop;
    loopInHSonlyToolStripMenuItem.Checked = G.m_pgForm.m_loopInHSOnly;
    // Firmware update needs a connected instrument, tested as a positive serial number.
    updateFirmwareToolStripMenuItem.Enabled = (G.m_serNum > 0);
    disableEventTimeoutToolStripMenuItem.Checked = G.m_pgForm.m_disableEventTimeout;
    startOnExtEventToolStripMenuItem.Checked = G.m_pgForm.m_runPGOnExtEvt;
    enableVideoModeInMacrosToolStripMenuItem.Checked = G.m_pgForm.m_enableVideoModeInMacro;
    allowImageRescalingToolStripMenuItem.Checked = G.m_pgForm.m_allowImageRescaling;
    holdLastSymbolTestModeToolStripMenuItem.Checked = G.m_pgForm.m_enableHoldLastSymbolTestMode;

    sendSinglePacketPerHSBurstToolStripMenuItem.Enabled = isDSI;
    // With CSI the item is shown checked whatever the stored flag says, and it is disabled because
    // it is enabled only for DSI.
    sendSinglePacketPerHSBurstToolStripMenuItem.Checked = (isCSI || G.m_pgForm.m_singlePktPerHSBurst);

    enableEoTPacketsToolStripMenuItem.Enabled = isDSI;
    // The DSI-only options are shown unchecked when another standard is active, but their stored
    // flags are kept and reappear on switching back to DSI.
    enableEoTPacketsToolStripMenuItem.Checked = isDSI && G.m_pgForm.m_enableEoTp;

    sendPPSWithCompressedVideoToolStripMenuItem.Enabled = isDSI;
    sendPPSWithCompressedVideoToolStripMenuItem.Checked = isDSI && G.m_pgForm.m_autoSendPPS;

    enableDSIScramblingToolStripMenuItem.Enabled = isDSI;
    enableDSIScramblingToolStripMenuItem.Checked = isDSI && G.m_pgForm.m_scramble;

    configureDSCToolStripMenuItem.Enabled = isDSI;

    // The CSI-only options follow the same pattern as the DSI-only ones above.
    encodeRAWFormatAsBayerToolStripMenuItem.Enabled = isCSI;
    encodeRAWFormatAsBayerToolStripMenuItem.Checked = isCSI && G.m_pgForm.m_rawIsBayer;
    alwaysUsePredictor1ForCompressionToolStripMenuItem.Enabled = isCSI;
    alwaysUsePredictor1ForCompressionToolStripMenuItem.Checked = isCSI && G.m_pgForm.m_compressExceptionUsePred1;

    configureCPhyTimingToolStripMenuItem.Enabled = !isGeneric;

    // Script Menu
    configureWriteMemoryBehaviorToolStripMenuItem.Enabled = dSIToolStripMenuItem.Checked;   // all of these options only apply for DSI
    // Start and End recording are always in opposite states, following the generator form's
    // recording flag.
    startRecordingToolStripMenuItem.Enabled = !G.m_pgForm.ScriptRecording;
    endRecordingToolStripMenuItem.Enabled = G.m_pgForm.ScriptRecording;
    writeAllStateToolStripMenuItem.Enabled = true;
  } // end MainForm.UpdateMenus()


  //---------------------------------------------------------------------------
  // SendCmdToFileToolStripMenuItem_Click
  //
  //---------------------------------------------------------------------------
  private void sendCmdToFileToolStripMenuItem_Click(object sender, EventArgs e)
  {
    string fn = "";
    // The save dialog returns false on cancel; the command is written only when a file name was
    // chosen.
    if (BelriTia.FileIO.BrowseSaveFile("", "", ref fn, null))                   // by default, no interesting extensions
      G.m_pgForm.SendCommandToFile(null, fn);
  }


  //---------------------------------------------------------------------------
  // fileMenu_DropDownOpening
  //
  //---------------------------------------------------------------------------
  private void fileMenu_DropDownOpening(object sender, EventArgs e)
  {
    // Unlike the other menus, File does not call UpdateMenus; it only refreshes the generator
    // status and its own Save item texts.
    G.m_pgForm.UpdateStatusMsg();
    sendCmdToFileToolStripMenuItem.Enabled = true;

    fileSaveMenu.Enabled = (m_configFileName != null);
    // With a recorded path such as "C:\cfg\setup.cfg" the items read "Save setup.cfg" and "Save
    // setup.cfg As...".
    string cfgName = Path.GetFileName(m_configFileName);
    fileSaveMenu.Text = "Save " + cfgName;
    fileSaveAsMenu.Text = "Save " + cfgName + " As...";
  } // end MainForm.fileMenu_DropDownOpening()


  //---------------------------------------------------------------------------
  // connectMenu_DropDownOpening
  //
  //---------------------------------------------------------------------------
  private void connectMenu_DropDownOpening(object sender, EventArgs e)
  {
    // Each top menu refreshes the generator status and every check mark just before it opens, so
    // they show the form's current fields even if those changed by script, RPC or shortcut key.
    G.m_pgForm.UpdateStatusMsg();
    UpdateMenus();
  } // end MainForm.connectMenu_DropDownOpening()


  //---------------------------------------------------------------------------
  // standardMenu_DropDownOpening
  //
  //---------------------------------------------------------------------------
  private void standardMenu_DropDownOpening(object sender, EventArgs e)
  {
    G.m_pgForm.UpdateStatusMsg();
    UpdateMenus();
  } // end MainForm.standardMenu_DropDownOpening()


  //---------------------------------------------------------------------------
  // optionsMenu_DropDownOpening
  //
  //---------------------------------------------------------------------------
  private void optionsMenu_DropDownOpening(object sender, EventArgs e)
  {
    G.m_pgForm.UpdateStatusMsg();
    UpdateMenus();
  } // end MainForm.optionsMenu_DropDownOpening()


  //---------------------------------------------------------------------------
  // scriptMenu_DropDownOpening
  //
  //---------------------------------------------------------------------------
  private void scriptMenu_DropDownOpening(object sender, EventArgs e)
  {
    G.m_pgForm.UpdateStatusMsg();
    UpdateMenus();
  } // end MainForm.scriptMenu_DropDownOpening()


  //---------------------------------------------------------------------------
  // debugMenu_DropDownOpening
  //
  //---------------------------------------------------------------------------
  private void debugMenu_DropDownOpening(object sender, EventArgs e)
  {
    G.m_pgForm.UpdateStatusMsg();
    UpdateMenus();
  } // end MainForm.debugMenu_DropDownOpening()


  //---------------------------------------------------------------------------
  // aboutMenu_DropDownOpening
  //
  //---------------------------------------------------------------------------
  private void aboutMenu_DropDownOpening(object sender, EventArgs e)
  {
    G.m_pgForm.UpdateStatusMsg();
    UpdateMenus();
  } // end MainForm.aboutMenu_DropDownOpening()


  //---------------------------------------------------------------------------
  // connectToolStripMenuItem_Click
  //
  //---------------------------------------------------------------------------
  private void connectToolStripMenuItem_Click(object sender, EventArgs e)
  {
    // 0 forces the connection dialog instead of a silent connect.
    Connect(0);
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void disconnectToolStripMenuItem_Click(object sender, EventArgs e)
  {
    Disconnect();
  } // end MainForm.disconnectToolStripMenuItem_Click()


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void updateFirmwareToolStripMenuItem_Click(object sender, EventArgs e)
  {
    // Entry 0 of the current device list is the active serial number, as in UpdatePostConnect.
    int curSerNum = G.m_commSupport.GetCurDevList()[0];
    if (curSerNum == 0)                // if not connected, display message, ask them to connect first
    {
      MessageBox.Show("Please connect to an instrument to update its firmware");
      return;
    }

    // The generator's status polling is stopped for the whole firmware dialog so its traffic does
    // not interleave with the update.
    G.m_pgForm.m_statusTimer.Stop();          // don't let update'll getStatus mess with FirmwareDlg communication

    BelriTia.FirmwareDlg firmwareDlg = new BelriTia.FirmwareDlg(curSerNum, G.m_commSupport, true);
    // Modal. The connection state is refreshed afterwards only when the dialog reports that it
    // sent a firmware image.
    firmwareDlg.ShowDialog();      // siteID and FPGA version aren't displayed if connection isn't present
    // refreshing instrument succeeded (new serNum doesn't match current instrument serNum)
    if (firmwareDlg.m_didSOF)
      UpdatePostConnect(false);
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void clearMRUFilesToolStripMenuItem_Click(object sender, EventArgs e)
  {
    // Needs explicit confirmation, because the list is not restored afterwards.
    if (!MsgBox.YesNo("Are you sure you want to clear the most-recently used file list?", "Warning", MsgBox.Icon.Warning))
      return;

    // Clears the in-memory list; OnClosing saves the now empty list to the registry on exit.
    mruMenu.RemoveAll();
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void dSIToolStripMenuItem_Click(object sender, EventArgs e)
  {
    // The standard is changed in the generator form first, then the menus are refreshed so the new
    // check mark and the DSI- or CSI-only options show at once.
    G.m_pgForm.SetStandard(0, true, false);
    UpdateMenus();
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void cSIToolStripMenuItem_Click(object sender, EventArgs e)
  {
    G.m_pgForm.SetStandard(1, true, false);
    UpdateMenus();
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void genericToolStripMenuItem_Click(object sender, EventArgs e)
  {
    G.m_pgForm.SetStandard(2, true, false);
    UpdateMenus();
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  public bool OptionCheck(object sender)
  {
    // Toggles the check mark of the clicked item and returns the new state, which each caller
    // stores in the matching generator field. Clicking an unchecked item returns true.
    Status("");
    // sender must be a ToolStripMenuItem; every handler below passes on its own menu item.
    ToolStripMenuItem tsMI = (ToolStripMenuItem)sender;
    bool v = !tsMI.Checked;
    tsMI.Checked = v;
    return (v);
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void startOnExtEventToolStripMenuItem_Click(object sender, EventArgs e)
  {
    // Each of these handlers keeps the check mark and the generator field in step at click time;
    // UpdateMenus copies the field back on the next menu opening.
    G.m_pgForm.m_runPGOnExtEvt = OptionCheck(sender);
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void alwaysUsePredictor1ForCompressionToolStripMenuItem_Click(object sender, EventArgs e)
  {
    G.m_pgForm.m_compressExceptionUsePred1 = OptionCheck(sender);
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void discardDuringInsertionToolStripMenuItem_Click(object sender, EventArgs e)
  {
    G.m_pgForm.m_discardDuringInsert = OptionCheck(sender);
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void enableCommandInsertionDuringVideoToolStripMenuItem_Click(object sender, EventArgs e)
  {
    G.m_pgForm.m_insertOK = OptionCheck(sender);
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void sendSinglePacketPerHSBurstToolStripMenuItem_Click(object sender, EventArgs e)
  {
    G.m_pgForm.m_singlePktPerHSBurst = OptionCheck(sender);
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void enableVideoModeInMacrosToolStripMenuItem_Click(object sender, EventArgs e)
  {
    G.m_pgForm.m_enableVideoModeInMacro = OptionCheck(sender);
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void enableEoTPacketsToolStripMenuItem_Click(object sender, EventArgs e)
  {
    G.m_pgForm.m_enableEoTp = OptionCheck(sender);
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void enableDSIScramblingToolStripMenuItem_Click(object sender, EventArgs e)
  {
    G.m_pgForm.m_scramble = OptionCheck(sender);
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void sendPPSWithCompressedVideoToolStripMenuItem_Click(object sender, EventArgs e)
  {
    G.m_pgForm.m_autoSendPPS = OptionCheck(sender);
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void loopNonvideoCommandToolStripMenuItem_Click(object sender, EventArgs e)
  {
    G.m_pgForm.m_loop = OptionCheck(sender);
  }

  private void holdLastSymbolTestModeToolStripMenuItem_Click(object sender, EventArgs e)
  {
    G.m_pgForm.m_enableHoldLastSymbolTestMode = OptionCheck(sender);
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void allowImageRescalingToolStripMenuItem_Click(object sender, EventArgs e)
  {
    G.m_pgForm.m_allowImageRescaling = OptionCheck(sender);
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void disableEventTimeoutToolStripMenuItem_Click(object sender, EventArgs e)
  {
    // This option goes through a setter instead of a direct field write, unlike its neighbours.
    G.m_pgForm.SetDisableEventTimeout(OptionCheck(sender));
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void encodeRAWFormatAsBayerToolStripMenuItem_Click(object sender, EventArgs e)
  {
    // The Bayer type dialog opens only when the option is switched on. Switching off keeps the
    // previous type for the next time it is enabled.
    G.m_pgForm.m_rawIsBayer = OptionCheck(sender);
    if (G.m_pgForm.m_rawIsBayer)
    {
      var bayerTypeDlg = new ComboFieldEntry("Set Parameter", "Select Bayer Format:", "Bayer Format", FrameConvert.BAYER_TYPE_NAMES, G.m_pgForm.m_bayerType);
      bayerTypeDlg.ShowDialog(this);
      // The type changes only if the dialog reports a change, so cancelling keeps the old index.
      if (bayerTypeDlg.m_changed)
        G.m_pgForm.m_bayerType = bayerTypeDlg.m_value;
    }
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void configureDPhyTimingToolStripMenuItem_Click(object sender, EventArgs e)
  {
    // Despite the handler's name, the designer wires it to the "Configure CPhy timing" item, and
    // it opens the CPhy timing setup.
    G.m_pgForm.ConfigCPhyTiming();
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void configureWriteMemoryBehaviorToolStripMenuItem_Click(object sender, EventArgs e)
  {
    G.m_pgForm.ConfigWriteMemory();
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void configureDSCToolStripMenuItem_Click(object sender, EventArgs e)
  {
    G.m_pgForm.ConfigDSC();
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void enableRPCToolStripMenuItem_Click(object sender, EventArgs e)
  {
    // The menu check is read before any change, so this is the state being asked for. Cancelling
    // the port dialog returns early and leaves the check unchanged.
    bool enable = !enableRPCToolStripMenuItem.Checked;
    if (enable)
    {
      // The port dialog starts with the current port.
      var portDlg = new CustomControls.TextFieldEntry("Define Port", "Enter RPC server port number:", "Port", 1, G.m_pgForm.GetRPCPort());
      portDlg.ShowDialog(this);
      if (portDlg.m_changed)
      {
        // A negative result means the server did not start; the item stays unchecked and ERR's
        // last message is shown.
        if (G.m_pgForm.SetRPCEnable(true, (int)portDlg.m_value) < 0)
        {
          enable = false;
          Status(ERR.m_errorMsg);
        }
        else
          Status(String.Format("RPC enabled on port {0}.", portDlg.m_value));
      }
      else
        return;
    }
    else
    {
      G.m_pgForm.SetRPCEnable(false);
      Status("RPC disabled.");
    }
    // Reached on a successful enable, a failed enable or a disable; in each case the check mark
    // matches the resulting RPC state.
    enableRPCToolStripMenuItem.Checked = enable;
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void runScriptToolStripMenuItem_Click(object sender, EventArgs e)
  {
    Script script = new Script();
    string fn = "";
    // Opens a .txt script. A negative ReadScript result shows ERR's message and nothing is run.
    if (BelriTia.FileIO.BrowseOpenFile("", true, ref fn, "txt"))
    {
      if (script.ReadScript(fn) < 0)
      {
        MsgBox.OK(ERR.m_errorMsg);
        return;
      }
      // Only a script that parsed without error is passed to the generator form.
      G.m_pgForm.ProcessScriptResults(script);
    }
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
  {
    bool b = false;
    // Runs for every command key, whether or not it is one of the shortcuts below, so any key
    // press clears the abort flag.
    G.m_dsiToPG.SetAbort(false);      // allows keyboard commands to abort any PDC in progress

    if (keyData == (Keys.D | Keys.Control))
    {
      // The debug dialog is initialised only the first time Ctrl+D is pressed, with the shared
      // comm object and this form.
      if (!m_debugDlg.m_initialized)
        m_debugDlg.Init(G.m_comm, this);

      if (!m_debugDlg.Visible)
        m_debugDlg.Show();

      // A minimised dialog is restored, so Ctrl+D always brings it into view.
      if (m_debugDlg.WindowState == FormWindowState.Minimized)
        m_debugDlg.WindowState = FormWindowState.Normal;

      m_debugDlg.BringToFront();
      m_debugDlg.Activate();
      // Shown without an owner and the owner cleared, so the dialog is not tied to the main form's
      // window (Mono hides a form whose owner is cleared after Show(this)).
      m_debugDlg.Owner = null;
      // Status polling is switched off while the debug dialog is open.
      G.m_pgForm.EnableStatusUpdate(false);
      // Returning true marks a key as handled. Keys not listed here return false without calling
      // the base class.
      b = true;
    }
    else if (keyData == (Keys.K | Keys.Control))
    {
      G.m_pgForm.ShowKeyOptions();
      b = true;
    }
    else if (keyData == (Keys.L | Keys.Control))
    {
      // Toggles looping directly; the menu check follows the next time a menu opens.
      G.m_pgForm.m_loop = !(G.m_pgForm.m_loop);
      b = true;
    }
    else if (keyData == (Keys.I | Keys.Control))
    {
      G.m_pgForm.ShowImageKeyPress();
      b = true;
    }
    else if (keyData == (Keys.C | Keys.Control))
    {
      // DSC compression and decompression are refused while offline, marked by a serial number of
      // 0.
      if (G.m_serNum == 0)
        Status("DSC encoding function available only when connected to instrument");
      else
        G.m_pgForm.DSCCompressFile();
      b = true;
    }
    else if (keyData == (Keys.U | Keys.Control))
    {
      if (G.m_serNum == 0)
        Status("DSC decoding function available only when connected to instrument");
      else
        G.m_pgForm.DSCUncompressFile();
      b = true;
    }
    else if (keyData == (Keys.T | Keys.Control))
    {
      G.m_pgForm.ShowTestPatOptions();
      b = true;
    }
    else if (keyData == (Keys.H | Keys.Control))
    {
      // Ctrl+H opens the same help file as the Help menu item.
      helpToolStripMenuItem_Click(null, null);
      b = true;
    }
    return (b);
  } // end MainForm.ProcessCmdKey()


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void helpToolStripMenuItem_Click(object sender, EventArgs e)
  {
    // The ".\" path is resolved against the current working directory.
    Help.ShowHelp(this, ".\\CPhyGenCtl.chm", HelpNavigator.TableOfContents);
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void helpRPCToolStripMenuItem_Click(object sender, EventArgs e)
  {
    Help.ShowHelp(this, ".\\CPhyGenCtlRPC.chm", HelpNavigator.TableOfContents);
  }

  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void configureColorOptionsTooLStripMenuItem_Click(object sender, EventArgs e)
  {
    ColorOptionsDlg dlg = new ColorOptionsDlg();
    // The colour dialog is modal; once it closes the generator form is repainted with colour
    // editing set to true.
    dlg.ShowDialog();
    G.m_pgForm.UpdateColors(true);
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void startRecordingToolStripMenuItem_Click(object sender, EventArgs e)
  {
    // The Script menu items are enabled by UpdateMenus according to the recording state, so only
    // the matching action is offered.
    G.m_pgForm.StartScriptRecording();
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void endRecordingToolStripMenuItem_Click(object sender, EventArgs e)
  {
    G.m_pgForm.EndScriptRecording();
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void writeCurrentStateToolStripMenuItem_Click(object sender, EventArgs e)
  {
    // null is passed for the single argument of ScriptWriteCurrentState.
    G.m_pgForm.ScriptWriteCurrentState(null);
  }

  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void gUIOptionsToolStripMenuItem_Click(object sender, EventArgs e)
  {
    // The option dialog is owned and shown by the generator form.
    G.m_pgForm.ShowGUIOptionsDlg();
  }

  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void loopInHSonlyToolStripMenuItem_Click(object sender, EventArgs e)
  {
    // Toggles the field without touching the menu check; UpdateMenus sets the check on the next
    // menu opening.
    G.m_pgForm.m_loopInHSOnly = !G.m_pgForm.m_loopInHSOnly;
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void testDDRMemoryToolStripMenuItem_Click(object sender, EventArgs e)
  {
    float fpgaVer = 0;

    // Testing needs a connected instrument, tested as a positive serial number.
    if (G.m_serNum > 0)
    {
      Status("Testing CPhy Generator DDR memory...");

      // The FPGA version chooses the test size: below 2.1 the size is fixed at 0x40000000 bytes;
      // otherwise 0 leaves the size to the module.
      G.m_comm.GetFPGAVersion(0, ref fpgaVer);

      int numBytes = 0;                       // force module to use its memory size
      if (fpgaVer < 2.1f)
        numBytes = unchecked((int)0x40000000);

      // The memory test runs through the debug dialog, which has not necessarily been initialised
      // through Ctrl+D before.
      m_debugDlg.MemTest(0, numBytes, 0);

      Status("");
    }
    else
      Status("No CPhy Generator connected.");
  }


  //---------------------------------------------------------------------------
  //
  //
  //---------------------------------------------------------------------------
  private void loadTemporaryFirmwareToolStripMenuItem_Click(object sender, EventArgs e)
  {
    // The browser offers .rbx and .rbf files and starts from the last firmware path; cancelling
    // leaves the instrument alone.
    if (!BelriTia.FileIO.BrowseOpenFile(m_lastFirmwareFn, true, ref m_lastFirmwareFn, "rbx", "rbf"))
    {
      Status("Canceled.");
      return;
    }

    // Stops the generator before new firmware is sent.
    G.m_pgForm.PGAbort();

    Status("Downloading temporary firmware...");
    // FPGA command traffic is switched off for the download, as the existing comment explains.
    G.m_comm.EnableFPGAComm(false);                                       // new firmware likely lacks command/status capability

    int sofRC = G.m_comm.SOF(0, m_lastFirmwareFn);          // send SOF file to FPGA

    // Re-enabled before the result is checked, so FPGA communication is back on even after a
    // failed download.
    G.m_comm.EnableFPGAComm(true);                                        // back to normal

    if (sofRC < 0)
    {
      Status(String.Format("Error {0} sending SOF file to FPGA", sofRC));
      return;
    }

    float curFPGAVersion = 0;
    // The version is read from the newly loaded firmware and shown in the status.
    G.m_comm.GetFPGAVersion(0, ref curFPGAVersion);

    Status(String.Format("SOF file sent successfully (version = {0:f}", curFPGAVersion));

    // Refreshes the device label and generator state for the new firmware without
    // firmware-update-only mode.
    UpdatePostConnect(false);
  }


  /// <summary>
  /// Plain nested data holder with public fields; values starts as four zeros while y starts null.
  /// </summary>
  public class Test
  {
    public int x;
    public int[] y;
    public float z;
    public float[] values = new float[4];
  }
} // end MainForm class
}
