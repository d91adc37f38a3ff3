using System.Windows.Forms;
using RiskSolver.Validation;
using Xunit;

namespace RiskSolver.Tests
{
    public class RangeValidatorTests
    {
        // The fitting options bind a RangeValidator of type Double from "0.0" to "1.0" to the
        // significance level: both bounds are valid, blank text is left to the required-field
        // validator, and anything outside or not a number fails.
        [Theory]
        [InlineData("0", true)]
        [InlineData("0.05", true)]
        [InlineData("1.0", true)]
        [InlineData("", true)]
        [InlineData("1.5", false)]
        [InlineData("-0.1", false)]
        [InlineData("abc", false)]
        public void RangeValidatorChecksDoubleBounds(string strText, bool bValid)
        {
            using (var tb = new TextBox())
            using (var v = new RangeValidator { Type = ValidationDataType.Double, MinimumValue = "0.0", MaximumValue = "1.0", ControlToValidate = tb })
            {
                tb.Text = strText;
                v.Validate();
                Assert.Equal(bValid, v.IsValid);
            }
        }

        // Integer bounds compare as numbers, not text: "9" lies between "2" and "16", while a
        // fraction is not an integer at all.
        [Theory]
        [InlineData("9", true)]
        [InlineData("16", true)]
        [InlineData("17", false)]
        [InlineData("2.5", false)]
        public void RangeValidatorChecksIntegerBounds(string strText, bool bValid)
        {
            using (var tb = new TextBox())
            using (var v = new RangeValidator { Type = ValidationDataType.Integer, MinimumValue = "2", MaximumValue = "16", ControlToValidate = tb })
            {
                tb.Text = strText;
                v.Validate();
                Assert.Equal(bValid, v.IsValid);
            }
        }
    }
}
