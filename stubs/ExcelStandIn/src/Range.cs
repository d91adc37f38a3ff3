// Stands in for the spreadsheet application's Range and Areas: one or more rectangles of cells on one sheet, with
// their addresses, cells, rows and columns, formulas, values, formats, comments, Find/FindNext, selection.
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Xl = Microsoft.Office.Interop.Excel;

namespace ExcelStandIn
{
    internal enum RangeKind { Cells, Rows, Columns }

    public partial class Range : Xl.Range
    {
        internal readonly Worksheet Sheet;
        internal readonly List<Area> Areas0;
        internal readonly RangeKind Kind;

        internal Range(Worksheet sheet, Area area, RangeKind kind = RangeKind.Cells) : this(sheet, new List<Area> { area }, kind) { }

        internal Range(Worksheet sheet, List<Area> areas, RangeKind kind = RangeKind.Cells)
        {
            Sheet = sheet; Areas0 = areas; Kind = kind;
        }

        static bool Given(object o) { return o != null && !(o is Missing); }
        static bool Flag(object o, bool dflt) { return Given(o) ? Convert.ToBoolean(o, CultureInfo.InvariantCulture) : dflt; }
        static int Int(object o, int dflt) { return Given(o) ? Convert.ToInt32(o, CultureInfo.InvariantCulture) : dflt; }

        Area First { get { return Areas0[0]; } }
        Range Single(int r, int c) { return new Range(Sheet, new Area(r, c, r, c)); }

        public Application Application { get { return Sheet.Book.App; } }
        public Worksheet Worksheet { get { return Sheet; } }
        public Worksheet Parent { get { return Sheet; } }

        /// <summary>The address: absolute parts by default, with the sheet (and workbook) when External is true.</summary>
        public string get_Address(object RowAbsolute = null, object ColumnAbsolute = null, Xl.XlReferenceStyle ReferenceStyle = Xl.XlReferenceStyle.xlA1, object External = null, object RelativeTo = null)
        {
            // ReferenceStyle and RelativeTo are ignored here, so xlR1C1 still gives an A1 address,
            // unlike Excel, which writes R1C1 notation for it.
            return Addr(Flag(RowAbsolute, true), Flag(ColumnAbsolute, true), Flag(External, false), false);
        }

        internal string Addr(bool ra, bool ca, bool ext, bool sheetOnly)
        {
            string prefix = ext ? A1.Prefix(Sheet.Book.Name, Sheet.Name) : sheetOnly ? A1.Prefix(null, Sheet.Name) : "";
            List<string> parts = new List<string>();
            foreach (Area a in Areas0) parts.Add(prefix + A1.Address(a, ra, ca));
            return string.Join(",", parts.ToArray());
        }

        public string get_AddressLocal(object RowAbsolute = null, object ColumnAbsolute = null, Xl.XlReferenceStyle ReferenceStyle = Xl.XlReferenceStyle.xlA1, object External = null, object RelativeTo = null)
        {
            return get_Address(RowAbsolute, ColumnAbsolute, ReferenceStyle, External, RelativeTo);
        }

        public Areas Areas { get { return new Areas(this); } }

        public Range Cells { get { return new Range(Sheet, Areas0, RangeKind.Cells); } }
        public Range Rows { get { return new Range(Sheet, Areas0, RangeKind.Rows); } }
        public Range Columns { get { return new Range(Sheet, Areas0, RangeKind.Columns); } }

        /// <summary>Cells, rows or columns in the range, as the range was taken.</summary>
        public int Count { get { return (int)CountLarge; } }

        public long CountLarge
        {
            get
            {
                long n = 0;
                foreach (Area a in Areas0) n += Kind == RangeKind.Rows ? a.Rows : Kind == RangeKind.Columns ? a.Columns : a.Count;
                return n;
            }
        }

        public int Row { get { return First.R1; } }
        public int Column { get { return First.C1; } }

        /// <summary>A cell relative to the top-left cell (RowIndex, ColumnIndex from 1, may go beyond the range), or
        /// with one index the n-th cell (row by row across the first area's width), row or column.</summary>
        internal Range At(object RowIndex, object ColumnIndex)
        {
            Area a = First;
            int i = Int(RowIndex, 1);
            if (!Given(ColumnIndex))
            {
                if (Kind == RangeKind.Rows) return new Range(Sheet, new Area(a.R1 + i - 1, a.C1, a.R1 + i - 1, a.C2));
                if (Kind == RangeKind.Columns) return new Range(Sheet, new Area(a.R1, a.C1 + i - 1, a.R2, a.C1 + i - 1));
                if (Areas0.Count > 1 || i <= a.Count)
                {
                    int k = i - 1;
                    foreach (Area b in Areas0)
                    {
                        if (k < b.Count) return Single(b.R1 + k / b.Columns, b.C1 + k % b.Columns);
                        k -= (int)b.Count;
                    }
                }
                return Single(a.R1 + (i - 1) / a.Columns, a.C1 + (i - 1) % a.Columns);
            }
            return Single(a.R1 + i - 1, a.C1 + Int(ColumnIndex, 1) - 1);
        }

        public Xl.Range get__Default(object RowIndex = null, object ColumnIndex = null) { return At(RowIndex, ColumnIndex); }
        public Xl.Range get_Item(object RowIndex = null, object ColumnIndex = null) { return At(RowIndex, ColumnIndex); }

        public Xl.Range get_Offset(object RowOffset = null, object ColumnOffset = null)
        {
            int dr = Int(RowOffset, 0), dc = Int(ColumnOffset, 0);
            List<Area> l = new List<Area>();
            foreach (Area a in Areas0) l.Add(new Area(a.R1 + dr, a.C1 + dc, a.R2 + dr, a.C2 + dc));
            return new Range(Sheet, l);
        }

        public Xl.Range get_Resize(object RowSize = null, object ColumnSize = null)
        {
            Area a = First;
            return new Range(Sheet, new Area(a.R1, a.C1, a.R1 + Int(RowSize, a.Rows) - 1, a.C1 + Int(ColumnSize, a.Columns) - 1));
        }

        /// <summary>Each cell (or row, or column), area by area, row by row.</summary>
        public IEnumerator GetEnumerator()
        {
            foreach (Area a in Areas0)
            {
                if (Kind == RangeKind.Rows) { for (int r = a.R1; r <= a.R2; r++) yield return new Range(Sheet, new Area(r, a.C1, r, a.C2)); continue; }
                if (Kind == RangeKind.Columns) { for (int c = a.C1; c <= a.C2; c++) yield return new Range(Sheet, new Area(a.R1, c, a.R2, c)); continue; }
                for (int r = a.R1; r <= a.R2; r++)
                    for (int c = a.C1; c <= a.C2; c++)
                        yield return Single(r, c);
            }
        }

        IEnumerable<Cell> ExistingCells()
        {
            foreach (Cell c in new List<Cell>(Sheet.CellMap.Values))
                foreach (Area a in Areas0)
                    if (a.Contains(c.Row, c.Col)) { yield return c; break; }
        }

        // Content.

        static string Text(object v)
        {
            if (v == null) return "";
            if (v is double) return ((double)v).ToString("R", CultureInfo.InvariantCulture);
            if (v is bool) return (bool)v ? "TRUE" : "FALSE";
            if (v is int) return Errors.Text((int)v);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        /// <summary>A value or formula for the whole range: the top-left cell's for one cell, a 1-based array for several.</summary>
        object Gather(Func<int, int, object> f)
        {
            Area a = First;
            if (Areas0.Count == 1 && a.Count == 1) return f(a.R1, a.C1);
            object[,] arr = (object[,])Array.CreateInstance(typeof(object), new[] { a.Rows, a.Columns }, new[] { 1, 1 });
            for (int r = a.R1; r <= a.R2; r++)
                for (int c = a.C1; c <= a.C2; c++)
                    arr[r - a.R1 + 1, c - a.C1 + 1] = f(r, c);
            return arr;
        }

        /// <summary>Writes a value to every cell, or an array cell by cell.</summary>
        void Spread(object value, Action<Cell, object> set)
        {
            Array arr = value as Array;
            foreach (Area a in Areas0)
                for (int r = a.R1; r <= a.R2; r++)
                    for (int c = a.C1; c <= a.C2; c++)
                    {
                        object v = value;
                        if (arr != null && arr.Rank == 2)
                        {
                            int i = r - a.R1 + arr.GetLowerBound(0), j = c - a.C1 + arr.GetLowerBound(1);
                            v = i <= arr.GetUpperBound(0) && j <= arr.GetUpperBound(1) ? arr.GetValue(i, j) : null;
                        }
                        else if (arr != null && arr.Rank == 1)
                        {
                            int j = c - a.C1 + arr.GetLowerBound(0);
                            v = j <= arr.GetUpperBound(0) ? arr.GetValue(j) : null;
                        }
                        set(Sheet.Get(r, c, true), v);
                    }
            Sheet.Book.Saved = false;
            Sheet.Book.App.Changed();
        }

        /// <summary>Formula text as entered ("=..."), or the constant as text; "" for an empty cell.</summary>
        public object Formula
        {
            get { return Gather((r, c) => { Cell x = Sheet.Get(r, c, false); return x == null ? "" : x.Formula ?? Text(x.Value); }); }
            set { Spread(value, Enter); }
        }

        /// <summary>
        /// Unlike Excel, no array formula is made: each cell gets the same formula as a plain
        /// formula.
        /// </summary>
        public object FormulaArray
        {
            get { return Formula; }
            set { Formula = value; }
        }

        /// <summary>Enters text as a formula ("=..."), a number, TRUE/FALSE, or text (a leading ' keeps it text).</summary>
        internal static void Enter(Cell cell, object v)
        {
            cell.Stamp = 0;
            string s = v as string;
            if (s == null) { cell.Formula = null; cell.Value = v is int ? (double)(int)v : v is float || v is long || v is decimal ? Convert.ToDouble(v, CultureInfo.InvariantCulture) : v; return; }
            if (s.StartsWith("=") && s.Length > 1) { cell.Formula = s; cell.Value = null; return; }
            cell.Formula = null;
            double d;
            if (s == "") cell.Value = null;
            else if (s.StartsWith("'")) cell.Value = s.Substring(1);
            else if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) cell.Value = d;
            else if (string.Compare(s, "TRUE", true) == 0 || string.Compare(s, "FALSE", true) == 0) cell.Value = string.Compare(s, "TRUE", true) == 0;
            else cell.Value = s;
        }

        public object Value2
        {
            get { return Gather((r, c) => Sheet.ValueOf(r, c)); }
            set { Spread(value, (cell, v) => { cell.Formula = null; cell.Stamp = 0; cell.Value = v is int ? (double)(int)v : v; }); }
        }

        /// <summary>
        /// Value and Value2 are the same here; Excel's Value gives dates as DateTime and
        /// currency-formatted numbers as decimal.
        /// </summary>
        public object get_Value(object RangeValueDataType = null) { return Value2; }
        public void set_Value(object RangeValueDataType, object value) { Value2 = value; }
        public object Value { get { return Value2; } set { Value2 = value; } }

        /// <summary>The displayed text of the top-left cell.</summary>
        public object Text2 { get { return Text(Sheet.ValueOf(Row, Column)); } }

        public bool HasFormula
        {
            get
            {
                // A mix of formula and constant cells gives false here; Excel gives null for a
                // mixed range.
                foreach (Range c in Cells) { Cell x = Sheet.Get(c.Row, c.Column, false); if (x == null || x.Formula == null) return false; }
                return true;
            }
        }

        /// <summary>
        /// These are fixed values: there are no array formulas or merged cells in this stub.
        /// </summary>
        public bool HasArray { get { return false; } }
        public Range CurrentArray { get { throw new InvalidOperationException("The cell is not part of an array formula."); } }
        public bool MergeCells { get { return false; } }
        public Range MergeArea { get { return this; } }

        public object NumberFormat
        {
            // Only the top-left cell is read; Excel gives null when the cells have different
            // formats.
            get { Cell x = Sheet.Get(Row, Column, false); return x == null ? "General" : x.NumberFormat; }
            set { foreach (Area a in Areas0) for (int r = a.R1; r <= a.R2; r++) for (int c = a.C1; c <= a.C2; c++) Sheet.Get(r, c, true).NumberFormat = Convert.ToString(value, CultureInfo.InvariantCulture); }
        }

        public object ClearContents()
        {
            foreach (Cell c in ExistingCells()) { c.Formula = null; c.Value = null; c.Stamp = 0; }
            // Unlike Excel and unlike Spread, this does not clear the workbook's Saved flag.
            Sheet.Book.App.Changed();
            return true;
        }

        /// <summary>The comment of the top-left cell, or null.</summary>
        public Comment Comment
        {
            get { Cell x = Sheet.Get(Row, Column, false); return x == null || x.Comment == null ? null : new Comment(Sheet, x); }
        }

        public Comment AddComment(object Text = null)
        {
            Cell x = Sheet.Get(Row, Column, true);
            if (x.Comment != null) throw new InvalidOperationException("The cell already has a comment.");
            x.Comment = Given(Text) ? Convert.ToString(Text, CultureInfo.InvariantCulture) : "";
            return new Comment(Sheet, x);
        }

        /// <summary>The defined name that refers to exactly this range, or null.</summary>
        public DefinedName Name
        {
            get
            {
                string me = Addr(true, true, false, true).Replace("'", "").ToLowerInvariant();
                foreach (DefinedName n in Sheet.Book.NameList)
                    if ((n.RefersTo ?? "").TrimStart('=').Replace("'", "").ToLowerInvariant() == me) return n;
                return null;
            }
        }

        public object Select()
        {
            // The sheet is activated first, whereas Excel raises an error when Select is called on
            // a sheet that is not active.
            Sheet.Activate();
            Sheet.SelectionRange = this;
            Sheet.Active = Single(Row, Column);
            Sheet.Book.App.OnSelectionChange(Sheet, this);
            return true;
        }

        public object Activate()
        {
            Sheet.Activate();
            bool inSel = false;
            foreach (Area a in Sheet.Selection.Areas0) if (a.Contains(Row, Column)) inSel = true;
            if (!inSel) Sheet.SelectionRange = this;
            Sheet.Active = Single(Row, Column);
            return true;
        }

        // Find.

        /// <summary>Whether a cell matches: in its formula text (LookIn -4123, the default), value (-4163) or comment
        /// (-4144); whole content (LookAt 1) or part (2, the default); with or without case. As in the spreadsheet,
        /// * stands for any run of characters, ? for any one, and ~ takes the next character as it is.</summary>
        static bool Matches(Cell c, object what, int lookIn, bool whole, bool matchCase)
        {
            string s = lookIn == -4144 ? c.Comment : lookIn == -4163 ? Text(c.Value) : (c.Formula ?? Text(c.Value));
            if (string.IsNullOrEmpty(s)) return false;
            string p = Regex.Replace(Text(what), @"~(.)|[*?]|[^~*?]+", m => m.Groups[1].Success ? Regex.Escape(m.Groups[1].Value)
                : m.Value == "*" ? ".*" : m.Value == "?" ? "." : Regex.Escape(m.Value));
            return Regex.IsMatch(s, whole ? "^" + p + "$" : p, RegexOptions.Singleline | (matchCase ? RegexOptions.None : RegexOptions.IgnoreCase));
        }

        /// <summary>The first matching cell after After (row by row, wrapping round; backwards with SearchDirection 2),
        /// or null.</summary>
        public Range Find(object What, object After = null, object LookIn = null, object LookAt = null, object SearchOrder = null, object SearchDirection = null, object MatchCase = null, object MatchByte = null, object SearchFormat = null)
        {
            Application app = Sheet.Book.App;
            // LookIn, LookAt and MatchCase fall back to fixed defaults on every call, and
            // SearchOrder is ignored (always row by row). Excel keeps the last used settings and
            // can also search by columns.
            app.FindWhat = What; app.FindLookIn = Int(LookIn, -4123); app.FindWhole = Int(LookAt, 2) == 1; app.FindCase = Flag(MatchCase, false);
            return Search(After as Range, Int(SearchDirection, 1) == 2);
        }

        /// <summary>Goes on with the application's last Find.</summary>
        public Range FindNext(object After = null) { return Search(After as Range, false); }
        public Range FindPrevious(object After = null) { return Search(After as Range, true); }

        Range Search(Range after, bool back)
        {
            Application app = Sheet.Book.App;
            if (app.FindWhat == null) return null;
            List<Cell> hits = new List<Cell>();
            foreach (Cell c in ExistingCells()) if (Matches(c, app.FindWhat, app.FindLookIn, app.FindWhole, app.FindCase)) hits.Add(c);
            if (hits.Count == 0) return null;
            hits.Sort((x, y) => x.Row != y.Row ? x.Row.CompareTo(y.Row) : x.Col.CompareTo(y.Col));
            if (back) hits.Reverse();
            // With no After, a hit in the top-left cell is found first here; Excel starts after
            // the top-left cell, so that cell is found last.
            int ar = after != null ? after.Row : (back ? int.MaxValue : 0), ac = after != null ? after.Column : 0;
            foreach (Cell c in hits)
            {
                bool beyond = back ? (c.Row < ar || (c.Row == ar && c.Col < ac)) : (c.Row > ar || (c.Row == ar && c.Col > ac));
                if (beyond) return Single(c.Row, c.Col);
            }
            return Single(hits[0].Row, hits[0].Col);
        }

        public override string ToString() { return Addr(false, false, true, false); }
    }

    public partial class Areas : Xl.Areas
    {
        readonly Range _r;
        internal Areas(Range r) { _r = r; }
        public int Count { get { return _r.Areas0.Count; } }
        public Range this[int Index] { get { return new Range(_r.Sheet, _r.Areas0[Index - 1]); } }
        public Xl.Range get__Default(int Index) { return this[Index]; }
        public IEnumerator GetEnumerator() { foreach (Area a in _r.Areas0) yield return new Range(_r.Sheet, a); }
    }
}
