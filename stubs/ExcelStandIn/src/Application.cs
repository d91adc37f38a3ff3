// Stands in for the spreadsheet application that hosts the add-in (001): open workbooks, the active workbook, sheet,
// cell and selection, ranges by address, recalculation with a small formula evaluator, calculation and screen-updating
// settings. The native add-in's worksheet functions (Psi...) reach the evaluator through UserFunction, which the host
// sets to the engine's function entry; Calculated tells the host (and through it the engine) that a recalculation ran.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Forms = System.Windows.Forms;
using Xl = Microsoft.Office.Interop.Excel;

namespace ExcelStandIn
{
    public partial class Application : Xl.Application
    {
        public const int CalculationAutomatic = -4105, CalculationManual = -4135;

        internal readonly List<Workbook> Books = new List<Workbook>();
        internal Workbook Active;
        internal int CalcStamp;
        // The last Find's criteria, which FindNext goes on with.
        internal object FindWhat; internal int FindLookIn; internal bool FindWhole, FindCase;
        bool _calculating;

        public Application()
        {
            Workbooks = new Workbooks(this);
            Calculation = CalculationAutomatic;
            ScreenUpdating = true;
            DisplayAlerts = true;
            ReferenceStyle = 1;
            Cursor = -4143;
        }

        /// <summary>Worksheet functions the evaluator does not have itself: name, arguments (references as Range),
        /// calling cell; null for a name the supplier does not know either.</summary>
        public Func<string, object[], Range, object> UserFunction { get; set; }

        /// <summary>Raised after each recalculation, once for every open workbook.</summary>
        public event Action<Workbook> Calculated;

        public Workbooks Workbooks { get; }
        public Workbook ActiveWorkbook { get { return Active; } }
        public Worksheet ActiveSheet { get { return Active?.ActiveSheet; } }
        public Range ActiveCell { get { return ActiveSheet?.ActiveCell; } }
        public Range Selection { get { return ActiveSheet?.Selection; } }

        /// <summary>Automatic (-4105) or manual (-4135); going back to automatic recalculates.</summary>
        public int Calculation
        {
            get { return _calculation; }
            set
            {
                bool recalc = value == CalculationAutomatic && _calculation == CalculationManual;
                _calculation = value;
                if (recalc && Books.Count > 0) Calculate();
            }
        }
        int _calculation;

        public bool ScreenUpdating { get; set; }
        public bool DisplayAlerts { get; set; }
        public int Cursor { get; set; }
        public int ReferenceStyle { get; set; }
        public object StatusBar { get; set; }
        public string Version { get { return "16.0"; } }

        /// <summary>Handle of the application's main window: the stand-in has none of its own, so the host that
        /// shows one sets it. On that window, its grid of cells of 64 by 20 pixels from the top left of the client area
        /// (as the engine's RiskUtils lays it), a left click selects the cell under it, and a drag the cells from there
        /// to the one under the pointer.</summary>
        public long Hwnd
        {
            get { return _hwnd; }
            set
            {
                _hwnd = value;
                Forms.Control main = Forms.Control.FromHandle(new IntPtr(value));
                if (main == null) return;
                main.MouseDown += (s, e) => { _dragFrom = e.Button == Forms.MouseButtons.Left ? CellAt(main, e.Location) : null; _dragTo = null; Drag(main, e); };
                main.MouseMove += (s, e) => Drag(main, e);
                main.MouseUp += (s, e) => { Drag(main, e); _dragFrom = null; };
            }
        }
        long _hwnd;
        const int CellWidth = 64, CellHeight = 20;
        Area? _dragFrom, _dragTo;

        /// <summary>The cell of the main window's grid at a point of its client area; null off the window.</summary>
        Area? CellAt(Forms.Control main, System.Drawing.Point p)
        {
            if (!main.ClientRectangle.Contains(p) || ActiveSheet == null) return null;
            return new Area(p.Y / CellHeight + 1, p.X / CellWidth + 1, p.Y / CellHeight + 1, p.X / CellWidth + 1);
        }

        /// <summary>Selects the cells from the one under the button-down to the one under the pointer, when they change.</summary>
        void Drag(Forms.Control main, Forms.MouseEventArgs e)
        {
            Area? to = CellAt(main, e.Location) ?? _dragTo;
            if (_dragFrom == null || to == null || _dragTo != null && to.Value.Equals(_dragTo.Value)) return;
            _dragTo = to;
            new Range(ActiveSheet, new Area(_dragFrom.Value.R1, _dragFrom.Value.C1, to.Value.R1, to.Value.C1)).Select();
        }

        /// <summary>Separators and other regional settings: 3 decimal separator, 5 list separator.</summary>
        public string get_International(object Index)
        {
            switch (Convert.ToInt32(Index, CultureInfo.InvariantCulture))
            {
                case 3: return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                case 4: return CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator;
                case 5: return CultureInfo.CurrentCulture.TextInfo.ListSeparator;
                default: return "";
            }
        }

        /// <summary>A range given by address (in any open workbook, the active sheet when no sheet is named), by
        /// defined name, or the rectangle spanned by two ranges or addresses.</summary>
        public Xl.Range get_Range(object Cell1, object Cell2 = null) { return RangeOf(Cell1, Cell2); }

        internal Range RangeOf(object Cell1, object Cell2 = null)
        {
            Range r1 = ToRange(Cell1);
            if (Cell2 == null || Cell2 is System.Reflection.Missing) return r1;
            Range r2 = ToRange(Cell2);
            Area a = r1.Areas0[0], b = r2.Areas0[0];
            return new Range(r1.Sheet, new Area(Math.Min(a.R1, b.R1), Math.Min(a.C1, b.C1), Math.Max(a.R2, b.R2), Math.Max(a.C2, b.C2)));
        }

        internal Range ToRange(object o)
        {
            Range r = o as Range;
            if (r != null) return r;
            string s = o as string;
            if (s == null) throw new ArgumentException("A range address is expected.");
            r = Resolve(s, ActiveSheet);
            if (r == null) throw new ArgumentException("'" + s + "' is not a valid range.");
            return r;
        }

        /// <summary>Resolves an address or name; every area must be on one sheet.</summary>
        internal Range Resolve(string text, Worksheet context)
        {
            text = (text ?? "").Trim();
            if (text.StartsWith("=")) text = text.Substring(1);
            if (text == "") return null;
            Worksheet sheet = null;
            List<Area> areas = new List<Area>();
            foreach (string part in A1.SplitTop(text, ','))
            {
                string book, sh, rest;
                A1.SplitPrefix(part, out book, out sh, out rest);
                Worksheet ws = sheet ?? context;
                if (sh != null)
                {
                    Workbook wb = book != null ? FindBook(book) : (context != null ? context.Book : Active);
                    if (wb == null && book == null) wb = Active;
                    ws = wb?.FindSheet(sh);
                    if (ws == null) return null;
                }
                Area a;
                Range named = null;
                if (!A1.TryArea(rest, out a))
                {
                    named = ws != null ? ws.Book.FindName(rest, ws)?.RefersToRange : null;
                    if (named == null) return null;
                    ws = named.Sheet;
                }
                if (ws == null) return null;
                if (sheet != null && sheet != ws) return null;
                sheet = ws;
                if (named != null) areas.AddRange(named.Areas0); else areas.Add(a);
            }
            return sheet == null ? null : new Range(sheet, areas);
        }

        internal Workbook FindBook(string name)
        {
            foreach (Workbook w in Books)
                if (string.Compare(w.Name, name, true) == 0 || string.Compare(Path.GetFileNameWithoutExtension(w.Name), name, true) == 0) return w;
            return null;
        }

        /// <summary>Recalculates every formula of every open workbook, each cell once, in the order its
        /// references need; then raises Calculated for each workbook.</summary>
        public void Calculate()
        {
            if (_calculating) return;
            _calculating = true;
            try
            {
                CalcStamp++;
                foreach (Workbook wb in Books.ToArray())
                    foreach (Worksheet ws in wb.SheetList)
                        foreach (KeyValuePair<long, Cell> kv in new List<KeyValuePair<long, Cell>>(ws.CellMap))
                            if (kv.Value.Formula != null) ws.EvalCell(kv.Value);
            }
            finally { _calculating = false; }
            foreach (Workbook wb in Books.ToArray())
                Calculated?.Invoke(wb);
        }

        internal bool IsCalculating { get { return _calculating; } }

        /// <summary>Recalculates after a change when calculation is automatic.</summary>
        internal void Changed()
        {
            if (Calculation == CalculationAutomatic && !_calculating) Calculate();
        }

        /// <summary>Evaluates a formula (without '=') on the active sheet: a Range for a reference, else the value.</summary>
        public object Evaluate(object Name)
        {
            return ActiveSheet.Evaluate(Name);
        }

        public Range Union(Range Arg1, Range Arg2, params object[] more)
        {
            List<Area> areas = new List<Area>(Arg1.Areas0);
            areas.AddRange(Arg2.Areas0);
            foreach (object o in more) { Range r = o as Range; if (r != null) areas.AddRange(r.Areas0); }
            return new Range(Arg1.Sheet, areas);
        }

        /// <summary>The cells common to all the ranges; null when there are none.</summary>
        public Range Intersect(Range Arg1, Range Arg2, params object[] more)
        {
            List<Range> all = new List<Range> { Arg2 };
            foreach (object o in more) { Range r = o as Range; if (r != null) all.Add(r); }
            List<Area> cur = new List<Area>(Arg1.Areas0);
            foreach (Range r in all)
            {
                if (r.Sheet != Arg1.Sheet) return null;
                List<Area> next = new List<Area>();
                foreach (Area a in cur)
                    foreach (Area b in r.Areas0)
                    {
                        int r1 = Math.Max(a.R1, b.R1), c1 = Math.Max(a.C1, b.C1), r2 = Math.Min(a.R2, b.R2), c2 = Math.Min(a.C2, b.C2);
                        if (r1 <= r2 && c1 <= c2) next.Add(new Area(r1, c1, r2, c2));
                    }
                cur = next;
            }
            return cur.Count == 0 ? null : new Range(Arg1.Sheet, cur);
        }
    }

    public partial class Workbooks : Xl.Workbooks
    {
        readonly Application _app;
        internal Workbooks(Application app) { _app = app; }

        public int Count { get { return _app.Books.Count; } }

        /// <summary>By position (from 1) or by name.</summary>
        public Workbook this[object Index]
        {
            get
            {
                if (Index is string) return _app.FindBook((string)Index) ?? throw new ArgumentException("No open workbook is named '" + Index + "'.");
                return _app.Books[Convert.ToInt32(Index, CultureInfo.InvariantCulture) - 1];
            }
        }

        /// <summary>Opens a workbook file (see BookFile), or one at a web address as the spreadsheet does, through a
        /// local copy, and makes it the active workbook.</summary>
        public Workbook Open(string Filename, params object[] options)
        {
            if (Filename.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || Filename.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                string local = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), Path.GetFileName(Uri.UnescapeDataString(new Uri(Filename).AbsolutePath)));
                Directory.CreateDirectory(Path.GetDirectoryName(local));
                using (var web = new System.Net.WebClient()) web.DownloadFile(Filename, local);
                Filename = local;
            }
            Workbook wb = BookFile.Load(_app, Path.GetFullPath(Filename));
            _app.Books.Add(wb);
            _app.Active = wb;
            _app.Changed();
            return wb;
        }

        /// <summary>A new workbook with one empty sheet.</summary>
        public Workbook Add(object Template = null)
        {
            Workbook wb = new Workbook(_app, "Book" + (_app.Books.Count + 1), null);
            wb.AddSheet("Sheet1");
            _app.Books.Add(wb);
            _app.Active = wb;
            return wb;
        }

        public IEnumerator GetEnumerator() { return _app.Books.ToArray().GetEnumerator(); }
    }
}
