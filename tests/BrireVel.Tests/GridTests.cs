/*
 * Builds small Grid controls in code and checks them through their public members only: the text
 * cells show for their values, the events and painting that follow selection, refused assignments,
 * page-range parsing, and copy, paste and clear through the clipboard. NewGrid gives every test
 * the same 60 by 20 cell layout, so pixel positions and cell indices can be worked out by hand.
 * PixelOf renders the control into an off-screen bitmap, so colours are read without showing a
 * window. In the clipboard test each copy, paste or clear acts on the selection applied just
 * before it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BrireVel;
using Xunit;

namespace BrireVelTests
{
    public class GridTests
    {
        // Columns 60 wide and rows 20 high, as a caller sets them through Rows and Columns.
        private static Grid NewGrid(int rows, int cols)
        {
            Grid grid = new Grid();
            // A 2 by 2 grid at these defaults needs 120 by 40 pixels, which fits inside this 200
            // by 100 area.
            grid.Size = new Size(200, 100);
            grid.Columns.DefaultColWidth = 60;
            grid.Rows.DefaultRowHeight = 20;
            grid.Rows.Count = rows;
            grid.Columns.Count = cols;
            return grid;
        }

        private static Color PixelOf(Grid grid, int x, int y)
        {
            // DrawToBitmap paints the control as it is laid out at the moment of the call, and the
            // bitmap is disposed once the pixel is read, so each call renders the grid afresh.
            using (Bitmap bmp = new Bitmap(grid.Width, grid.Height))
            {
                grid.DrawToBitmap(bmp, new Rectangle(0, 0, grid.Width, grid.Height));
                return bmp.GetPixel(x, y);
            }
        }

        [Fact]
        public void GridShowsFormattedValuesAndPaintsSelectedCells()
        {
            Grid grid = NewGrid(2, 2);
            grid[0, 0] = new Cell(42);
            grid[0, 1] = new Cell(true);
            grid[1, 0] = new Cell("text");
            grid[1, 1] = new Cell(3);
            List<CellAbstract> reported = new List<CellAbstract>();
            grid.CellSelectionChange += (s, e) => reported.Add(e.Cell);

            // Setting a cell's Select property raises CellSelectionChange for that cell, and the
            // list records the cells in the order they were selected.
            grid[0, 1].Select = true;
            grid[1, 1].Select = true;

            Assert.Equal("42", grid[0, 0].DisplayText);
            Assert.Equal("True", grid[0, 1].DisplayText);
            Assert.Equal(new[] { grid[0, 1], grid[1, 1] }, reported);
            Assert.Equal(2, grid.Selection.Count);
            // Selection points are (column, row), so cell [0, 1], row 0 and column 1, becomes (1,
            // 0), and [1, 1] becomes (1, 1).
            Assert.Equal(new Point(1, 0), grid.Selection.LeftTopCell);
            Assert.Equal(new Point(1, 1), grid.Selection.RightBottomCell);
            // Inside the cells, clear of their text at the top left and their borders.
            Assert.Equal(SystemColors.Highlight.ToArgb(), PixelOf(grid, 115, 35).ToArgb());
            // With 60-wide columns and 20-high rows counted from the origin, (115, 35) falls in
            // column 1 and row 1, the selected cell [1, 1], while (55, 35) falls in column 0 and
            // row 1, the unselected "text" cell.
            Assert.Equal(SystemColors.Window.ToArgb(), PixelOf(grid, 55, 35).ToArgb());
        }

        [Fact]
        public void CellRefusesValueOfAnotherType()
        {
            Grid grid = NewGrid(1, 1);
            grid[0, 0] = new Cell(42);

            // The cell was built from an int, so assigning a string throws, and the next assertion
            // shows that the failed set leaves 42 in place.
            Assert.Throws<Exception>(() => grid[0, 0].Value = "x");
            Assert.Equal(42, grid[0, 0].Value);
        }

        [Fact]
        public void PageRangesDropTokensThatAreNotPagesOrRanges()
        {
            // "1-3" expands to 1, 2 and 3, "7" stays a single page, and "5-", a range with no end,
            // adds nothing.
            PageSettingsEx settings = new PageSettingsEx { PageRanges = "1-3, 5-,7" };

            Assert.Equal(new object[] { 1, 2, 3, 7 }, settings.GetPrintedPages().ToArray());
        }

        [Fact]
        public void CopyPasteAndClearGoThroughFormattersAndSkipReadOnlyCells()
        {
            Grid grid = NewGrid(2, 2);
            grid[0, 0] = new Cell(42);
            grid[0, 1] = new Cell(7);
            grid[1, 0] = new Cell(typeof(int));
            Cell readOnly = new Cell(5);
            readOnly.VisualProperties = CellVisualProperties.Default.Clone().SetEditableMode(EditableMode.Readonly);
            grid[1, 1] = readOnly;

            // These are (column, row) points, so the first row, 42 and 7, is copied.
            grid.Selection.ApplySelection(new[] { new Point(0, 0), new Point(1, 0) });
            grid.Selection.ClipboardCopy();
            grid.Selection.ApplySelection(new[] { new Point(0, 1) });
            // Pasting from the single cell at column 0, row 1 fills row 1 from the left: the empty
            // int-typed cell takes 42, and the read-only cell keeps its 5.
            grid.Selection.ClipboardPaste();

            // Copied cells are joined by tabs, and the row ends with CR LF.
            Assert.Equal("42\t7\r\n", Clipboard.GetText());
            // ApplySelection replaces the earlier selection, so the first row is no longer
            // selected.
            Assert.False(grid[0, 0].Select);
            Assert.Equal(42, grid[1, 0].Value);
            Assert.Equal(5, grid[1, 1].Value);

            grid.Selection.ApplySelection(new[] { new Point(0, 1), new Point(1, 1) });
            // Clearing empties the editable typed cell and skips the read-only one.
            grid.Selection.ClearCells();

            Assert.Null(grid[1, 0].Value);
            Assert.Equal(5, grid[1, 1].Value);
        }
    }
}
