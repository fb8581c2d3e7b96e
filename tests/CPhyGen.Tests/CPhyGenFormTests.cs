using System.Windows.Forms;
using Xunit;

namespace CPhyGen.Tests
{
    public class CPhyGenFormTests
    {
        [Fact]
        public void DesignerCreatesNamedArgControls()
        {
            // MainForm builds the form and reads its AutoScaleDimensions for the DPI.
            CPhyGenForm form = App.Form;
            App.Ui(() =>
            {
                for (int i = 1; i <= 10; i++)
                {
                    Assert.IsType<BelriTia.MyTextBox>(Assert.Single(form.Controls.Find("Arg" + i + "TextBox", true)));
                    Assert.IsType<CheckBox>(Assert.Single(form.Controls.Find("Arg" + i + "CheckBox", true)));
                    Assert.IsType<Label>(Assert.Single(form.Controls.Find("ArgLabel" + i, true)));
                }
                for (int p = 1; p <= 4; p++)
                    Assert.IsType<TabPage>(Assert.Single(form.Controls.Find("CmdPage" + p, true)));
                Assert.Equal(96F, form.AutoScaleDimensions.Width);
            });
        }
    }
}
