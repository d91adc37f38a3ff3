// Stands in for the spreadsheet application's workbooks, worksheets, cells, defined names and comments.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Xl = Microsoft.Office.Interop.Excel;

namespace ExcelStandIn
{
    /// <summary>One cell's content: the formula text (null for a constant), the value, format and comment.</summary>
    internal class Cell
    {
        internal readonly int Row, Col;
        internal string Formula;
        internal object Value;
        internal string NumberFormat = "General";
        internal string Comment;
        internal bool CommentVisible;
        // Formatting: bold, italic, fill colour, horizontal alignment, border weights by edge.
        internal object Bold = false, Italic = false, Color, HAlign = 1;
        internal Dictionary<int, object> BorderWeights;
        internal int Stamp;
        internal bool Busy;
        internal Cell(int row, int col) { Row = row; Col = col; }
        internal bool IsEmpty { get { return Formula == null && Value == null && Comment == null && NumberFormat == "General" && Equals(Bold, false) && Equals(Italic, false) && Color == null && Equals(HAlign, 1) && BorderWeights == null; } }
    }

    public partial class Workbook : Xl.Workbook
    {
        internal readonly Application App;
        internal readonly List<Worksheet> SheetList = new List<Worksheet>();
        internal readonly List<DefinedName> NameList = new List<DefinedName>();
        internal Worksheet Active;
        string _name, _fullName;

        internal Workbook(Application app, string name, string fullName)
        {
            App = app; _name = name; _fullName = fullName;
        }

        public string Name { get { return _name; } }
        public string FullName { get { return _fullName ?? _name; } }
        public string Path { get { return _fullName == null ? "" : System.IO.Path.GetDirectoryName(_fullName); } }
        public Application Application { get { return App; } }
        public Sheets Worksheets { get { return new Sheets(this); } }
        public Sheets Sheets { get { return new Sheets(this); } }
        public Names Names { get { return new Names(this, null); } }
        public Worksheet ActiveSheet { get { return Active; } }
        /// <summary>51: the workbook format (this stand-in writes its own plain format).</summary>
        public int FileFormat { get { return 51; } }
        public bool Saved { get; set; } = true;

        public void Activate() { App.Active = this; }

        public void Save()
        {
            if (_fullName == null) throw new InvalidOperationException("The workbook has no file yet; use SaveAs.");
            BookFile.Save(this, _fullName);
            Saved = true;
        }

        public void SaveAs(object Filename, params object[] options)
        {
            // FileFormat and the other options are ignored; the file is always written in this
            // stub's own format.
            _fullName = System.IO.Path.GetFullPath((string)Filename);
            _name = System.IO.Path.GetFileName(_fullName);
            Save();
        }

        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            // When SaveChanges is not given, this closes without saving, whereas Excel asks the
            // user. Filename and RouteWorkbook are ignored.
            if (SaveChanges is bool && (bool)SaveChanges) Save();
            App.Books.Remove(this);
            if (App.Active == this) App.Active = App.Books.Count > 0 ? App.Books[0] : null;
        }

        internal Worksheet AddSheet(string name)
        {
            Worksheet ws = new Worksheet(this, name);
            SheetList.Add(ws);
            if (Active == null) Active = ws;
            return ws;
        }

        internal Worksheet FindSheet(string name)
        {
            foreach (Worksheet ws in SheetList) if (string.Compare(ws.Name, name, true) == 0) return ws;
            return null;
        }

        /// <summary>A defined name: a sheet-level name of the given sheet first, then a workbook-level one.</summary>
        internal DefinedName FindName(string name, Worksheet sheet)
        {
            foreach (DefinedName n in NameList) if (n.Sheet != null && n.Sheet == sheet && string.Compare(n.ShortName, name, true) == 0) return n;
            foreach (DefinedName n in NameList) if (n.Sheet == null && string.Compare(n.ShortName, name, true) == 0) return n;
            return null;
        }
    }

    public partial class Sheets : Xl.Sheets
    {
        readonly Workbook _wb;
        internal Sheets(Workbook wb) { _wb = wb; }
        public int Count { get { return _wb.SheetList.Count; } }

        /// <summary>By position (from 1) or by name.</summary>
        public Worksheet this[object Index]
        {
            get
            {
                if (Index is string) return _wb.FindSheet((string)Index) ?? throw new ArgumentException("No sheet is named '" + Index + "'.");
                return _wb.SheetList[Convert.ToInt32(Index, CultureInfo.InvariantCulture) - 1];
            }
        }

        public Worksheet Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            // Before, After, Count and Type are ignored: one sheet is always appended at the end,
            // whereas Excel inserts it before the active sheet by default.
            int n = _wb.SheetList.Count + 1;
            while (_wb.FindSheet("Sheet" + n) != null) n++;
            Worksheet ws = _wb.AddSheet("Sheet" + n);
            _wb.Active = ws;
            return ws;
        }

        public IEnumerator GetEnumerator() { return _wb.SheetList.ToArray().GetEnumerator(); }
    }

    public partial class Worksheet : Xl.Worksheet
    {
        internal readonly Workbook Book;
        internal readonly Dictionary<long, Cell> CellMap = new Dictionary<long, Cell>();
        string _name;
        internal Range SelectionRange;
        internal Range Active;

        internal Worksheet(Workbook book, string name) { Book = book; _name = name; }

        static long K(int r, int c) { return (long)r * (A1.MaxColumns + 1) + c; }

        internal Cell Get(int r, int c, bool create)
        {
            Cell cell;
            if (!CellMap.TryGetValue(K(r, c), out cell) && create) { cell = new Cell(r, c); CellMap[K(r, c)] = cell; }
            return cell;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                // Unlike Excel, names longer than 31 characters, names starting or ending with an
                // apostrophe, and names used by another sheet are not rejected here.
                if (string.IsNullOrEmpty(value) || value.IndexOfAny(new[] { '[', ']', '*', '?', '/', '\\', ':' }) >= 0) throw new ArgumentException("Invalid sheet name.");
                _name = value;
            }
        }
        public int Index { get { return Book.SheetList.IndexOf(this) + 1; } }
        public Workbook Parent { get { return Book; } }
        public Application Application { get { return Book.App; } }
        /// <summary>-4167: a worksheet.</summary>
        public int Type { get { return -4167; } }
        public Names Names { get { return new Names(Book, this); } }

        /// <summary>All the cells of the sheet.</summary>
        public Range Cells { get { return new Range(this, new Area(1, 1, A1.MaxRows, A1.MaxColumns)); } }

        public Range Rows { get { return new Range(this, new Area(1, 1, A1.MaxRows, A1.MaxColumns), RangeKind.Rows); } }
        public Range Columns { get { return new Range(this, new Area(1, 1, A1.MaxRows, A1.MaxColumns), RangeKind.Columns); } }

        /// <summary>The smallest rectangle from A1... holding every cell with content (A1 on an empty sheet).</summary>
        public Range UsedRange
        {
            get
            {
                int r1 = int.MaxValue, c1 = int.MaxValue, r2 = 0, c2 = 0;
                foreach (Cell c in CellMap.Values)
                {
                    if (c.IsEmpty) continue;
                    r1 = Math.Min(r1, c.Row); c1 = Math.Min(c1, c.Col); r2 = Math.Max(r2, c.Row); c2 = Math.Max(c2, c.Col);
                }
                return r2 == 0 ? new Range(this, new Area(1, 1, 1, 1)) : new Range(this, new Area(r1, c1, r2, c2));
            }
        }

        public Xl.Range get_Range(object Cell1, object Cell2 = null) { return RangeOf(Cell1, Cell2); }

        internal Range RangeOf(object Cell1, object Cell2 = null)
        {
            Range r1 = Cell1 as Range ?? Book.App.Resolve((string)Cell1, this) ?? throw new ArgumentException("'" + Cell1 + "' is not a valid range.");
            if (Cell2 == null || Cell2 is System.Reflection.Missing) return r1;
            Range r2 = Cell2 as Range ?? Book.App.Resolve((string)Cell2, this) ?? throw new ArgumentException("'" + Cell2 + "' is not a valid range.");
            Area a = r1.Areas0[0], b = r2.Areas0[0];
            return new Range(this, new Area(Math.Min(a.R1, b.R1), Math.Min(a.C1, b.C1), Math.Max(a.R2, b.R2), Math.Max(a.C2, b.C2)));
        }

        internal Range ActiveCell
        {
            get { return Active ?? (Active = new Range(this, new Area(1, 1, 1, 1))); }
        }

        internal Range Selection
        {
            get { return SelectionRange ?? ActiveCell; }
        }

        public void Activate()
        {
            Book.App.Active = Book;
            Book.Active = this;
        }

        /// <summary>
        /// Replace is ignored; in Excel, false adds the sheet to the current selection of sheets.
        /// </summary>
        public void Select(object Replace = null) { Activate(); }

        /// <summary>Recalculates (the whole application: formulas may refer to other sheets).</summary>
        public void Calculate() { Book.App.Calculate(); }

        /// <summary>Evaluates a formula (without '=') on this sheet: a Range for a reference, else the value.</summary>
        public object Evaluate(object Name)
        {
            string s = Convert.ToString(Name, CultureInfo.InvariantCulture);
            object v = new Formula(s).Evaluate(this, null);
            return v;
        }

        /// <summary>Value of a cell, computing its formula first when a recalculation is under way.</summary>
        internal object ValueOf(int r, int c)
        {
            Cell cell = Get(r, c, false);
            if (cell == null) return null;
            if (cell.Formula != null && Book.App.IsCalculating && cell.Stamp != Book.App.CalcStamp) EvalCell(cell);
            return cell.Value;
        }

        internal void EvalCell(Cell cell)
        {
            if (cell.Stamp == Book.App.CalcStamp) return;
            if (cell.Busy) { cell.Value = 0.0; return; } // circular reference
            cell.Busy = true;
            try
            {
                object v;
                try { v = Formula.Parse(cell.Formula).EvalTop(new Ctx { Sheet = this, Caller = new Range(this, new Area(cell.Row, cell.Col, cell.Row, cell.Col)) }); }
                catch (FormulaException) { v = Errors.Name; }
                catch (Exception) { v = Errors.Value; }
                Range r = v as Range;
                cell.Value = r != null ? Formula.Deref(r) : v;
                cell.Stamp = Book.App.CalcStamp;
            }
            finally { cell.Busy = false; }
        }
    }

    public partial class Names : Xl.Names
    {
        readonly Workbook _wb;
        readonly Worksheet _sheet;
        internal Names(Workbook wb, Worksheet sheet) { _wb = wb; _sheet = sheet; }

        List<DefinedName> List()
        {
            List<DefinedName> l = new List<DefinedName>();
            foreach (DefinedName n in _wb.NameList) if (_sheet == null || n.Sheet == _sheet) l.Add(n);
            return l;
        }

        public int Count { get { return List().Count; } }

        /// <summary>Adds (or replaces) a name; "Sheet1!Rate" or a Names of a sheet makes a sheet-level name.</summary>
        public DefinedName Add(object Name = null, object RefersTo = null, object Visible = null, params object[] more)
        {
            string full = Convert.ToString(Name, CultureInfo.InvariantCulture);
            Worksheet sheet = _sheet;
            string shortName = full;
            int bang = full.LastIndexOf('!');
            if (bang > 0)
            {
                string book, sh, rest;
                A1.SplitPrefix(full, out book, out sh, out rest);
                sheet = _wb.FindSheet(sh) ?? throw new ArgumentException("No sheet is named '" + sh + "'.");
                shortName = rest;
            }
            string refers = RefersTo is Range ? "=" + ((Range)RefersTo).Addr(true, true, false, true) : Convert.ToString(RefersTo, CultureInfo.InvariantCulture);
            if (!refers.StartsWith("=")) refers = "=" + refers;
            DefinedName n = _wb.FindName(shortName, sheet);
            if (n == null || n.Sheet != sheet) { n = new DefinedName(_wb, sheet, shortName); _wb.NameList.Add(n); }
            n.RefersTo = refers;
            if (Visible is bool) n.Visible = (bool)Visible;
            return n;
        }

        /// <summary>By position (from 1) or name.</summary>
        public DefinedName Item(object Index = null, object IndexLocal = null, object RefersTo = null)
        {
            // The RefersTo argument is ignored here; Excel can find a name by the formula it
            // refers to.
            object key = Index ?? IndexLocal;
            if (key is string)
            {
                string s = (string)key;
                foreach (DefinedName n in List()) if (string.Compare(n.Name, s, true) == 0 || string.Compare(n.ShortName, s, true) == 0) return n;
                throw new ArgumentException("No name '" + s + "'.");
            }
            return List()[Convert.ToInt32(key, CultureInfo.InvariantCulture) - 1];
        }

        public IEnumerator GetEnumerator() { return List().GetEnumerator(); }
    }

    /// <summary>A defined name (the application's Name object).</summary>
    public partial class DefinedName : Xl.Name
    {
        readonly Workbook _wb;
        internal readonly Worksheet Sheet;
        internal readonly string ShortName;
        internal DefinedName(Workbook wb, Worksheet sheet, string shortName) { _wb = wb; Sheet = sheet; ShortName = shortName; }

        /// <summary>Rate for a workbook-level name, Sheet1!Rate for a sheet-level one.</summary>
        public string Name { get { return Sheet == null ? ShortName : A1.Prefix(null, Sheet.Name) + ShortName; } }
        public string RefersTo { get; set; }
        public bool Visible { get; set; } = true;
        public Workbook Parent { get { return _wb; } }

        public Range RefersToRange
        {
            get
            {
                Range r = _wb.App.Resolve(RefersTo, Sheet ?? _wb.ActiveSheet ?? _wb.SheetList[0]);
                if (r == null) throw new InvalidOperationException("The name does not refer to a range.");
                return r;
            }
        }

        public void Delete() { _wb.NameList.Remove(this); }
    }

    public partial class Comment : Xl.Comment
    {
        readonly Cell _cell;
        readonly Worksheet _sheet;
        internal Comment(Worksheet sheet, Cell cell) { _sheet = sheet; _cell = cell; }

        /// <summary>Reads the text, or with Value sets it (from Start, or replacing it all unless Overwrite is false).</summary>
        public string Text(object Text = null, object Start = null, object Overwrite = null)
        {
            if (Text is string)
            {
                string t = (string)Text;
                if (Start != null && !(Start is System.Reflection.Missing))
                {
                    int s = Convert.ToInt32(Start, CultureInfo.InvariantCulture) - 1;
                    string cur = _cell.Comment ?? "";
                    bool over = !(Overwrite is bool) || (bool)Overwrite;
                    if (s > cur.Length) s = cur.Length;
                    t = over ? cur.Substring(0, s) + t + (s + t.Length < cur.Length ? cur.Substring(s + t.Length) : "") : cur.Insert(s, t);
                }
                _cell.Comment = t;
            }
            return _cell.Comment ?? "";
        }

        public bool Visible { get { return _cell.CommentVisible; } set { _cell.CommentVisible = value; } }

        public void Delete() { _cell.Comment = null; _cell.CommentVisible = false; }
    }
}
