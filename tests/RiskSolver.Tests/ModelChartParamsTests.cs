using System.Drawing;
using Xunit;

namespace RiskSolver.Tests
{
    // Chart settings go into the workbook's hidden names as "TypeFullName:payload" text when applied,
    // and a fresh ModelChartParams on the same workbook reads them back from those names.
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
        }
    }
}
