/*
 * Creates the ToolTip on the first SetToolTip call and reuses it for later texts; Dispose releases
 * it along with the box.
 */
using System;
using System.Windows.Forms;

namespace BelriTia
{
    /// <summary>
    /// TextBox that carries its own tooltip.
    /// </summary>
    public class MyTextBox : TextBox
    {
        ToolTip m_toolTip = null;

        public void SetToolTip(string text)
        {
            // Boxes that never get a tooltip hold no ToolTip.
            if (m_toolTip == null)
                m_toolTip = new ToolTip();
            m_toolTip.SetToolTip(this, text);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_toolTip != null)
            {
                m_toolTip.Dispose();
                m_toolTip = null;
            }
            base.Dispose(disposing);
        }
    }
}
