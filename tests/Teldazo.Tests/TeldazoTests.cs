/*
 * These tests drive three WinForms controls without real mouse or keyboard input. Two small
 * subclasses expose protected members: Tree calls ShiftSelect directly, and Legend paints a single
 * row into a caller-supplied Graphics through OnDrawItem. The tree test chains plain selections
 * and Shift-clicks on a single instance, so each step depends on the selection left by the step
 * before. The legend test reads pixels from a bitmap, and the ref-edit test checks layout after a
 * resize.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Teldazo.Controls;
using Teldazo.UI;
using Xunit;

namespace TeldazoTests
{
    public class TeldazoTests
    {
        // Gives the test the Shift-click the tree runs from OnBeforeSelect when Shift is held.
        private class Tree : MultiselectionTree
        {
            public void ShiftClick(TreeNode tn)
            {
                ShiftSelect(tn);
            }
        }

        private class Legend : LegendListBox
        {
            /// <summary>
            /// The row is fixed at 200x20 at the origin, with black foreground, white background
            /// and no state flags. Pixel coordinates in the tests are therefore relative to this
            /// row.
            /// </summary>
            public void Draw(Graphics g, int index)
            {
                OnDrawItem(new DrawItemEventArgs(g, Font, new Rectangle(0, 0, 200, 20), index, DrawItemState.None, Color.Black, Color.White));
            }
        }

        [Fact]
        public void TreePlainClickReplacesSelectionAndShiftClickSelectsRangeWithEndSubtree()
        {
            using (Form form = new Form())
            {
                Tree tree = new Tree();
                form.Controls.Add(tree);
                // The roots are A to E, and D also gets the child D1, so a range that passes
                // through D must include its subtree.
                TreeNode[] roots = "ABCDE".Select(c => tree.Nodes.Add(c.ToString())).ToArray();
                TreeNode d1 = roots[3].Nodes.Add("D1");
                // The form is shown before any selection is made, so the tree's handle exists when
                // selection code runs.
                form.Show();

                // Setting SelectedNode stands in for a plain click.
                tree.SelectedNode = roots[1];
                Assert.Equal(new[] { "B" }, tree.SelectedNodes.Select(n => n.Text));

                // Starting from B, the range runs down to D and takes in C and D's child D1, but
                // stops before E.
                tree.ShiftClick(roots[3]);
                Assert.Equal(new[] { "B", "C", "D", "D1" }, tree.SelectedNodes.Select(n => n.Text));
                Assert.False(tree.IsNodeSelected(roots[4]));

                tree.SelectedNode = roots[4];
                Assert.Equal(new[] { "E" }, tree.SelectedNodes.Select(n => n.Text));
                // A plain click also restores the old node's BackColor to the tree's own, so a
                // node that is no longer selected keeps no highlight.
                Assert.Equal(tree.BackColor, roots[1].BackColor);

                // Upwards, the range runs from the clicked node down to the selected one.
                tree.ShiftClick(roots[1]);
                Assert.Equal(new[] { "B", "C", "D", "D1", "E" }, tree.SelectedNodes.Select(n => n.Text));

                // With no selection, a Shift-click selects just that node.
                tree.ClearSelection(false);
                tree.ShiftClick(roots[1]);
                Assert.Equal(new[] { "B" }, tree.SelectedNodes.Select(n => n.Text));
            }
        }

        [Fact]
        public void LegendDrawsBoxSwatchWithBorderAndLineSwatchAcrossTheMiddle()
        {
            using (Legend legend = new Legend())
            using (Bitmap bmp = new Bitmap(200, 20))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                // The border color is set before drawing so the test can find the box outline at
                // the swatch's left edge.
                legend.RectBorder = Color.Blue;
                legend.LegendItems.Add(Color.Red, "box", false);
                // The boolean chooses the swatch kind: false draws a filled box and true draws a
                // line.
                legend.LegendItems.Add(Color.Green, "line", true);

                // Row 200x20: the swatch is the 32x16 rectangle at (2,2).
                legend.Draw(g, 0);
                Assert.Equal(Color.Red.ToArgb(), bmp.GetPixel(10, 10).ToArgb());
                // x = 2 is the swatch's left edge, so the border color shows there instead of the
                // fill.
                Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(2, 10).ToArgb());

                legend.Draw(g, 1);
                Assert.Equal(Color.Green.ToArgb(), bmp.GetPixel(10, 10).ToArgb());
                // The pixel (10,4) lies inside the swatch area but above the middle line, so the
                // white row background shows through.
                Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(10, 4).ToArgb());
            }
        }

        [Fact]
        public void RefEditKeepsSquareButtonAtRightEdge()
        {
            // A host object without the members asked for: the version falls back to 12.
            Globals._GlobConn = new object();
            using (RefEditControl refEdit = new RefEditControl())
            {
                refEdit.Size = new Size(200, 24);

                Assert.NotNull(refEdit.ButtonControl.BackgroundImage);
                // The button is square with sides equal to the control's height of 24, and it sits
                // at x = 200 − 24 = 176. The text box fills the remaining 176 pixels.
                Assert.Equal(new Rectangle(176, 0, 24, 24), refEdit.ButtonControl.Bounds);
                Assert.Equal(176, refEdit.TextBoxControl.Width);
            }
        }
    }
}
