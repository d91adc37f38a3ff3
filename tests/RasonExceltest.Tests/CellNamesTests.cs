// Reference parsing and display of cell names.
using RasonExceltest;
using Xunit;

namespace RasonExceltest.Tests
{
    public class CellNamesTests
    {
        /// <summary>
        /// Display upper-cases column letters, drops $ signs, orders a range from its top-left to
        /// its bottom-right corner, and keeps sheet prefixes, quotes included; a plain name or "A0"
        /// passes through unchanged.
        /// </summary>
        [Theory]
        [InlineData("$b$2", "B2")]
        [InlineData("Sheet2!C3:A1", "Sheet2!A1:C3")]
        [InlineData("'My Sheet'!$A$1:$B$2", "'My Sheet'!A1:B2")]
        [InlineData("profit", "profit")]
        [InlineData("A0", "A0")]
        public void DisplayNormalizesReferences(string strName, string strDisplay)
        {
            Assert.Equal(strDisplay, CellNames.Display(strName));
        }

        /// <summary>
        /// Element counts the cells row by row: A1:C2 has 6 cells, and index 4 is row 2, column 2,
        /// so B2. When the size doesn't match the reference (A1:A3 has 3 cells, not 2), or the name
        /// is not a reference, a 1-based index is appended.
        /// </summary>
        [Theory]
        [InlineData("A1:C2", 6, 4, "B2")]
        [InlineData("Plan!B2:C2", 2, 1, "Plan!C2")]
        [InlineData("A1:A3", 2, 0, "A1:A3[1]")]
        [InlineData("make", 2, 1, "make[2]")]
        public void ElementNamesOneCell(string strName, int nSize, int nIndex, string strElement)
        {
            Assert.Equal(strElement, CellNames.Element(strName, nSize, nIndex));
        }

        [Fact]
        public void HeadingsFollowTheSheetOrFallBackToNumbers()
        {
            string[] cols, rows;
            // Headings of a reference come from the sheet's own column letters and row numbers.
            CellNames.Headings("Plan!AA7:AB8", 2, 2, out cols, out rows);
            Assert.Equal(new[] { "AA", "AB" }, cols);
            Assert.Equal(new[] { "7", "8" }, rows);
            // A name with no cell reference gets 1-based numbers as headings.
            CellNames.Headings("price", 1, 2, out cols, out rows);
            Assert.Equal(new[] { "1", "2" }, cols);
        }
    }
}
