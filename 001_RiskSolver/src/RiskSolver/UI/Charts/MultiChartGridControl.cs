/*
 * A Windows Forms control that describes a grid of charts: column and row definitions with titles
 * and sizes, optional topic objects that columns or rows can point to, and cells addressed by row
 * and column. Each collection keeps a reference back to the control, and each item keeps one to
 * its collection so that it can report its own position. Cells are created on first request
 * through GetCell, cached under a 64-bit key from MakeCellKey and passed once to InitCell for
 * set-up. Every type carries a free Tag for caller data.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RiskSolver.UI.Charts
{
    /// <summary>
    /// The collections are created before InitializeComponent and last for the control's lifetime;
    /// they only support adding items.
    /// </summary>
    internal class MultiChartGridControl : UserControl
    {
        #region Declarations

        /// <summary>
        /// Cells already handed out by GetCell, keyed by MakeCellKey; entries are never removed.
        /// </summary>
        private Dictionary<ulong, MultiChartCell> _cells = new Dictionary<ulong, MultiChartCell>();
        private ColumnTopicsCollection _columnTopics;
        private CollumnCollection _Columns;

        private IContainer components;

        private RowTopicsCollection _rowTopics;
        private RowCollection _Rows;

        #endregion

        /// <summary>
        /// Builds the four collections, each bound to this control, before the designer set-up
        /// runs.
        /// </summary>
        public MultiChartGridControl()
        {
            _columnTopics = new ColumnTopicsCollection(this);
            _Columns = new CollumnCollection(this);
            _rowTopics = new RowTopicsCollection(this);
            _Rows = new RowCollection(this);

            InitializeComponent();
        }

        #region Internal Classes

        /// <summary>
        /// The position is fixed at creation; Tag holds caller data for the chart at that position.
        /// </summary>
        internal class MultiChartCell
        {
            private int _nCol;
            private int _nRow;
            private object _tag;

            public MultiChartCell(int nRow, int nCol)
            {
                _nRow = nRow;
                _nCol = nCol;
            }

            public int Row
            {
                get { return (_nRow); }
            }

            public int Col
            {
                get { return (_nCol); }
            }

            public object Tag
            {
                get { return (_tag); }
                set { _tag = value; }
            }
        }

        /// <summary>
        /// Topics in the order they were added; duplicate topic text is not checked.
        /// </summary>
        internal class ColumnTopicsCollection
        {
            private MultiChartGridControl _grid;
            private List<ColumnTopic> _Items = new List<ColumnTopic>();

            public ColumnTopicsCollection(MultiChartGridControl grid)
            {
                _grid = grid;
            }

            public int Count
            {
                get { return (_Items.Count); }
            }

            public ColumnTopic this[int Index]
            {
                get { return (_Items[Index]); }
            }

            /// <summary>
            /// Each call creates and returns a new topic, even when the same text is already
            /// present.
            /// </summary>
            public ColumnTopic Add(string strTopic)
            {
                ColumnTopic topic = new ColumnTopic(this, strTopic);
                _Items.Add(topic);
                return (topic);
            }

            /// <summary>
            /// A topic that several columns can point to; its text and Tag may change after
            /// creation.
            /// </summary>
            internal class ColumnTopic
            {
                private ColumnTopicsCollection _parent;
                private string _strTopic;
                private object _tag;

                internal ColumnTopic(ColumnTopicsCollection parent, string strTopic)
                {
                    _parent = parent;
                    _strTopic = strTopic;
                }

                internal ColumnTopicsCollection Parent
                {
                    get { return (_parent); }
                }

                internal string Topic
                {
                    get { return (_strTopic); }
                    set { _strTopic = value; }
                }

                internal object Tag
                {
                    get { return _tag; }
                    set { _tag = value; }
                }
            }
        }

        /// <summary>
        /// Column definitions in display order; a column may point to a ColumnTopic or to none.
        /// </summary>
        internal class CollumnCollection
        {
            private MultiChartGridControl _grid;
            private List<ColumnItem> _Items = new List<ColumnItem>();

            internal CollumnCollection(MultiChartGridControl grid)
            {
                _grid = grid;
            }

            public MultiChartGridControl Grid
            {
                get { return (_grid); }
            }

            public int Count
            {
                get { return (_Items.Count); }
            }

            public ColumnItem this[int Index]
            {
                get { return (_Items[Index]); }
            }

            /// <summary>
            /// The topic is stored as given and is not checked against the grid's ColumnTopics.
            /// </summary>
            public ColumnItem Add(string strTitle, int nWidth, ColumnTopicsCollection.ColumnTopic topic)
            {
                ColumnItem col = new ColumnItem(this, strTitle, nWidth, topic);
                _Items.Add(col);
                return (col);
            }

            /// <summary>
            /// Without a topic, the column's Topic stays null.
            /// </summary>
            public ColumnItem Add(string strTitle, int nWidth)
            {
                ColumnItem col = new ColumnItem(this, strTitle, nWidth);
                _Items.Add(col);
                return (col);
            }

            /// <summary>
            /// A column definition; Title, Width and Tag may change, while Topic is fixed at
            /// creation.
            /// </summary>
            internal class ColumnItem
            {
                private CollumnCollection _parent;
                private string _strTitle;
                private int _nWidth;
                private ColumnTopicsCollection.ColumnTopic _topic;
                private object _tag;

                internal ColumnItem(CollumnCollection parent, string strTitle, int nWidth, ColumnTopicsCollection.ColumnTopic topic)
                {
                    _parent = parent;
                    _strTitle = strTitle;
                    _nWidth = nWidth;
                    _topic = topic;
                }

                internal ColumnItem(CollumnCollection parent, string strTitle, int nWidth)
                {
                    _parent = parent;
                    _strTitle = strTitle;
                    _nWidth = nWidth;
                }

                public CollumnCollection Parent
                {
                    get { return (_parent); }
                }

                /// <summary>
                /// Found by a linear search of the parent list, so it follows the column's current
                /// position.
                /// </summary>
                public int Index
                {
                    get { return (_parent._Items.IndexOf(this)); }
                }

                public string Title
                {
                    get { return (_strTitle); }
                    set { _strTitle = value; }
                }

                public int Width
                {
                    get { return (_nWidth); }
                    set { _nWidth = value; }
                }

                public ColumnTopicsCollection.ColumnTopic Topic
                {
                    get { return (_topic); }
                }

                public object Tag
                {
                    get { return (_tag); }
                    set { _tag = value; }
                }
            }
        }

        /// <summary>
        /// Row counterpart of ColumnTopicsCollection, with the same add-only behaviour.
        /// </summary>
        internal class RowTopicsCollection
        {
            private MultiChartGridControl _grid;
            private List<RowTopic> _Items = new List<RowTopic>();

            public RowTopicsCollection(MultiChartGridControl grid)
            {
                _grid = grid;
            }

            public int Count
            {
                get { return (_Items.Count); }
            }

            public RowTopic this[int Index]
            {
                get { return (_Items[Index]); }
            }

            public RowTopic Add(string strTopic)
            {
                RowTopic topic = new RowTopic(this, strTopic);
                _Items.Add(topic);
                return (topic);
            }

            /// <summary>
            /// A topic that several rows can point to; its text and Tag may change after creation.
            /// </summary>
            internal class RowTopic
            {
                private RowTopicsCollection _parent;
                private string _strTopic;
                private object _tag;

                internal RowTopic(RowTopicsCollection parent, string strTopic)
                {
                    _parent = parent;
                    _strTopic = strTopic;
                }

                internal RowTopicsCollection Parent
                {
                    get { return (_parent); }
                }

                internal string Topic
                {
                    get { return (_strTopic); }
                    set { _strTopic = value; }
                }

                internal object Tag
                {
                    get { return _tag; }
                    set { _tag = value; }
                }
            }
        }

        /// <summary>
        /// Row definitions in display order, mirroring CollumnCollection with height in place of
        /// width.
        /// </summary>
        internal class RowCollection
        {
            private MultiChartGridControl _grid;
            private List<RowItem> _Items = new List<RowItem>();

            internal RowCollection(MultiChartGridControl grid)
            {
                _grid = grid;
            }

            public MultiChartGridControl Grid
            {
                get { return (_grid); }
            }

            public int Count
            {
                get { return (_Items.Count); }
            }

            public RowItem this[int Index]
            {
                get { return (_Items[Index]); }
            }

            public RowItem Add(string strTitle, int nHeight, RowTopicsCollection.RowTopic topic)
            {
                RowItem row = new RowItem(this, strTitle, nHeight, topic);
                _Items.Add(row);
                return (row);
            }

            /// <summary>
            /// Without a topic, the row's Topic stays null.
            /// </summary>
            public RowItem Add(string strTitle, int nHeight)
            {
                RowItem row = new RowItem(this, strTitle, nHeight);
                _Items.Add(row);
                return (row);
            }

            /// <summary>
            /// A row definition; Title, Height and Tag may change, while Topic is fixed at
            /// creation.
            /// </summary>
            internal class RowItem
            {
                private RowCollection _parent;
                private string _strTitle;
                private int _nHeight;
                private RowTopicsCollection.RowTopic _topic;
                private object _tag;

                internal RowItem(RowCollection parent, string strTitle, int nHeight, RowTopicsCollection.RowTopic topic)
                {
                    _parent = parent;
                    _strTitle = strTitle;
                    _nHeight = nHeight;
                    _topic = topic;
                }

                internal RowItem(RowCollection parent, string strTitle, int nHeight)
                {
                    _parent = parent;
                    _strTitle = strTitle;
                    _nHeight = nHeight;
                }

                public RowCollection Parent
                {
                    get { return (_parent); }
                }

                /// <summary>
                /// A linear search of the parent list, as for ColumnItem.Index.
                /// </summary>
                public int Index
                {
                    get { return (_parent._Items.IndexOf(this)); }
                }

                public string Title
                {
                    get { return (_strTitle); }
                    set { _strTitle = value; }
                }

                public int Height
                {
                    get { return (_nHeight); }
                    set { _nHeight = value; }
                }

                public RowTopicsCollection.RowTopic Topic
                {
                    get { return (_topic); }
                }

                public object Tag
                {
                    get { return (_tag); }
                    set { _tag = value; }
                }
            }
        }

        #endregion





        #region Columns

        public ColumnTopicsCollection ColumnTopics
        {
            get { return (_columnTopics); }
        }

        public CollumnCollection Columns
        {
            get { return (_Columns); }
        }

        #endregion

        #region Rows

        public RowTopicsCollection RowTopics
        {
            get { return (_rowTopics); }
        }

        public RowCollection Rows
        {
            get { return (_Rows); }
        }

        #endregion

        /// <summary>
        /// The cast through uint keeps each index inside its own 32 bits. Row 2, column 3 gives
        /// 8589934595, and column -1 fills only the lower half with 0xFFFFFFFF instead of spreading
        /// into the row half.
        /// </summary>
        protected static ulong MakeCellKey(int nRow, int nCol)
        {
            // Upper half is row, bottom half is Col
            return (((ulong)(uint)nRow << 32) | ((uint)nCol));
        }

        /// <summary>
        /// Returns the cached cell, or creates, caches and then initialises one on first request;
        /// any row and column are accepted, including ones beyond the defined Rows and Columns. The
        /// cell is stored before InitCell runs, so a GetCell call for the same position from inside
        /// InitCell returns it instead of building another.
        /// </summary>
        protected virtual MultiChartCell GetCell(int nRow, int nCol)
        {
            ulong key = MakeCellKey(nRow, nCol);
            MultiChartCell cell;
            _cells.TryGetValue(key, out cell);
            if (null == cell)
            {
                cell = new MultiChartCell(nRow, nCol);
                _cells[key] = cell;
                InitCell(cell);
            }
            return (cell);
        }

        /// <summary>
        /// Hook called once for each newly created cell; it does nothing here and can be overridden
        /// in a derived class.
        /// </summary>
        protected virtual void InitCell(MultiChartCell cell)
        {
        }

        public Size TableSize
        {
            get { return (new Size(0, 0)); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var br = System.Drawing.Brushes.LightGray;
            e.Graphics.FillRectangle(br, ClientRectangle);
            base.OnPaint(e);
        }

        /// <summary>
        /// Disposes the component container created in InitializeComponent when disposing
        /// explicitly, then lets the base class release the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style set-up that creates the component container and scales the control by
        /// font.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
