/*
 * Holds recent file paths in m_files, newest first and at most m_maxEntries long, and mirrors them
 * as items in the owner menu. Every change to m_files ends in RebuildMenu. It removes the items
 * added last time and inserts a fresh set, so item tags match current list positions. The
 * constructor loads the list, but changes reach the registry only when the caller calls
 * SaveToRegistry.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;

namespace CustomControls
{
    /// <summary>
    /// Most recently used file list shown inline in a menu: the entries are inserted right after
    /// the placeholder item, which shows (disabled) only while the list is empty. The list is kept
    /// in HKCU under the given key as values File1..FileN, newest first.
    /// </summary>
    public class MruStripMenuInline
    {
        ToolStripMenuItem m_ownerMenu;
        ToolStripMenuItem m_recentMenu;
        Action<int, string> m_clickedHandler;
        int m_maxEntries;
        List<string> m_files = new List<string>();
        List<ToolStripMenuItem> m_items = new List<ToolStripMenuItem>();

        public MruStripMenuInline(ToolStripMenuItem ownerMenu, ToolStripMenuItem recentMenu, Action<int, string> clickedHandler,
                                  string registryKeyName, int maxEntries)
        {
            m_ownerMenu = ownerMenu;
            m_recentMenu = recentMenu;
            m_clickedHandler = clickedHandler;
            m_maxEntries = maxEntries;
            // Kept disabled so the placeholder can't be clicked while it shows.
            m_recentMenu.Enabled = false;
            LoadFromRegistry(registryKeyName);
        }

        public void AddFile(string filename)
        {
            // Removing first moves a known path to the front without a duplicate. With max 4 and
            // a, b, c, d, adding c gives c, a, b, d; adding e then gives e, c, a, b.
            m_files.Remove(filename);
            m_files.Insert(0, filename);
            if (m_files.Count > m_maxEntries)
                m_files.RemoveRange(m_maxEntries, m_files.Count - m_maxEntries);
            RebuildMenu();
        }

        public void RemoveFile(int number)
        {
            if (number < 0 || number >= m_files.Count)
                return;
            m_files.RemoveAt(number);
            RebuildMenu();
        }

        public void SetFirstFile(int number)
        {
            // Index 0 is already first, so it and out-of-range numbers do nothing.
            if (number <= 0 || number >= m_files.Count)
                return;
            string filename = m_files[number];
            m_files.RemoveAt(number);
            m_files.Insert(0, filename);
            RebuildMenu();
        }

        public void RemoveAll()
        {
            m_files.Clear();
            RebuildMenu();
        }

        public void SaveToRegistry(string registryKeyName)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registryKeyName))
            {
                // Old File values are deleted first so entries beyond a shorter new list don't
                // stay behind.
                foreach (string name in key.GetValueNames())
                    if (name.StartsWith("File"))
                        key.DeleteValue(name);

                for (int i = 0; i < m_files.Count; i++)
                    key.SetValue("File" + (i + 1).ToString(), m_files[i]);
            }
        }

        void LoadFromRegistry(string registryKeyName)
        {
            m_files.Clear();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(registryKeyName))
            {
                if (key != null)
                {
                    // Reads File1 upward and stops at the first missing value, skipping empty and
                    // repeated paths. At most m_maxEntries values are read.
                    for (int i = 1; i <= m_maxEntries; i++)
                    {
                        string filename = key.GetValue("File" + i.ToString()) as string;
                        if (filename == null)
                            break;
                        if (filename != "" && !m_files.Contains(filename))
                            m_files.Add(filename);
                    }
                }
            }
            RebuildMenu();
        }

        void RebuildMenu()
        {
            foreach (ToolStripMenuItem item in m_items)
                m_ownerMenu.DropDownItems.Remove(item);
            m_items.Clear();

            // The entries go right after the placeholder. The old items were removed first, so
            // this index is still correct.
            int pos = m_ownerMenu.DropDownItems.IndexOf(m_recentMenu) + 1;
            for (int i = 0; i < m_files.Count; i++)
            {
                // Entries 1 to 9 get an & so their digit is the access key. An & in a path is
                // doubled so it shows as a plain character; the third entry reads &3, two spaces,
                // then the path.
                string label = (i < 9 ? "&" : "") + (i + 1).ToString() + "  " + m_files[i].Replace("&", "&&");
                ToolStripMenuItem item = new ToolStripMenuItem(label);
                // The index into m_files, read back by OnMruClick.
                item.Tag = i;
                item.BackColor = m_recentMenu.BackColor;
                item.ForeColor = m_recentMenu.ForeColor;
                item.Click += new EventHandler(OnMruClick);
                m_ownerMenu.DropDownItems.Insert(pos + i, item);
                m_items.Add(item);
            }
            m_recentMenu.Visible = (m_files.Count == 0);
        }

        void OnMruClick(object sender, EventArgs e)
        {
            int number = (int)((ToolStripMenuItem)sender).Tag;
            m_clickedHandler(number, m_files[number]);
        }
    }
}
