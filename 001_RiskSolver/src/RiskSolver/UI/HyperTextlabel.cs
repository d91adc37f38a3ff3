/*
 * Draws a label whose text contains clickable words, each given as a Point whose X is the start
 * index in Text and whose Y is the length. Painting splits the text into plain and linked runs,
 * draws linked words in blue (or green for the selected one), and records each drawn word's
 * rectangle. Mouse moves and clicks test against those rectangles, so hit testing reflects the
 * last paint. A click selects the word and raises HotwordClicked, whose handlers read
 * SelectedIndex. Setting Text clears the words, so SetHotwords must follow any Text change.
 */
namespace RiskSolver.UI
{
    using RiskSolver.Globals;
    using RiskSolver.RSE;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    internal class HyperTextlabel : System.Windows.Forms.Label
    {
        /// <summary>
        /// Each Point is a start and a length. The points must be in ascending order, must not
        /// overlap and must lie inside Text, or painting falls back to plain text.
        /// </summary>
        public List<Point> _hotwords = new List<Point>();
        /// <summary>
        /// Filled only during painting and in word order, so index i matches _hotwords[i]; words
        /// past the right edge get no rectangle.
        /// </summary>
        public List<Rectangle> _hotwordRects = new List<Rectangle>();
        int _nSelectedIndex;

        public event EventHandler HotwordClicked;

        public HyperTextlabel()
        {
            // UserPaint hands all drawing to OnPaint, and double buffering keeps the several
            // separate draws from flickering.
            SetStyle(ControlStyles.UserPaint
                | ControlStyles.ResizeRedraw
                | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// Keeps a reference to the caller's list rather than a copy and resets the selection to
        /// the first word; it does not repaint by itself.
        /// </summary>
        public void SetHotwords(List<Point> hotwords)
        {
            if (hotwords != null)
                _hotwords = hotwords;
            else
                _hotwords.Clear();
            _nSelectedIndex = 0;
        }

        public void ClearHotwords()
        {
            _hotwords.Clear();
            _hotwordRects.Clear();
            _nSelectedIndex = 0;
        }

        public int SelectedIndex
        {
            get { return _nSelectedIndex; }
            set
            {
                // Out-of-range values are ignored, and the selection stays as it was.
                if (value >= 0 && value < _hotwords.Count)
                {
                    _nSelectedIndex = value;
                    Invalidate();
                }
            }
        }

        public override String Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                // The old positions would not match the new text, so the words are dropped.
                ClearHotwords();
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            _hotwordRects.Clear();

            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            using (SolidBrush backBrush = new SolidBrush(BackColor))
            {
                g.FillRectangle(backBrush, ClientRectangle);
            }

            if (_hotwords.Count == 0 || !HotwordsFitText())
            {
                TextRenderer.DrawText(g, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.VerticalCenter);
                return;
            }
            Rectangle rc = ClientRectangle;
            // MeasureString pads its result, so half the width of a space is taken off each
            // measured run to close the gaps between runs.
            SizeF extraSpace = g.MeasureString(" ", Font);
            extraSpace.Width -= extraSpace.Width/2;
            int prev = 0;
            for (int i = 0; i < _hotwords.Count; i++)
            {
                Point pt = _hotwords[i];

                // Example: Text "Click here" with one word (6, 4) draws "Click " in ForeColor,
                // then the 4 characters from index 6 as a link, then an empty tail.
                String strPart = Text.Substring(prev, pt.X - prev);
                SizeF sizePart = g.MeasureString(strPart, Font);
                sizePart.Width -= extraSpace.Width;
                TextRenderer.DrawText(g, strPart, Font, rc, ForeColor, TextFormatFlags.VerticalCenter);
                rc.X += (int)sizePart.Width;
                // The box has already slid right past the run; its width shrinks by the run width
                // when wide enough, which keeps the right edge in place.
                if (rc.Right >= rc.X+ sizePart.Width)
                {
                    rc.Width -= (int)sizePart.Width;
                }
                else
                {
                    rc.Width = rc.Right - rc.X;
                }

                strPart = Text.Substring(pt.X, pt.Y);
                TextRenderer.DrawText(g, strPart, Font, rc, _nSelectedIndex == i ? Color.Green : Color.Blue, TextFormatFlags.VerticalCenter);
                sizePart = g.MeasureString(strPart, Font);
                // The hit rectangle uses the full measured width, taken before the half-space
                // trim.
                _hotwordRects.Add(new Rectangle(rc.X, rc.Y, (int)sizePart.Width, rc.Height));
                sizePart.Width -= extraSpace.Width;
                // Stops once a word reaches past the right edge, so later words and the tail are
                // not drawn and cannot be clicked.
                if (rc.X + sizePart.Width > rc.Right) break;
                rc.X += (int)sizePart.Width;
                if (rc.Right >= rc.X + sizePart.Width)
                {
                    rc.Width -= (int)sizePart.Width;
                }
                else
                {
                    rc.Width = rc.Right - rc.X;
                }
                prev = pt.X + pt.Y;
                // After the last word, the rest of the text is drawn in ForeColor.
                if (i == _hotwords.Count - 1)
                {
                    strPart = Text.Substring(prev, Text.Length - prev);
                    TextRenderer.DrawText(g, strPart, Font, rc, ForeColor, TextFormatFlags.VerticalCenter);
                    break;
                }
            }
        }

        /// <summary>
        /// Example: with a Text of length 10, (2,3) followed by (6,4) passes. (6,4) followed by
        /// (2,3) fails because 2 comes before 10, the end of the previous word, and a lone (6,5)
        /// fails because 11 is more than 10.
        /// </summary>
        bool HotwordsFitText()
        {
            int iPrev = 0;
            foreach (Point p in _hotwords)
            {
                if (p.X < iPrev || p.Y < 0 || p.X + p.Y > Text.Length)
                    return false;
                iPrev = p.X + p.Y;
            }
            return true;
        }

        /// <summary>
        /// Shows the hand cursor only over a word drawn in the last paint.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            for (int i = 0; i < _hotwordRects.Count; i++)
            {
                if (_hotwordRects[i].Contains(e.Location))
                {
                    this.Cursor = Cursors.Hand;
                    return;
                }
            }

            this.Cursor = Cursors.Default;
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Covers words cleared through SetHotwords(null) while rectangles from the last paint
            // still remain.
            if (_hotwords.Count == 0)
                return;
            for (int i = 0; i < _hotwordRects.Count; i++)
            {
                if (_hotwordRects[i].Contains(e.Location))
                {
                    // The rectangle index is the word index, because OnPaint adds rectangles in
                    // order without skipping any.
                    _nSelectedIndex = i;
                    Invalidate();
                    if (HotwordClicked != null)
                        HotwordClicked(this, EventArgs.Empty);
                    return;
                }
            }
        }
    }
}
