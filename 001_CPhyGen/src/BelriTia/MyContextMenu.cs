/*
 * Keeps one ContextMenuStrip and one name-to-item dictionary shared by every level. AddMenuLevel
 * finds the parent by name, or creates it at the top, then attaches children not yet seen. NewItem
 * registers each item it builds. A click on a leaf passes its raw name to the callback, and
 * ClearMenu empties the strip and the dictionary together.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BelriTia
{
    /// <summary>
    /// Cascading drop-down menu for MyComboBox. A level is a named item with its child items; a
    /// level whose name is already in the menu gets its children attached below that item.
    /// Clicking an item without children reports its name.
    /// </summary>
    public class MyContextMenu
    {
        public delegate void MenuClickCallback(string name);

        ContextMenuStrip m_strip = new ContextMenuStrip();
        MenuClickCallback m_callback;
        /// <summary>
        /// Holds top-level and child items alike, keyed by raw name; it lets a later level find its
        /// parent.
        /// </summary>
        Dictionary<string, ToolStripMenuItem> m_items = new Dictionary<string, ToolStripMenuItem>();

        public MyContextMenu(MyComboBox owner, MenuClickCallback callback)
        {
            m_callback = callback;
            m_strip.Font = owner.Font;
        }

        public void ClearMenu()
        {
            m_strip.Items.Clear();
            m_items.Clear();
        }

        public void SetMenuWidth(int width)
        {
            m_strip.MinimumSize = new Size(width, 0);
        }

        public void AddMenuLevel(string name, string[] items)
        {
            ToolStripMenuItem parent;
            if (!m_items.TryGetValue(name, out parent))
            {
                parent = NewItem(name);
                m_strip.Items.Add(parent);
            }

            // A null list still leaves the parent item created or found.
            if (items == null)
                return;

            foreach (string item in items)
            {
                // A name already anywhere in the menu is skipped, so if "A" is a top item, it is
                // not added again under "B".
                if (!m_items.ContainsKey(item))
                    parent.DropDownItems.Add(NewItem(item));
            }
        }

        public void Show(MyComboBox control, int x, int y)
        {
            m_strip.Show(control, x, y);
        }

        ToolStripMenuItem NewItem(string name)
        {
            // "&" is doubled so "R&D" shows literally instead of marking an access key; Tag keeps
            // the raw name for the callback.
            ToolStripMenuItem item = new ToolStripMenuItem(name.Replace("&", "&&"));
            item.Tag = name;
            item.Click += new EventHandler(Item_Click);
            m_items[name] = item;
            return item;
        }

        void Item_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            if (item.HasDropDownItems)
                return;
            m_callback((string)item.Tag);
        }
    }
}
