using System;
using System.Windows.Forms;
using Xunit;

namespace CPhyGen.Tests
{
    public class CPhyGenFormTests
    {
        [Fact]
        public void DesignerCreatesNamedArgControls()
        {
            // CPhyGenForm is internal, so it is built by name the way MainForm builds it (new CPhyGenForm()).
            Type formType = Type.GetType("CPhyGen.CPhyGenForm, CPhyGen", true);
            using (Form form = (Form)Activator.CreateInstance(formType, true))
            {
                for (int i = 1; i <= 10; i++)
                {
                    Assert.IsType<BelriTia.MyTextBox>(Assert.Single(form.Controls.Find("Arg" + i + "TextBox", true)));
                    Assert.IsType<CheckBox>(Assert.Single(form.Controls.Find("Arg" + i + "CheckBox", true)));
                    Assert.IsType<Label>(Assert.Single(form.Controls.Find("ArgLabel" + i, true)));
                }
                for (int p = 1; p <= 4; p++)
                {
                    Assert.IsType<TabPage>(Assert.Single(form.Controls.Find("CmdPage" + p, true)));
                }
                form.AutoScaleMode = AutoScaleMode.Dpi;
                Assert.Equal(96F, form.AutoScaleDimensions.Width);
            }
        }
    }
}
