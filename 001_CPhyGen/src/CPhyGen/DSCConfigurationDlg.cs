/*
 * Edits a working DSCConfig in a dialog and keeps the slice, option and config-file controls in
 * step with a list of named configs. The constructor copies the incoming config; on Load, SetData
 * pushes it into the controls, then CheckDefaultConfig reads the controls back through GetData and
 * UpdateConfigCombo either selects a matching named entry or shows "<custom>" with the MODIFIED
 * label. Each later edit of a field or checkbox runs the same read-back-and-match cycle. The
 * m_settingData flag is shared by SetData, UpdateConfigCombo, CheckDefaultConfig and the combo
 * handler, so that control changes made by code do not start that cycle again. The public fields
 * m_config, m_changed, m_definedConfigs and m_sortConfigs hold the results once the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BelriTia;
using CustomControls;
using System.Resources;

namespace CPhyGen
{
    public partial class DSCConfigurationDlg : Form
    {
        /// <summary>
        /// m_config starts as a new DSCConfig built from config, while the list is kept by
        /// reference, so Save inserts into and removes from the caller's list until the list editor
        /// replaces it.
        /// </summary>
        public DSCConfigurationDlg(DSCConfig config, List<DSCConfig> definedConfigs)
        {
            InitializeComponent();

            StartPosition = FormStartPosition.CenterParent;
            ColorMgr.UpdateColors(this);

            // Leaving a slice field re-checks the config against the list; Enter only moves focus,
            // and the resulting Leave runs that check.
            SliceWidthTextBox.Leave += ArgTextBox_Leave;
            SliceHeightTextBox.Leave += ArgTextBox_Leave;
            SliceWidthTextBox.KeyDown += ArgTextBox_KeyDown;
            SliceHeightTextBox.KeyDown += ArgTextBox_KeyDown;

            m_definedConfigs = definedConfigs;
            m_config = new DSCConfig(config);
        }

        public DSCConfig m_config;

        public List<DSCConfig> m_definedConfigs;
        /// <summary>
        /// Passed to the list editor and to AddItemToSortedList, which may update it.
        /// </summary>
        public bool m_sortConfigs = true;

        /// <summary>
        /// Static, so one setting covers every instance; when true, the discard confirmations are
        /// skipped.
        /// </summary>
        public static bool SuppressDiscardMsg
        {
            get;
            set;
        }

        /// <summary>
        /// Set only by OK; Cancel and Save leave it false.
        /// </summary>
        public bool m_changed = false;

        /// <summary>
        /// m_configModified is true while the controls hold values that match no named entry, and
        /// ModifiedLabel mirrors it; m_settingData is the reentrancy guard.
        /// </summary>
        public bool m_configModified = false;
        public bool m_settingData = false;

        /// <summary>
        /// Name of the entry the user was on before the combo switched to "&lt;custom&gt;", offered
        /// as the default name in Save.
        /// </summary>
        public string m_derivedConfigName = "";

        private void SetConfigModified( bool modified )
        {
            m_configModified = modified;
            ModifiedLabel.Visible = modified;
        }

        /// <summary>
        /// Rebinds the combo to the list and shows either the matching entry or "&lt;custom&gt;".
        /// With leaveCustom, a config that matches no entry is kept, e.g. changing the slice width
        /// on "8bpc_8bpp" stores "8bpc_8bpp" in m_derivedConfigName, shows "&lt;custom&gt;" and
        /// sets MODIFIED.
        /// </summary>
        private void UpdateConfigCombo(DSCConfig selectedConfig, bool leaveCustom)
        {
            if (m_settingData)
                return;

            m_settingData = true;

            int comboIdx = CheckForConfigMatch(selectedConfig);
            int oldComboIndex = ConfigComboBox.SelectedIndex;

            // Rebinding picks up list edits; these assignments raise SelectedIndexChanged, which
            // returns early because the guard is set.
            ConfigComboBox.DataSource = null;
            ConfigComboBox.DataSource = m_definedConfigs;

            if ((comboIdx < 0) && leaveCustom)
            {
                if (ConfigComboBox.Text != "<custom>")
                    m_derivedConfigName = ConfigComboBox.Text;

                ConfigComboBox.SelectedIndex = -1;
                ConfigComboBox.Text = "<custom>";
                m_settingData = false;
                SetConfigModified(true);
                return;
            }


            // The guard is cleared before selecting, so the SelectedItem assignment runs
            // ConfigComboBox_SelectedIndexChanged, which loads that entry into the controls;
            // clearing MODIFIED first keeps it from asking to discard.
            ConfigComboBox.SelectedIndex = -1;
            m_settingData = false;

            if (comboIdx >= 0)
            {
                SetConfigModified(false);
                ConfigComboBox.SelectedItem = m_definedConfigs[comboIdx];
                return;
            }

            // No match and leaveCustom false: after a confirmed discard (or when none is needed)
            // it falls back to the first entry; declining, or an empty list, leaves "<custom>"
            // shown.
            ConfigComboBox.Text = "<custom>";

            if (m_configModified && !SuppressDiscardMsg)
                if (!MsgBox.OKCancel(string.Format("OK to discard current frame config definition?"),"Confirm",MessageBoxDefaultButton.Button2))
                {
                    SetConfigModified(true);
                    return;
                }

            if (m_definedConfigs.Count > 0)
                ConfigComboBox.SelectedIndex = 0;

        }

        /// <summary>
        /// Two passes: the first looks only at entries with the same name, the second at all of
        /// them, so a same-named equal entry wins over an earlier equal one under another name; -1
        /// when none match.
        /// </summary>
        private int CheckForConfigMatch(DSCConfig config)
        {
            for (int nameCheckLoops = 0; nameCheckLoops < 2; nameCheckLoops++)
                for (int i = 0; i < m_definedConfigs.Count; i++)
                {
                    DSCConfig c = m_definedConfigs[i];

                    if ((nameCheckLoops == 0) && (c.name != config.name))
                        continue;

                    if ((config == c) || config.IsEqual(c))
                        return i;
                }

            return -1;
        }

        /// <summary>
        /// Re-reads the controls after any edit and re-matches against the list; a parse error
        /// shows one message and changes nothing.
        /// </summary>
        private void CheckDefaultConfig()
        {
            if (m_settingData)
                return;


            DSCConfig newConfig = new DSCConfig(m_config);

            if (!GetData(newConfig,true))
                return;

            // GetData set the name from the combo text, which may be "<custom>", so the previous
            // name is put back.
            newConfig.name = m_config.name;
            m_config = newConfig;
            // Writes the parsed values back so the fields show their formatted form.
            SetData(m_config);
            UpdateConfigCombo(m_config, true);
        }

        /// <summary>
        /// Enter moves to the next control in tab order.
        /// </summary>
        private void ArgTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                this.SelectNextControl((Control)sender, true, true, false, true);
        }

        /// <summary>
        /// Builds from a new DSCConfig, so fields GetData does not read keep DSCConfig's defaults,
        /// and the name becomes the combo text; on a parse error the dialog stays open.
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            DSCConfig config = new DSCConfig();

            if (!GetData(config,true))
                return;

            m_config = config;
            m_changed = true;
            Close();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Shows at most one message per GetData call: clearing printErr silences later errors and
        /// becomes GetData's failure result.
        /// </summary>
        private void CheckParseErr(bool success, ref bool printErr, string fieldName)
        {
            if (!success && printErr)
            {
                printErr = false;
                MsgBox.OK("Error parsing " + fieldName + ".");
            }
        }
        private void CheckFieldVal(bool success, ref bool printErr, string errMsg)
        {
            if (!success && printErr)
            {
                printErr = false;
                MsgBox.OK("Error: " + errMsg + ".");
            }
        }

        /// <summary>
        /// Returns printErr, so the result is true only if it came in true and nothing failed.
        /// Example: width "abc" shows "Error parsing Slice Width.", any height error stays silent,
        /// and false is returned.
        /// </summary>
        private bool GetData( DSCConfig config, bool printErr)
        {

            config.name = ConfigComboBox.Text;

            bool success = Util.ParseInt(SliceWidthTextBox.Text, config.sliceWidth, ref config.sliceWidth);
            CheckParseErr(success, ref printErr, "Slice Width");

            success = Util.ParseInt(SliceHeightTextBox.Text, config.sliceHeight, ref config.sliceHeight);
            CheckParseErr(success, ref printErr, "Slice Height");

            config.useYUVInput = UseYUVInputCheckBox.Checked;
            config.enable422 = Enable422CheckBox.Checked;
            config.useBlockPrediction = BlockPredEnableCheckBox.Checked;
            config.oneChunkPerPacket = OneChunkPerPktCheckBox.Checked;

            config.configFn = ConfigFileTextBox.Text;

            return printErr;
        }

        /// <summary>
        /// The guard also stops the CheckedChanged events raised by these assignments from calling
        /// CheckDefaultConfig.
        /// </summary>
        private void SetData(DSCConfig config)
        {
            if (m_settingData)
                return;

            m_settingData = true;
            SliceWidthTextBox.Text = config.sliceWidth.ToString("F0");
            SliceHeightTextBox.Text = config.sliceHeight.ToString("F0");
            UseYUVInputCheckBox.Checked = config.useYUVInput;
            Enable422CheckBox.Checked = config.enable422;
            BlockPredEnableCheckBox.Checked = config.useBlockPrediction;
            OneChunkPerPktCheckBox.Checked = config.oneChunkPerPacket;

            ConfigFileTextBox.Text = config.configFn;
            // Puts the caret at the end so the file name end of a long path is visible.
            ConfigFileTextBox.SelectionStart = config.configFn.Length;
            m_settingData = false;
        }

        /// <summary>
        /// Must run in this order: the controls are filled before CheckDefaultConfig reads them
        /// back and matches them against the list.
        /// </summary>
        private void ConfigDlg_Load(object sender, EventArgs e)
        {
            SetData(m_config);
            CheckDefaultConfig();
        }

        /// <summary>
        /// Acts only on a user pick of a real entry; after a discard confirmation it loads a copy,
        /// so later edits do not change the list item.
        /// </summary>
        private void ConfigComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {

            if (m_settingData)
                return;

            if (ConfigComboBox.SelectedIndex >= 0)
            {

                if (m_configModified && !SuppressDiscardMsg )
                    if (!MsgBox.YesNo(string.Format("OK to discard current config configuration settings?"),"Confirm",MessageBoxDefaultButton.Button2))
                        return;
                SetConfigModified(false);
                DSCConfig config = m_definedConfigs[ConfigComboBox.SelectedIndex];
                m_config = new DSCConfig(config);
                SetData(m_config);
            }
        }

        /// <summary>
        /// Rename hook handed to the list editor.
        /// </summary>
        public void ConfigRenameCallback(DSCConfig config, string name)
        {
            config.name = name;
        }


        /// <summary>
        /// Factory defaults for the list editor: twelve entries, each setting only a name and a
        /// .cfg path in the application directory, other fields left at DSCConfig defaults.
        /// </summary>
        public List<DSCConfig> ConfigListDefaultCallback()
        {

            List<DSCConfig> list = new List<DSCConfig>();

            DSCConfig defDscConfig;

            string directory = FileIO.AppDir()+"\\";

            defDscConfig = new DSCConfig();
            defDscConfig.name = "8bpc_6bpp";
            defDscConfig.configFn = directory + "rc_8bpc_6bpp.cfg";
            list.Add(defDscConfig);

            defDscConfig = new DSCConfig();
            defDscConfig.name = "8bpc_8bpp";
            defDscConfig.configFn = directory + "rc_8bpc_8bpp.cfg";
            list.Add(defDscConfig);

            defDscConfig = new DSCConfig();
            defDscConfig.name = "8bpc_10bpp";
            defDscConfig.configFn = directory + "rc_8bpc_10bpp.cfg";
            list.Add(defDscConfig);

            defDscConfig = new DSCConfig();
            defDscConfig.name = "8bpc_12bpp";
            defDscConfig.configFn = directory + "rc_8bpc_12bpp.cfg";
            list.Add(defDscConfig);

            defDscConfig = new DSCConfig();
            defDscConfig.name = "10bpc_8bpp";
            defDscConfig.configFn = directory + "rc_10bpc_8bpp.cfg";
            list.Add(defDscConfig);

            defDscConfig = new DSCConfig();
            defDscConfig.name = "10bpc_10bpp";
            defDscConfig.configFn = directory + "rc_10bpc_10bpp.cfg";
            list.Add(defDscConfig);

            defDscConfig = new DSCConfig();
            defDscConfig.name = "10bpc_12bpp";
            defDscConfig.configFn = directory + "rc_10bpc_12bpp.cfg";
            list.Add(defDscConfig);

            defDscConfig = new DSCConfig();
            defDscConfig.name = "10bpc_15bpp";
            defDscConfig.configFn = directory + "rc_10bpc_15bpp.cfg";
            list.Add(defDscConfig);

            defDscConfig = new DSCConfig();
            defDscConfig.name = "12bpc_8bpp";
            defDscConfig.configFn = directory + "rc_12bpc_8bpp.cfg";
            list.Add(defDscConfig);

            defDscConfig = new DSCConfig();
            defDscConfig.name = "12bpc_10bpp";
            defDscConfig.configFn = directory + "rc_12bpc_10bpp.cfg";
            list.Add(defDscConfig);

            defDscConfig = new DSCConfig();
            defDscConfig.name = "12bpc_12bpp";
            defDscConfig.configFn = directory + "rc_12bpc_12bpp.cfg";
            list.Add(defDscConfig);

            defDscConfig = new DSCConfig();
            defDscConfig.name = "12bpc_15bpp";
            defDscConfig.configFn = directory + "rc_12bpc_15bpp.cfg";
            list.Add(defDscConfig);

            return list;
        }

        /// <summary>
        /// If the editor is not canceled, its list and sort flag are adopted and the current config
        /// is matched against the new list.
        /// </summary>
        private void EditConfigListButton_Click(object sender, EventArgs e)
        {
            ListDlg<DSCConfig> listDlg = new ListDlg<DSCConfig>(m_definedConfigs, m_sortConfigs, ConfigRenameCallback, ConfigListDefaultCallback);

            listDlg.ShowDialog();

            if (!listDlg.m_cancel)
            {
                m_definedConfigs = listDlg.m_list;
                m_sortConfigs = listDlg.m_sort;
                UpdateConfigCombo(m_config, true);
            }

        }

        /// <summary>
        /// Saves the control values under a name the user enters, replacing a same-named entry in
        /// place after confirmation or adding a new one, then selects it.
        /// </summary>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            toolStripStatusLabel1.Text = "";
            DSCConfig config = new DSCConfig();

            if (!GetData(config,true))
                return;

            m_config = config;

            TextFieldEntry entry = new TextFieldEntry("Name DSC Config", "Save DSC config as:", "Config Name", TextFieldEntry.ENTRY_FIELD_STRING, m_derivedConfigName);

            entry.ShowDialog(this);
            if (!entry.m_changed)
            {
                toolStripStatusLabel1.Text = "Save canceled.";
                return;
            }

            string configName = (string)entry.m_value;
            m_config.name = configName;

            // Find and FindIndex use the same test, so idx is foundConfig's position and Remove
            // then Insert keeps the entry where it was.
            DSCConfig foundConfig = m_definedConfigs.Find(x => x.name == configName);
            if (foundConfig != null)
            {
                if (!MsgBox.OKCancel(string.Format("Replace existing DSC config definition for {0}?", configName), "Confirm", MessageBoxDefaultButton.Button2))
                {
                    toolStripStatusLabel1.Text = "Save canceled.";
                    return;
                }

                int idx = m_definedConfigs.FindIndex(x => x.name == configName);
                m_definedConfigs.Remove(foundConfig);
                m_definedConfigs.Insert(idx, m_config);
            } else
                Util.AddItemToSortedList(m_config, m_definedConfigs, "DSC config list", true, ref m_sortConfigs);

            // leaveCustom is false here because the saved config is now in the list and should be
            // found and selected.
            UpdateConfigCombo(m_config, false);

            if (foundConfig == null)
                toolStripStatusLabel1.Text = string.Format("New DSC config saved ({0}).", configName);
            else
                toolStripStatusLabel1.Text = string.Format("Saved changes to DSC config ({0}).", configName);
        }

        private void ArgTextBox_Leave(object sender, EventArgs e)
        {
            CheckDefaultConfig();
        }

        private void Enable422CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            CheckDefaultConfig();
        }
        private void UseYUVInputCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            CheckDefaultConfig();
        }

        private void BlockPredEnableCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            CheckDefaultConfig();
        }

        /// <summary>
        /// Lets the user pick a .cfg file; the config is re-checked whether or not a file was
        /// chosen.
        /// </summary>
        private void BrowseButton_Click(object sender, EventArgs e)
        {
            string newFn = "";

            string[] fileExtFilters = new string[] { "cfg"};

            bool success = FileIO.BrowseOpenFile(ConfigFileTextBox.Text, true, ref newFn, fileExtFilters);

            if (success)
            {
                ConfigFileTextBox.Text = newFn;
                ConfigFileTextBox.SelectionStart = newFn.Length;
            }

            CheckDefaultConfig();
        }

        private void ConfigFileComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckDefaultConfig();
        }
    }
}
