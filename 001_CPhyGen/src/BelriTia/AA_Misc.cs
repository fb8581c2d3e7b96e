/*
 * Supplies shared WinForms helpers: a growable array, colour theming for a control tree, a custom
 * tool strip renderer, an owner-drawn tab control, and a dialog that shows an image file. ColorMgr
 * reads the Clr palette and pushes it onto MsgBox and onto every control in the list
 * Util.BuildControlList returns. It also refreshes any CustomTabControl so that the user-painted
 * tabs pick up the new colours. CustomTabControl can collapse to its tab strip when a chosen tab
 * is selected, and it can refuse selection of disabled pages. ImageViewDlg runs its whole decode,
 * convert and display sequence in its constructor, reporting failures through the supplied status
 * callback.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Linq;
using System.Drawing.Drawing2D;
using System.IO.Ports;

namespace BelriTia
{
    /// <summary>
    /// Array wrapper whose capacity (Length) is separate from the write position (CurInx). Add
    /// appends at CurInx and grows the backing array when it is full, while the indexer reads and
    /// writes any slot below capacity regardless of CurInx.
    /// </summary>
    [DebuggerDisplay("CurInx = {CurInx},Length = {Length}")]
    internal class DynArr<T>
    {
        /// <summary>
        /// Backing storage; its length is the capacity, not the number of elements added.
        /// </summary>
        private T[] m_arr;
        /// <summary>
        /// Next slot Add writes to, which is also the count of appended elements. The public setter
        /// lets callers rewind or skip it.
        /// </summary>
        private int m_curInx;

        public T this[int index]
        { get { return m_arr[index]; }
          set { m_arr[index] = value; }
        }

        /// <summary>
        /// Capacity of the backing array, not the number of elements added.
        /// </summary>
        public int Length
        {
            get { return m_arr.Length; }
        }
        public int CurInx { get{ return m_curInx; }
                            set { m_curInx = value; } }

        public DynArr()
        {
            m_arr = new T[100];
        }
        public DynArr(int capacity)
        {
            m_arr = new T[capacity];
        }

        /// <summary>
        /// Grows or shrinks the storage through Array.Resize; elements beyond a smaller capacity
        /// are dropped, and CurInx is left unchanged.
        /// </summary>
        public void Resize(int capacity)
        {
            Array.Resize(ref m_arr, capacity);
        }

        public void Add(T elem)
        {
            // Growth happens only when the write position reaches capacity; with the default 100
            // slots, the 101st Add resizes to 200 before storing.
            if (m_curInx >= m_arr.Length)
            {
                Array.Resize(ref m_arr, 2 * m_curInx); // some inefficiency
            }
            m_arr[m_curInx++] = elem;
        }
    };

    public static class ColorMgr
    {
        /// <summary>
        /// Reassigns palette colours to the MsgBox statics, to the parent control, and to each
        /// control in the list built from parentCtl.Controls. Call it again after Clr changes for
        /// the new colours to take effect.
        /// </summary>
        public static void UpdateColors(Control parentCtl)
        {
            MsgBox.m_backColor = Clr.FormBgClr;
            MsgBox.m_foreColor = Clr.FormFgClr;
            MsgBox.m_buttonBackColor = Clr.ButtonBgClr;
            MsgBox.m_buttonForeColor = Clr.ButtonFgClr;
            parentCtl.BackColor = Clr.FormBgClr;
            parentCtl.ForeColor = Clr.FormFgClr;

            // The type tests are separate ifs rather than else-ifs, so a control matching more
            // than one test gets the colours of the last match.
            foreach (Control ctl in Util.BuildControlList(parentCtl.Controls))
            {
                if (ctl is Button)
                {
                    ctl.BackColor = Clr.ButtonBgClr;
                    ctl.ForeColor = Clr.ButtonFgClr;
                }
                if (ctl is StatusStrip)
                {
                    ctl.ForeColor = Clr.MenuItemFgClr;
                    ctl.BackColor = Clr.MenuBgClr;
                }
                if (ctl is MenuStrip)
                {
                    ctl.ForeColor = Clr.MenuItemFgClr;
                    ctl.BackColor = Clr.MenuBgClr;
                }
                if (ctl is ListBox)
                {
                    ctl.BackColor = Clr.ListBoxBgClr;
                    ctl.ForeColor = Clr.ListBoxFgClr;
                }
                if ((ctl is Form) || (ctl is TabPage) || (ctl is Panel) || (ctl is GroupBox))
                {
                    ctl.BackColor = Clr.FormBgClr;
                    ctl.ForeColor = Clr.FormFgClr;
                }
                // A CustomTabControl paints its own tabs from Clr, so it is refreshed here to
                // redraw with the new palette.
                if (ctl is CustomTabControl)
                {
                    ctl.BackColor = Clr.FormBgClr;
                    ctl.ForeColor = Clr.FormFgClr;
                    ctl.Refresh();
                }
            }
        }

    }

    /// <summary>
    /// Tool strip renderer that paints menus, separators, arrows and borders from the Clr palette.
    /// Item text may also carry an inline "RGB(r,g,b)" prefix that sets its own colour.
    /// </summary>
    class CustomProfessionalRenderer : ToolStripProfessionalRenderer
    {
        /// <summary>
        /// Pen width of the line drawn along the strip's bottom edge; zero or less suppresses that
        /// line.
        /// </summary>
        public float bottomEdgeHiliteWidth = 1;
        /// <summary>
        /// Pen width of the line drawn along the strip's top edge; zero or less suppresses that
        /// line.
        /// </summary>
        public float topEdgeHiliteWidth = 1;
        /// <summary>
        /// Lets the base renderer draw its border first, then overdraws top and bottom lines across
        /// the full strip width in ToolStripBorderClr.
        /// </summary>
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
            Rectangle rc = new Rectangle();
            base.OnRenderToolStripBorder(e);
            rc = e.ToolStrip.Bounds;
            using (Pen bottomPen = new Pen(Clr.ToolStripBorderClr))
            {
                if (topEdgeHiliteWidth > 0)
                {
                    bottomPen.Width = topEdgeHiliteWidth;
                    e.Graphics.DrawLine(bottomPen, new Point(0, 0), new Point(rc.Width, 0));
                }
                if (bottomEdgeHiliteWidth > 0)
                {
                    bottomPen.Width = bottomEdgeHiliteWidth;
                    e.Graphics.DrawLine(bottomPen, new Point(0, rc.Height), new Point(rc.Width, rc.Height));
                }
            }
        }

        /// <summary>
        /// Replaces the default submenu arrow with a white right-pointing triangle inside the
        /// item's content rectangle.
        /// </summary>
        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            GraphicsPath p = new GraphicsPath();
            Color arrowColor = Clr.MenuItemFgClr;
            Rectangle rc = new Rectangle();
            rc = e.Item.ContentRectangle;
            // Tip sits 7 px left of the right edge at mid-height, and the base is 14 px left of
            // the right edge, inset 6 px from top and bottom.
            Point[] pts = new Point[] { 
                new Point(rc.Right - 7, (rc.Top + rc.Bottom) / 2),
                new Point(rc.Right - 14, rc.Bottom - 6),
                new Point(rc.Right - 14, rc.Top + 6)};
            p.AddPolygon(pts);
            using (Brush br = new SolidBrush(Color.White))
            {
                e.Graphics.FillPath(br, p);
            }
        }

        protected override void OnRenderToolStripStatusLabelBackground(ToolStripItemRenderEventArgs e)
        {
            base.OnRenderToolStripStatusLabelBackground(e);
        }
        /// <summary>
        /// Fills the separator area with the menu item background, then draws a 2 px line in
        /// ToolStripSeparatorClr near the top, 10 px in from each side.
        /// </summary>
        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            Rectangle rc = new Rectangle();
            int margin = 10;
            Color color = Clr.MenuItemFgClr;
            Color bgColor = Clr.MenuItemBgClr;
            rc = e.Item.ContentRectangle;
            // Shifting up-left by 1 and then inflating by 2 horizontally and 3 vertically on each
            // side makes the fill overlap the neighbouring items' edges.
            rc.Offset(-1, -1);
            rc.Inflate(2, 3);
            using (Brush br = new SolidBrush(bgColor))
            {
                e.Graphics.FillRectangle(br, rc);
            }
            using (Pen pen = new Pen(Clr.ToolStripSeparatorClr))
            {
                pen.Width = 2;
                // The right end uses the inflated width, so for a 100 px content width (104 after
                // inflating) the line runs from x 10 to x 95.
                e.Graphics.DrawLine(pen, new Point(margin, 1), new Point(rc.Width - margin + 1, 1));
            }
        }

        /// <summary>
        /// Paints the item background itself instead of calling the base, using the highlight
        /// colour while the item is selected.
        /// </summary>
        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            Rectangle rc = new Rectangle();
            ToolStrip ts = G.mainFrm.MainMenuStrip;
            rc = e.Item.ContentRectangle;
            // Moving up 1 and growing 2 px on each side vertically extends the fill 1 px above and
            // 3 px below the content rectangle.
            rc.Offset(0, -1);
            rc.Inflate(0, 2);
            if (e.Item.Selected)
            {
                using (Brush br = new SolidBrush(Clr.MenuItemHiliteBgClr))
                {
                    e.Graphics.FillRectangle(br, rc);
                }
            }
            else
            {
                using (Brush br = new SolidBrush(Clr.MenuItemBgClr))
                {
                    e.Graphics.FillRectangle(br, rc);
                }
            }
        }

        /// <summary>
        /// Draws item text in MenuItemFgClr unless the text starts with "RGB(" followed by three
        /// parseable integers. In that case the prefix through the first ')' is removed and those
        /// integers become the text colour.
        /// </summary>
        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            try
            {
                e.TextColor = Clr.MenuItemFgClr;
                if ((e.Text.Length > 4) && (e.Text.Substring(0, 4) == "RGB("))
                {
                    char[] delimiters = new char[] { ' ', '(', ')', ',' };
                    // Example: "RGB(255, 0, 0) Red" splits into RGB, 255, 0, 0, Red, so fields 1
                    // to 3 hold the components.
                    string[] fields = e.Text.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                    if (fields.Length >= 4)
                    {
                        int i;
                        int[] vals = new int[3];
                        // A parse failure breaks out with i below 4, which leaves both the text
                        // and the default colour untouched.
                        for (i = 1; i < 4; i++)
                        {
                            if (!Util.ParseInt(fields[i], ref vals[i - 1]))
                            {
                                break;
                            }
                        }
                        if (i == 4)                            // if got last of 3 fields
                        {
                            // Cuts through the first ')', so "RGB(255, 0, 0) Red" is drawn as "
                            // Red" with its leading space kept.
                            int rpIndex = e.Text.IndexOf(')') + 1;
                            e.Text = e.Text.Substring(rpIndex);
                            e.TextColor = Color.FromArgb(vals[0], vals[1], vals[2]);
                        }
                    }
                }
                // Because the base draw sits inside the try, an exception, such as Color.FromArgb
                // rejecting a component outside 0 to 255, is swallowed and the item's text is not
                // drawn.
                base.OnRenderItemText(e);
            }
            catch { }
        }

        protected override void OnRenderLabelBackground(ToolStripItemRenderEventArgs e)
        {
            base.OnRenderLabelBackground(e);
        }

        protected override void OnRenderToolStripPanelBackground(ToolStripPanelRenderEventArgs e)
        {
            base.OnRenderToolStripPanelBackground(e);
        }
    }

    /// <summary>
    /// Tab control with user-painted tabs, a parent-painted background, per-page enable flags, and
    /// optional collapse to just its tab strip whenever the tab at CollapseTabIndex is selected.
    /// </summary>
    [ToolboxBitmap(typeof(System.Windows.Forms.TabControl))]
    public class CustomTabControl : TabControl
    {
        /// <summary>
        /// Expanded height, restored when the control un-collapses; it is recorded only by user or
        /// layout resizes, never by the collapse logic itself.
        /// </summary>
        private int m_height = 0;
        /// <summary>
        /// Tab strip height, applied through ItemSize in the constructor and used to size the
        /// collapsed control.
        /// </summary>
        private int m_tabHeight = 20;
        /// <summary>
        /// Index of the tab whose selection collapses the control; -1 disables collapsing.
        /// </summary>
        private int m_collapseTabIndex = -1;
        /// <summary>
        /// True while CollapseTabIndex is changing the height, so OnSizeChanged does not overwrite
        /// m_height with a temporary size.
        /// </summary>
        private bool m_settingHeight = false;
        private bool m_collapsed = false;
        public delegate void CollapseEventHandler(bool collapse);
        public event CollapseEventHandler collapseEvent;

        /// <summary>
        /// Enable flags for the first 20 pages only; pages at index 20 or above are painted and
        /// selectable as enabled.
        /// </summary>
        private bool[] m_pageEnables = new bool[20];

        private bool ShouldBeCollapsed()
        {
            return (m_collapseTabIndex >= 0) &
                   (m_collapseTabIndex == SelectedIndex);
        }

        public bool Collapsed { get { return m_collapsed; } }
        /// <summary>
        /// Setting this re-evaluates collapse against the current selection and acts only when the
        /// state flips. It then resizes, repaints and raises collapseEvent with the new state.
        /// </summary>
        public int CollapseTabIndex
        {
            get { return m_collapseTabIndex; }
            set
            {
                m_collapseTabIndex = value;
                if (m_collapsed != ShouldBeCollapsed())
                {
                    m_collapsed = !m_collapsed;
                    m_settingHeight = true;
                    if (m_collapsed)
                    {
                        // Collapsed height is the tab strip plus 6 px, giving 26 with the default
                        // 20 px tabs.
                        int newHeight = m_tabHeight + 6;
                        // Top is moved before Height so the bottom edge stays put: with Top 100
                        // and Height 200 (Bottom 300), collapsing gives Top 274 and Height 26,
                        // still ending at 300.
                        Top = Bottom - newHeight;
                        Height = newHeight;
                    }
                    else
                    {
                        // Expanding grows upward the same way, back to the last recorded expanded
                        // height.
                        Top = Bottom - m_height;
                        Height = m_height;
                    }
                    m_settingHeight = false;
                    Refresh();

                    // callback parent form to update any controls as required
                    if (this.collapseEvent != null)
                    {
                        this.collapseEvent.Invoke(m_collapsed);
                    }
                }
            }
        }

        /// <summary>
        /// User painting with double buffering is needed for OnPaint to draw the tabs. All page
        /// flags start enabled, and the Selecting handler enforces them from then on.
        /// </summary>
        public CustomTabControl()
        {

            SetStyle(ControlStyles.UserPaint, true);
            this.ItemSize = new Size(0, m_tabHeight);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer |
                     ControlStyles.AllPaintingInWmPaint, true);
            this.ResizeRedraw = true;
            for (int i = 0; i < m_pageEnables.Length; i++)
            {
                m_pageEnables[i] = true;
            }
            Selecting += new TabControlCancelEventHandler(CustomTabControl_Selecting);
        }

        /// <summary>
        /// Out-of-range indexes are ignored; otherwise the flag is stored and the control repainted
        /// so the tab's text colour updates.
        /// </summary>
        public void SetPageEnable(int pageInx, bool enable)
        {
            if ((pageInx < 0) || (pageInx >= m_pageEnables.Length))
            {
                return;
            }
            m_pageEnables[pageInx] = enable;
            Refresh();
        }

        /// <summary>
        /// Returns false for indexes outside the 20 stored flags.
        /// </summary>
        public bool GetPageEnable(int pageInx)
        {
            if ((pageInx < 0) || (pageInx >= m_pageEnables.Length))
            {
                return false;
            }
            return m_pageEnables[pageInx];
        }

        /// <summary>
        /// Cancels selection of a page whose flag is false, so a disabled tab cannot be activated
        /// by click or keyboard. Indexes past the flag array are let through.
        /// </summary>
        private void CustomTabControl_Selecting(object sender, TabControlCancelEventArgs e)
        {
            if (e.TabPageIndex >= m_pageEnables.Length)
            {
                return;
            }
            if (!m_pageEnables[e.TabPageIndex])
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Paints the parent's background and content into this control's area, letting the parent
        /// show through around the tabs.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            InvokePaintBackground(Parent, pevent);
            InvokePaint(Parent, pevent);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            CollapseTabIndex = CollapseTabIndex; // deliberate no-op - needed to cause change when only index changes
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Records the current height as the expanded height, but only for resizes made outside
        /// CollapseTabIndex while the control is expanded.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (!m_settingHeight && !m_collapsed)
            {
                m_height = this.Size.Height;
            }
        }

        /// <summary>
        /// Draws a white rectangle around the selected tab. Each tab is then drawn as the
        /// five-point outline from GetPath: filled in the tab colour, or the hover colour when the
        /// mouse is over an enabled tab. Its edges are stroked in white and grey, and its text is
        /// centred in the tab.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Pen borderPen = new Pen(Color.White);
            Pen selectedBorderPen = new Pen(Color.FromArgb(130, 130, 130));
            Pen selectedBorderPen2 = new Pen(Color.FromArgb(110, 110, 110));
            if (SelectedTab != null)
            {
                Color tabBgClr;
                Rectangle selectedTabRect = SelectedTab.Bounds;
                // Grows the selected tab's bounds 1 px up and left so the rectangle lines up with
                // its remaining two sides.
                Rectangle tabPageRect = new Rectangle(selectedTabRect.Left - 1,
                                                      selectedTabRect.Top - 1,
                                                      selectedTabRect.Width + 1,
                                                      selectedTabRect.Height + 1); // compensate for remaining two sides
                e.Graphics.DrawRectangle(borderPen, tabPageRect);
                for (int i = 0; i < this.TabCount; i++)
                {
                    GraphicsPath p = GetPath(i);
                    PointF[] pF = p.PathPoints;
                    tabBgClr = Clr.TabBgClr;
                    Point mousePoint = this.PointToClient(Control.MousePosition);
                    // Pages beyond the stored flags count as enabled, matching the Selecting
                    // handler.
                    bool pageEnabled = (i >= m_pageEnables.Length) || m_pageEnables[i];
                    if (pageEnabled)
                    {
                        if (GetTabRect(i).Contains(mousePoint))
                        {
                            tabBgClr = Clr.TabHiliteBgClr;
                        }
                    }
                    using (Brush br = new SolidBrush(tabBgClr))
                    {
                        e.Graphics.FillPath(br, p);
                    }
                    // Left edge (point 0 to 1) is grey for unselected tabs other than the first;
                    // the first and selected tabs get a white left edge.
                    if ((i != 0) && (i != SelectedIndex))
                    {
                        e.Graphics.DrawLine(selectedBorderPen, pF[0], pF[1]);
                    }
                    else
                    {
                        e.Graphics.DrawLine(borderPen, pF[0], pF[1]);
                    }
                    for (int j = 1; j < p.PointCount; j++)
                    {
                        if (i == SelectedIndex)
                        {
                            if (j < p.PointCount - 2)
                            {
                                e.Graphics.DrawLine(borderPen, pF[j], pF[j + 1]);
                            }
                            else if (j == p.PointCount - 2)
                            {
                                e.Graphics.DrawLine(selectedBorderPen, pF[j], pF[j + 1]);
                                PointF pF1 = new PointF(pF[j].X + 1, pF[j].Y + 1);
                                PointF pF2 = new PointF(pF[j + 1].X + 1, pF[j + 1].Y - 1);
                                e.Graphics.DrawLine(selectedBorderPen2, pF1, pF2);
                            }
                            else
                            {
                                // The selected tab's closing bottom edge stops 1 px short of the
                                // left corner.
                                PointF pF1 = new PointF(pF[0].X + 1, pF[0].Y);
                                e.Graphics.DrawLine(selectedBorderPen2, pF[j], pF1);
                            }
                        }
                        else
                        {
                            if (j < p.PointCount - 2)
                            {
                                e.Graphics.DrawLine(borderPen, pF[j], pF[j + 1]);
                            }
                            else if (j == p.PointCount - 2)
                            {
                                e.Graphics.DrawLine(selectedBorderPen, pF[j], pF[j + 1]);
                                PointF pF1 = new PointF(pF[j].X + 1, pF[j].Y + 1);
                                PointF pF2 = new PointF(pF[j + 1].X + 1, pF[j + 1].Y - 1);
                                e.Graphics.DrawLine(selectedBorderPen2, pF1, pF2);
                            }
                            else
                            {
                                e.Graphics.DrawLine(borderPen, pF[j], pF[0]);
                            }
                        }
                    }
                    Rectangle r = GetTabRect(i);
                    string tbText = TabPages[i].Text;
                    StringFormat sFormat = new StringFormat();
                    sFormat.Alignment = StringAlignment.Center;
                    Rectangle r1 = r;

                    r1.Offset(0, 2);
                    // Vertically centres the text within the tab rectangle, plus a 2 px downward
                    // nudge.
                    r1.Offset(0, (int)(r.Height - e.Graphics.MeasureString(tbText, this.Font).Height) / 2);
                    // The brush variable is reused for the text colour: grey for disabled pages,
                    // the hover text colour under the mouse, otherwise the normal tab text colour.
                    if (!pageEnabled)
                    {
                        tabBgClr = Color.Gray;
                    }
                    else if (GetTabRect(i).Contains(mousePoint))
                    {
                        tabBgClr = Clr.TabHiliteTextClr;
                    }
                    else
                    {
                        tabBgClr = Clr.TabTextClr;
                    }
                    using (SolidBrush bTextBrush = new SolidBrush(tabBgClr))
                    {
                        e.Graphics.DrawString(tbText, Font, bTextBrush, r1, sFormat);
                    }
                }
            }
            selectedBorderPen2.Dispose();
            selectedBorderPen.Dispose();
            borderPen.Dispose();
        }

        /// <summary>
        /// Builds the tab outline as a polygon with the top-left corner cut by 5 px. Unselected
        /// tabs are shifted down-right and shrunk so the selected tab stands out. Example for a tab
        /// rectangle at x 10, y 2, 60 by 20: selected gives (11,23) (11,7) (16,2) (71,2) (71,23);
        /// unselected gives (13,23) (13,9) (18,4) (71,4) (71,23).
        /// </summary>
        private System.Drawing.Drawing2D.GraphicsPath GetPath(int index)
        {
            System.Drawing.Drawing2D.GraphicsPath p = new System.Drawing.Drawing2D.GraphicsPath();
            p.Reset();
            int i = 5;
            Rectangle r = GetTabRect(index);
            r.Offset(1, 0);
            if (index == this.SelectedIndex)
            {
                Point[] pts = new Point[] {
                        new Point(r.Left, r.Bottom + 1),
                        new Point(r.Left, r.Top + i),
                        new Point(r.Left + i, r.Top),
                        new Point(r.Right, r.Top),
                        new Point(r.Right, r.Bottom + 1)};
                p.AddPolygon(pts);
            }
            else
            {
                r.Offset(1, 1); r.Inflate(-1, -1);
                Point[] pts = new Point[] {
                        new Point(r.Left, r.Bottom + 1),
                        new Point(r.Left, r.Top + i),
                        new Point(r.Left + i, r.Top),
                        new Point(r.Right, r.Top),
                        new Point(r.Right, r.Bottom + 1)};
                p.AddPolygon(pts);
            }
            return p;
        }
    }

    // dialog to display an image file:
    public class ImageViewDlg : Form
    {
        /// <summary>
        /// Receives status and error text, both while decoding and from printErr.
        /// </summary>
        private Util.CallbackS m_printStatusCallback;

        private void OKButton_Click(System.Object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Reports ERR.m_errorMsg when a callee has set one, otherwise a generic message carrying
        /// the return code.
        /// </summary>
        public void printErr(int rc)
        {
            if (ERR.m_errorMsg != "")
            {
                m_printStatusCallback(ERR.m_errorMsg);
            }
            else
            {
                m_printStatusCallback("Error " + rc.ToString() + " displaying image file");
            }
        }
        /// <summary>
        /// The whole load happens in the constructor. A DSC file is first decoded to a temporary
        /// DPX file; DPX is converted through a temporary BMP, and other formats are read directly
        /// as frame 0. The result becomes a bitmap scaled to fit 800 px. An early failure returns
        /// with the designer defaults still shown.
        /// </summary>
        public ImageViewDlg(Util.CallbackS printStatusCallback,
                            string baseStatusMsg,
                            string title,
                            string fn,
                            int width,
                            int height) : base()
        {
            int rc = 0;
            bool isDsc = false;
            Bitmap bmp = null;
            FrameData fd = new FrameData();

            // Cleared first so printErr reports only messages raised during this load.
            ERR.m_errorMsg = "";
            //This call is required by the Windows Form Designer.
            InitializeComponent();
            StartPosition = FormStartPosition.CenterParent;
            ColorMgr.UpdateColors(this);
            Text = title;

            m_printStatusCallback = printStatusCallback;
            // The extension test is case-insensitive, so both .dsc and .DSC go through the
            // decoder, and the decoded temporary file replaces fn from here on.
            if (Path.GetExtension(fn).ToUpper() == ".DSC")
            {
                string tmpFn = FileIO.TempFileWithExt(".dpx");
                rc = DSCCodec.DSCDecode(printStatusCallback, baseStatusMsg, fn, tmpFn, true, true);
                if (rc < 0)
                {
                    printErr(rc);
                    return;
                }
                fn = tmpFn;
                isDsc = true;
            }
            FrameFileInfo fileInfo = new FrameFileInfo(null);

            int fileInx = 1;
            // A failure here returns without reporting through printErr.
            rc = fileInfo.Init(ref fileInx, fn, 4, width, height, null, null);
            if (rc < 0)
            {
                return;
            }

            try
            {
                // DPX frames are converted to a temporary BMP and read into a frame buffer from
                // InitOutputFrame, and the BMP is deleted after a successful read.
                if (fileInfo.m_isDPX)
                {
                    string bmpFn = FileIO.TempFileWithExt(".bmp");
                    rc = DSCCodec.FileConvertImage(fn, bmpFn);
                    if (rc < 0)
                    {
                        printErr(rc);
                        return;
                    }
                    fd = fileInfo.InitOutputFrame();
                    rc = FrameConvert.ReadBMPOrJPGIntoBuffer(fd, bmpFn, false);
                    if (rc < 0)
                    {
                        printErr(rc);
                        return;
                    }
                    FileIO.Delete(bmpFn);
                }
                else
                {
                    fileInfo.ReadFrame(0, 0, true, ref fd);
                }
                rc = FrameConvert.BuildBMPFromFrameData(fd, ref bmp);
                if (rc < 0)
                {
                    printErr(rc);
                    return;
                }
                XLabel.Text = "Width: " + bmp.Width.ToString();
                YLabel.Text = "Height: " + bmp.Height.ToString();
                // Scales by the larger of the two ratios so both sides fit 800 px: 1601 by 801
                // gives ratios 2.0 and 1.0, so the image is halved to about 800 by 400.
                if ((bmp.Width > 800) || (bmp.Height > 800))
                {
                    double hRatio = (double)(bmp.Width - 1) / 800.0D;
                    double vRatio = (double)(bmp.Height - 1) / 800.0D;
                    double ratio = Math.Max(hRatio, vRatio);
                    bmp = (Bitmap)ImageHandling.ResizeImage(bmp, 1 / ratio, 0);
                }
                this.pictureBox1.Image = bmp;
                // The dialog is sized to the final bitmap, leaving margin for the OK button and
                // the size labels below the picture.
                this.Width = bmp.Width + 40;
                this.Height = bmp.Height + 100;
                this.pictureBox1.Width = bmp.Width;
                this.pictureBox1.Height = bmp.Height;
                // The temporary DPX decoded from a DSC file is deleted only after the image has
                // been shown.
                if (isDsc)
                {
                    FileIO.Delete(fn);
                }

            }
            catch
            {
            }
            return;

        }
        #region Windows Form Designer generated code

        /// <summary>
        /// required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.
        //Do not modify it using the code editor.
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.PictureBox pictureBox1;
        private Label XLabel;
        private Label YLabel;

        /// <summary>
        /// Designer layout: the OK button closes the dialog, the labels show placeholder sizes
        /// until the constructor overwrites them, and the picture box is resized later to the
        /// bitmap.
        /// </summary>
        private void InitializeComponent()
        {
            this.OKButton = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.XLabel = new System.Windows.Forms.Label();
            this.YLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // OKButton
            // 
            this.OKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.OKButton.Location = new System.Drawing.Point(197, 268);
            this.OKButton.Margin = new System.Windows.Forms.Padding(2);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(62, 33);
            this.OKButton.TabIndex = 3;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(12, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(277, 244);
            this.pictureBox1.TabIndex = 5;
            this.pictureBox1.TabStop = false;
            // 
            // XLabel
            // 
            this.XLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.XLabel.AutoSize = true;
            this.XLabel.Location = new System.Drawing.Point(38, 275);
            this.XLabel.Name = "XLabel";
            this.XLabel.Size = new System.Drawing.Size(59, 13);
            this.XLabel.TabIndex = 6;
            this.XLabel.Text = "Width: 640";
            // 
            // YLabel
            // 
            this.YLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.YLabel.AutoSize = true;
            this.YLabel.Location = new System.Drawing.Point(117, 275);
            this.YLabel.Name = "YLabel";
            this.YLabel.Size = new System.Drawing.Size(62, 13);
            this.YLabel.TabIndex = 7;
            this.YLabel.Text = "Height: 480";
            // 
            // ImageViewDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(301, 314);
            this.Controls.Add(this.YLabel);
            this.Controls.Add(this.XLabel);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.OKButton);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "ImageViewDlg";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
