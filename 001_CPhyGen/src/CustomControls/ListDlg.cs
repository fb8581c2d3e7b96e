/*
 * Lets the user edit a private copy of a list in a modal dialog. SetItems copies the items and
 * takes each one's ToString as its shown name, so m_items and m_names are parallel lists of the
 * same order and count. Sorting, deleting and restoring defaults change both together, and
 * FillListBox redraws the box from m_names. A rename changes only m_names; OKButton_Click later
 * finds renamed entries by comparing each name with its item's ToString.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BelriTia;

namespace CustomControls
{
    /// <summary>
    /// Edits a copy of a named list: rename, delete, sort and restore defaults. Renames are held
    /// back and passed to the rename callback only on OK, so Cancel leaves the caller's items as
    /// they were. After ShowDialog, m_cancel is false on OK, and m_list and m_sort hold the result.
    /// </summary>
    public class ListDlg<T> : Form
    {
        public List<T> m_list;
        public bool m_sort;
        /// <summary>
        /// Starts true, so any close other than OK, whether Cancel, Esc or the title-bar close box,
        /// reports a cancel.
        /// </summary>
        public bool m_cancel = true;

        Action<T, string> m_renameCallback;
        Func<List<T>> m_listDefaultCallback;
        /// <summary>
        /// The working copy, index-aligned with m_names. Every step that reorders or removes an
        /// entry must do the same to both lists.
        /// </summary>
        List<T> m_items;
        List<string> m_names = new List<string>();

        ListBox ItemListBox = new ListBox();
        Button RenameButton = new Button();
        Button DeleteButton = new Button();
        Button DefaultsButton = new Button();
        CheckBox SortCheckBox = new CheckBox();
        Button OKButton = new Button();
        Button CnclButton = new Button();

        public ListDlg(List<T> list, bool sort, Action<T, string> renameCallback, Func<List<T>> listDefaultCallback)
        {
            m_list = list;
            m_sort = sort;
            m_renameCallback = renameCallback;
            m_listDefaultCallback = listDefaultCallback;
            SetItems(list);

            Text = "Edit List";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 330);

            ItemListBox.SetBounds(12, 12, 250, 306);
            // Double-clicking an entry runs the same rename path as the button.
            ItemListBox.DoubleClick += new EventHandler(RenameButton_Click);
            RenameButton.SetBounds(274, 12, 94, 28);
            RenameButton.Text = "Rename...";
            RenameButton.Click += new EventHandler(RenameButton_Click);
            DeleteButton.SetBounds(274, 46, 94, 28);
            DeleteButton.Text = "Delete";
            DeleteButton.Click += new EventHandler(DeleteButton_Click);
            DefaultsButton.SetBounds(274, 80, 94, 28);
            DefaultsButton.Text = "Defaults";
            DefaultsButton.Click += new EventHandler(DefaultsButton_Click);
            SortCheckBox.SetBounds(274, 118, 94, 22);
            SortCheckBox.Text = "Sort";
            SortCheckBox.Checked = sort;
            SortCheckBox.CheckedChanged += new EventHandler(SortCheckBox_CheckedChanged);
            OKButton.SetBounds(274, 256, 94, 28);
            OKButton.Text = "OK";
            OKButton.Click += new EventHandler(OKButton_Click);
            CnclButton.SetBounds(274, 290, 94, 28);
            CnclButton.Text = "Cancel";
            // Cancel closes the dialog through its DialogResult with no handler, so m_cancel stays
            // true and no rename callback runs.
            CnclButton.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { ItemListBox, RenameButton, DeleteButton, DefaultsButton, SortCheckBox, OKButton, CnclButton });
            CancelButton = CnclButton;
            ColorMgr.UpdateColors(this);

            if (sort)
                SortItems();
            FillListBox(0);
        }

        void SetItems(List<T> list)
        {
            // Copies the list so deletes and reorders never touch the list passed in.
            m_items = new List<T>(list);
            m_names.Clear();
            foreach (T item in m_items)
                m_names.Add(item.ToString());
        }

        void SortItems()
        {
            List<int> order = new List<int>();
            for (int i = 0; i < m_items.Count; i++)
                order.Add(i);
            List<string> names = m_names;
            // Sorts indices rather than items, so both lists can be permuted the same way.
            // Case-insensitive ties fall back to the old index, so names b, A, a sort to A, a, b.
            order.Sort(delegate(int a, int b)
            {
                int c = String.Compare(names[a], names[b], StringComparison.OrdinalIgnoreCase);
                return (c != 0) ? c : a.CompareTo(b);
            });

            List<T> items = new List<T>();
            List<string> sortedNames = new List<string>();
            foreach (int i in order)
            {
                items.Add(m_items[i]);
                sortedNames.Add(m_names[i]);
            }
            m_items = items;
            m_names = sortedNames;
        }

        void FillListBox(int selInx)
        {
            ItemListBox.Items.Clear();
            foreach (string name in m_names)
                ItemListBox.Items.Add(name);
            if (m_names.Count > 0)
                ItemListBox.SelectedIndex = Math.Min(Math.Max(selInx, 0), m_names.Count - 1);
        }

        void RenameButton_Click(object sender, EventArgs e)
        {
            int inx = ItemListBox.SelectedIndex;
            if (inx < 0)
                return;

            TextFieldEntry dlg = new TextFieldEntry("Rename", "Rename " + m_names[inx] + " as:", "Name",
                                                    TextFieldEntry.ENTRY_FIELD_STRING, m_names[inx]);
            dlg.ShowDialog(this);
            if (!dlg.m_changed)
                return;

            string name = (string)dlg.m_value;
            if (name == "")
            {
                MsgBox.OK("The name can't be empty.");
                return;
            }
            // The match is exact and case-sensitive. The entry's own index is excluded, so keeping
            // its current name passes.
            int found = m_names.IndexOf(name);
            if (found >= 0 && found != inx)
            {
                MsgBox.OK("An entry named " + name + " already exists.");
                return;
            }

            m_names[inx] = name;
            // The item is taken before sorting so its new position can be found and reselected.
            // IndexOf returns the first equal item.
            T item = m_items[inx];
            if (SortCheckBox.Checked)
                SortItems();
            FillListBox(m_items.IndexOf(item));
        }

        void DeleteButton_Click(object sender, EventArgs e)
        {
            int inx = ItemListBox.SelectedIndex;
            if (inx < 0)
                return;
            m_items.RemoveAt(inx);
            m_names.RemoveAt(inx);
            // Passing the old index selects the entry that moved up into that place, or the new
            // last entry if the last one was deleted.
            FillListBox(inx);
        }

        void DefaultsButton_Click(object sender, EventArgs e)
        {
            if (!MsgBox.YesNo("Replace the list with the default entries?"))
                return;
            // Names are rebuilt from the defaults' ToString, so renames not yet confirmed with OK
            // are dropped.
            SetItems(m_listDefaultCallback());
            if (SortCheckBox.Checked)
                SortItems();
            FillListBox(0);
        }

        void SortCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!SortCheckBox.Checked)
                return;
            int inx = ItemListBox.SelectedIndex;
            T item = (inx >= 0) ? m_items[inx] : default(T);
            SortItems();
            FillListBox((inx >= 0) ? m_items.IndexOf(item) : 0);
        }

        void OKButton_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < m_items.Count; i++)
            {
                // Only entries whose name now differs from the item's ToString go to the callback,
                // once each, in the final list order.
                if (m_names[i] != m_items[i].ToString())
                    m_renameCallback(m_items[i], m_names[i]);
            }
            // The caller gets the dialog's working copy, with deletions, defaults and sort order
            // applied.
            m_list = m_items;
            m_sort = SortCheckBox.Checked;
            m_cancel = false;
            DialogResult = DialogResult.OK;
        }
    }
}
