using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace RiskSolver.Tests
{
    // Chart settings go into the workbook's hidden names as "TypeFullName:payload" text when applied,
    // and a fresh ModelChartParams on the same workbook reads them back from those names.
    [Collection("add-in host")]
    public class ModelChartParamsTests
    {
        [Fact]
        public void AppliedSettingsAreReadBackFromTheWorkbookNames()
        {
            var app = new ExcelStandIn.Application();
            var wkb = app.Workbooks.Add();
            using (var p = new ModelChartParams(wkb, false))
            {
                p.SetParam("Color", Color.FromArgb(128, 255, 0, 0));
                p.SetParam("Font", new Font("Arial", 9.75f, FontStyle.Bold));
                p.SetParam("Min", double.NegativeInfinity);
                Assert.True(p.Apply(ParamsLevel.Workbook));
            }
            Assert.Equal("System.Drawing.Color:255:0:0:128", wkb.Names.Item("solvero_Color").RefersTo.ToString().Trim('=', '"'));

            using (var q = new ModelChartParams(wkb, false))
            {
                Assert.Equal(Color.FromArgb(128, 255, 0, 0), q.GetParam("Color", Color.Empty));
                var f = (Font)q.GetParam("Font", null);
                Assert.Equal(9.75f, f.Size);
                Assert.Equal(FontStyle.Bold, f.Style);
                Assert.Equal(double.NegativeInfinity, q.GetParam("Min", 0.0));
                // The output chart's names are not the input chart's.
                Assert.Equal("none", new ModelChartParams(wkb, true).GetParam("Color", "none"));
            }

            // A worksheet setting not yet applied is what reads give, not the one stored before it.
            var wks = (Worksheet)wkb.Worksheets[1];
            using (var p = new ModelChartParams(wkb, false))
            {
                p.SetParam(wks, "Min", 1.0);
                Assert.True(p.Apply(ParamsLevel.Worksheet));
                p.SetParam(wks, "Min", 2.0);
                Assert.Equal(2.0, p.GetParam(wks, "Min", 0.0));
            }

            // A workbook setting can't be stored at worksheet level: Apply says so once and ends.
            var rs = AddinHost.Program.Load(app);
            using (var p = new ModelChartParams(wkb, false))
            using (var user = new Timer { Interval = 100 })
            {
                int nBoxes = 0;
                user.Tick += (s, e) =>
                {
                    Form box = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible);
                    if (box == null) return;
                    // A second box means the failed setting came round again; dropping it ends the loop.
                    if (++nBoxes > 1) p.Revert();
                    box.Close();
                };
                user.Start();
                p.SetParam("Max", 3.0);
                Assert.False(p.Apply(ParamsLevel.Worksheet));
                Assert.Equal(1, nBoxes);
            }
            rs.Term();
        }
    }
}
