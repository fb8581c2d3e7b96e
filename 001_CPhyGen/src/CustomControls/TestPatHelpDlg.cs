/*
 * Shows a read-only, two-column help table of test pattern name formats and what their
 * placeholders mean. The constructor calls InitDlg, which builds the controls, styles the grid,
 * fills its rows through FillGridRow and sets the grid height to fit those rows. When the form
 * loads, the Load handler sizes the grid width from the auto-sized columns and fits the form
 * around the grid. That handler relies on the height that InitDlg already set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace CustomControls
{
    public class TestPatHelpDlg : Form
    {
        #region Private Fields
        private IContainer components;
        private DataGridView Grid;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;

        #endregion

        #region Public Methods
        public TestPatHelpDlg(
            string title)
        {
            InitDlg(title);
        }

        #endregion

        #region Public Funcs
        /// <summary>
        /// Writes one row and grows the grid when the row does not exist yet. For example, with
        /// RowCount 4, a call with rowInx 4 raises RowCount to 6. The ten calls in InitDlg then end
        /// with exactly 10 rows: the count grows at rows 4, 6 and 8.
        /// </summary>
        public void FillGridRow(
            int rowInx,
            string shortcut,
            string desc)
        {
            if (rowInx >= Grid.RowCount)
            {
                Grid.RowCount = rowInx + 2;
            }
            Grid[0, rowInx].Value = shortcut;
            Grid[1, rowInx].Value = desc;
        }

        /// <summary>
        /// Runs InitializeComponent first, so Grid and its columns exist before any property below
        /// touches them.
        /// </summary>
        public void InitDlg(
            string title)
        {
            InitializeComponent();
            StartPosition = FormStartPosition.CenterParent;
            BelriTia.ColorMgr.UpdateColors(this);
            Text = title;

            // Set up grid stuff.
            Grid.GridColor = Color.FromArgb(255, 80, 80, 80);
            Grid.RowTemplate.Height = 20;
            // The designer already added two columns, so this keeps them. The header texts below
            // then replace the designer's "Shortcut" text.
            Grid.ColumnCount = 2;
            Grid.RowCount = 4;
            Grid.Columns[0].HeaderText = "Pattern";
            Grid.Columns[1].HeaderText = "Description";
            Grid.AllowUserToAddRows = false;
            Grid.AllowUserToDeleteRows = false;
            Grid.AllowUserToResizeRows = false;
            Grid.AllowUserToOrderColumns = false;
            Grid.AllowUserToResizeColumns = false;
            Grid.ShowCellToolTips = false;
            // No scroll bars are needed because the grid's height is set to fit every row at the
            // end of this method.
            Grid.ScrollBars = ScrollBars.None;
            Grid.DefaultCellStyle.Font = new Font("Terminal", 8);
            // The form's BackColor is read after the color update call. Because the selection
            // color also uses it, selected cells look the same as unselected ones.
            Grid.DefaultCellStyle.BackColor = BackColor;
            Grid.DefaultCellStyle.ForeColor = Color.White;
            Grid.DefaultCellStyle.SelectionBackColor = BackColor;
            Grid.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            Grid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            Grid.RowHeadersVisible = false;
            Grid.RowHeadersDefaultCellStyle.BackColor = Clr.GridHdrBgClr;
            Grid.RowHeadersDefaultCellStyle.ForeColor = Clr.GridHdrFgClr;

            // All of the following is needed to make the header color appear.
            Grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            Grid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            for (int c = 0; c < Grid.Columns.Count; ++c)
            {
                // The subsequent property modifications do not have any effect unless the column's AutoSizeMode property is first explicitly set to AllCells:
                Grid.Columns[c].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            }
            Grid.ColumnHeadersDefaultCellStyle.BackColor = Clr.GridHdrBgClr;
            Grid.ColumnHeadersDefaultCellStyle.ForeColor = Clr.GridHdrFgClr;
            Grid.ColumnHeadersDefaultCellStyle.SelectionBackColor = Clr.ScaleClr(Clr.GridHiliteClr, 0.4);
            Grid.ColumnHeadersDefaultCellStyle.SelectionForeColor = Color.White;
            Grid.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            Grid.ColumnHeadersDefaultCellStyle.Font = new Font("Terminal", 7);
            int rowInx = 0;
            FillGridRow(rowInx++, "SOLID_<R>_<G>_<B>", "Single color image with <R>, <G>, <B> components");
            FillGridRow(rowInx++, "RAMP_<hvmask>_<rgbmask>", "Horizontal, vertical, or diagonal ramp in R, G, and/or B");
            FillGridRow(rowInx++, "RAMP_<hvmask>", "Monochrome horizontal, vertical, or diagonal ramp");
            FillGridRow(rowInx++, "RAMP", "Monochrome horizontal ramp");
            FillGridRow(rowInx++, "GRID_<on_cnt>_<off_cnt>_<solid_line_cnt>_<var_line_cnt>", "Monochrome grid");
            FillGridRow(rowInx++, "GRID_<on_cnt>_<off_cnt>", "Monochrome h/v symmetric grid");
            // The empty row separates the pattern forms from the placeholder definitions that
            // follow.
            FillGridRow(rowInx++, "", "");
            FillGridRow(rowInx++, "<R>/<G>/<B>", "8-bit color values");
            FillGridRow(rowInx++, "<hvmask>", "2 bit integer: bit1 == enable horizontal; bit0 == enable vertical");
            FillGridRow(rowInx++, "<rgbmask>", "3 bit integer: bit2 == enable red bit1 == enable green; bit0 == enable blue");
            // rowInx is now the number of rows filled. For example, 10 rows at 20 pixels give 200,
            // plus the header height plus 4 pixels of border.
            Grid.Height = rowInx * Grid.RowTemplate.Height + Grid.ColumnHeadersHeight + 4;
            Grid.Refresh();
        }

        #endregion

        #region Protected Methods
        protected override void Dispose(
            bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Private Methods
        private void CloseButton_Click(
            object sender,
            EventArgs e)
        {
        }

        /// <summary>
        /// Runs after InitDlg, when the AllCells auto-sizing has set the column widths. The grid
        /// gets 5 pixels more than the summed widths, and the form adds 20 pixels of width and 30
        /// of height around the grid.
        /// </summary>
        private void TestPatHelpDlg_Load(
            object sender,
            EventArgs e)
        {
            int gridWidth = 0;
            for (int c = 0; c < Grid.Columns.Count; ++c)
            {
                gridWidth += Grid.Columns[c].Width;
            }
            Grid.Width = gridWidth + 5;
            Width = Grid.Width + 20;
            Height = Grid.Height + 30;
        }

        private void TestPatHelpDlg_FormClosing(
            object sender,
            FormClosingEventArgs e)
        {
        }

        /// <summary>
        /// Creates the grid and four columns but adds only Column1 and Column2 to the grid.
        /// BeginInit/EndInit and SuspendLayout/ResumeLayout bracket the setup so that layout is
        /// applied once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TestPatHelpDlg));
            Grid = new DataGridView();
            dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            Column1 = new DataGridViewTextBoxColumn();
            Column2 = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)Grid).BeginInit();
            SuspendLayout();

            // Grid
            Grid.AllowUserToAddRows = false;
            Grid.AllowUserToDeleteRows = false;
            Grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            Grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            Grid.Columns.AddRange(new DataGridViewColumn[] { Column1, Column2 });
            Grid.Location = new Point(1, 1);
            Grid.Name = "Grid";
            Grid.ReadOnly = true;
            Grid.RowHeadersVisible = false;
            Grid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            Grid.Size = new Size(257, 494);
            Grid.TabIndex = 4;

            // dataGridViewTextBoxColumn1
            dataGridViewTextBoxColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewTextBoxColumn1.Frozen = true;
            dataGridViewTextBoxColumn1.HeaderText = "Shortcut";
            dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            dataGridViewTextBoxColumn1.ReadOnly = true;
            dataGridViewTextBoxColumn1.Resizable = DataGridViewTriState.False;
            dataGridViewTextBoxColumn1.SortMode = DataGridViewColumnSortMode.NotSortable;

            // dataGridViewTextBoxColumn2
            dataGridViewTextBoxColumn2.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            dataGridViewTextBoxColumn2.Frozen = true;
            dataGridViewTextBoxColumn2.HeaderText = "Description";
            dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            dataGridViewTextBoxColumn2.ReadOnly = true;
            dataGridViewTextBoxColumn2.Resizable = DataGridViewTriState.False;
            dataGridViewTextBoxColumn2.SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridViewTextBoxColumn2.Width = 207;

            // Column1
            Column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            Column1.Frozen = true;
            Column1.HeaderText = "Shortcut";
            Column1.Name = "Column1";
            Column1.ReadOnly = true;
            Column1.Resizable = DataGridViewTriState.False;
            Column1.SortMode = DataGridViewColumnSortMode.NotSortable;
            Column1.Width = 53;

            // Column2
            Column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            Column2.HeaderText = "Description";
            Column2.Name = "Column2";
            Column2.ReadOnly = true;
            Column2.Resizable = DataGridViewTriState.False;
            Column2.SortMode = DataGridViewColumnSortMode.NotSortable;
            Column2.Width = 66;

            // TestPatHelpDlg
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(555, 497);
            Controls.Add(Grid);
            FormBorderStyle = FormBorderStyle.Fixed3D;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(2);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "TestPatHelpDlg";
            ShowIcon = false;
            ShowInTaskbar = false;
            SizeGripStyle = SizeGripStyle.Hide;
            Text = "Shortcut Help";
            TopMost = true;
            Load += new EventHandler(TestPatHelpDlg_Load);
            FormClosing += new FormClosingEventHandler(TestPatHelpDlg_FormClosing);
            ((ISupportInitialize)Grid).EndInit();
            ResumeLayout(false);
        }

        #endregion
    }
}
