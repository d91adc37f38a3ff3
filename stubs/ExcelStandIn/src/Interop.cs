// Stands in for the spreadsheet application behind the interop declarations (Microsoft.Office.Interop.Excel in
// stubs/): the interfaces the add-in calls, implemented by the stand-in's classes. Members whose types differ from
// the stand-in's own are implemented explicitly and hand on to the stand-in's members; the indexed properties are
// public accessor methods (get_Range, get_Address, ...) in the classes themselves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Xl = Microsoft.Office.Interop.Excel;

namespace ExcelStandIn
{
    public partial class Application : Xl.AppEvents_Event
    {
        readonly Window _window = new Window();
        public event Xl.AppEvents_SheetSelectionChangeEventHandler SheetSelectionChange;
        internal void OnSelectionChange(Worksheet sheet, Range target) { SheetSelectionChange?.Invoke(sheet, target); }
        readonly AddIns _addIns = new AddIns();

        /// <summary>The range of an address or name; a number or nothing (a blank argument), with or without a sheet
        /// prefix, is a value and gives no range.</summary>
        [IndexerName("_Default")]
        public Xl.Range this[object Cell1, object Cell2 = null]
        {
            get
            {
                string s = Cell1 as string, rest = s?.Substring(s.LastIndexOf('!') + 1);
                double d;
                if (s != null && (rest.Trim() == "" || double.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))) return null;
                return RangeOf(Cell1, Cell2);
            }
        }

        Xl.Range Xl._Application.ActiveCell { get { return ActiveCell; } }
        Xl.Worksheet Xl._Application.ActiveSheet { get { return ActiveSheet; } }
        Xl.Workbook Xl._Application.ActiveWorkbook { get { return ActiveWorkbook; } }
        Xl.Range Xl._Application.Selection { get { return Selection; } }
        Xl.Workbooks Xl._Application.Workbooks { get { return Workbooks; } }
        Xl.XlCalculation Xl._Application.Calculation { get { return (Xl.XlCalculation)Calculation; } set { Calculation = (int)value; } }
        Xl.XlMousePointer Xl._Application.Cursor { get { return (Xl.XlMousePointer)Cursor; } set { Cursor = (int)value; } }
        Xl.XlReferenceStyle Xl._Application.ReferenceStyle { get { return (Xl.XlReferenceStyle)ReferenceStyle; } set { ReferenceStyle = (int)value; } }

        /// <summary>The one window of the stand-in.</summary>
        public Xl.Window ActiveWindow { get { return _window; } }

        /// <summary>Add-ins installed in the application; the stand-in has none listed.</summary>
        public Xl.AddIns AddIns { get { return _addIns; } }

        public Xl.WorksheetFunction WorksheetFunction { get { return new WorksheetFunction(); } }

        Xl.Range Xl._Application.Union(Xl.Range Arg1, Xl.Range Arg2, object Arg3, object Arg4, object Arg5, object Arg6, object Arg7, object Arg8, object Arg9, object Arg10, object Arg11, object Arg12, object Arg13, object Arg14, object Arg15, object Arg16, object Arg17, object Arg18, object Arg19, object Arg20, object Arg21, object Arg22, object Arg23, object Arg24, object Arg25, object Arg26, object Arg27, object Arg28, object Arg29, object Arg30)
        {
            return Union((Range)Arg1, (Range)Arg2, Arg3, Arg4, Arg5, Arg6, Arg7, Arg8, Arg9, Arg10, Arg11, Arg12, Arg13, Arg14, Arg15, Arg16, Arg17, Arg18, Arg19, Arg20, Arg21, Arg22, Arg23, Arg24, Arg25, Arg26, Arg27, Arg28, Arg29, Arg30);
        }

        Xl.Range Xl._Application.Intersect(Xl.Range Arg1, Xl.Range Arg2, object Arg3, object Arg4, object Arg5, object Arg6, object Arg7, object Arg8, object Arg9, object Arg10, object Arg11, object Arg12, object Arg13, object Arg14, object Arg15, object Arg16, object Arg17, object Arg18, object Arg19, object Arg20, object Arg21, object Arg22, object Arg23, object Arg24, object Arg25, object Arg26, object Arg27, object Arg28, object Arg29, object Arg30)
        {
            return Intersect((Range)Arg1, (Range)Arg2, Arg3, Arg4, Arg5, Arg6, Arg7, Arg8, Arg9, Arg10, Arg11, Arg12, Arg13, Arg14, Arg15, Arg16, Arg17, Arg18, Arg19, Arg20, Arg21, Arg22, Arg23, Arg24, Arg25, Arg26, Arg27, Arg28, Arg29, Arg30);
        }

        /// <summary>Only A1 references exist here; with ToAbsolute the cell references of the formula become
        /// absolute (1 or true), absolute in row (2), in column (3) or relative (4).</summary>
        public string ConvertFormula(object Formula, Xl.XlReferenceStyle FromReferenceStyle, object ToReferenceStyle = null, object ToAbsolute = null, object RelativeTo = null)
        {
            // FromReferenceStyle, ToReferenceStyle and RelativeTo are ignored, so nothing is
            // converted to or from R1C1 here, unlike Excel, which rewrites references between the
            // two styles.
            string f = Convert.ToString(Formula, CultureInfo.InvariantCulture);
            if (ToAbsolute == null || ToAbsolute is System.Reflection.Missing) return f;
            int mode = ToAbsolute is bool ? ((bool)ToAbsolute ? 1 : 4) : Convert.ToInt32(ToAbsolute, CultureInfo.InvariantCulture);
            string[] parts = f.Split('"');
            for (int i = 0; i < parts.Length; i += 2)
                parts[i] = Regex.Replace(parts[i], @"(?<![A-Za-z0-9_.$])\$?([A-Za-z]{1,3})\$?([0-9]{1,7})(?![A-Za-z0-9_(])", m =>
                    (mode == 1 || mode == 3 ? "$" : "") + m.Groups[1].Value + (mode == 1 || mode == 2 ? "$" : "") + m.Groups[2].Value);
            return string.Join("\"", parts);
        }
    }

    public class WorksheetFunction : Xl.WorksheetFunction
    {
        /// <summary>A number in a number format ("General", "0.00", "#,##0", "0%" ...); text stays as it is.</summary>
        public string Text(object Arg1, string Arg2)
        {
            double d;
            if (Arg1 is string || !double.TryParse(Convert.ToString(Arg1, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return Convert.ToString(Arg1, CultureInfo.InvariantCulture);
            if (string.IsNullOrEmpty(Arg2) || string.Compare(Arg2, "General", true) == 0) return d.ToString("G10", CultureInfo.InvariantCulture);
            // The format goes to .NET numeric formatting, so date and time codes such as "yyyy" or
            // "hh:mm" come out as literal characters, while Excel's TEXT formats the number as a
            // date or time.
            return d.ToString(Arg2, CultureInfo.InvariantCulture);
        }
    }

    public class Window : Xl.Window
    {
        public object Activate() { return true; }
    }

    public class AddIns : Xl.AddIns
    {
        readonly List<Xl.AddIn> _list = new List<Xl.AddIn>();
        public IEnumerator GetEnumerator() { return _list.GetEnumerator(); }
    }

    public partial class Workbooks
    {
        Xl.Workbook Xl.Workbooks.this[object Index] { get { return this[Index]; } }

        Xl.Workbook Xl.Workbooks.Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            // Only the file name is used, and the read-only, password and link options are
            // dropped, while Excel applies them when opening.
            return Open(Filename);
        }
    }

    public partial class Workbook
    {
        Xl.Worksheet Xl.Workbook.ActiveSheet { get { return ActiveSheet; } }
        Xl.Application Xl.Workbook.Application { get { return Application; } }
        Xl.XlFileFormat Xl.Workbook.FileFormat { get { return (Xl.XlFileFormat)FileFormat; } }
        Xl.Names Xl.Workbook.Names { get { return Names; } }
        Xl.Sheets Xl.Workbook.Worksheets { get { return Worksheets; } }
    }

    public partial class Sheets
    {
        Xl.Worksheet Xl.Sheets.this[object Index] { get { return this[Index]; } }
    }

    public partial class Worksheet
    {
        Xl.Range Xl.Worksheet.Cells { get { return Cells; } }
        Xl.Names Xl.Worksheet.Names { get { return Names; } }
        Xl.Workbook Xl.Worksheet.Parent { get { return Parent; } }
        Xl.XlSheetType Xl.Worksheet.Type { get { return (Xl.XlSheetType)Type; } }
        Xl.Range Xl.Worksheet.UsedRange { get { return UsedRange; } }
    }

    public partial class Range
    {
        /// <summary>A cell relative to the range (see At); setting it copies the given range's value there.</summary>
        [IndexerName("Cell")]
        public Xl.Range this[object RowIndex = null, object ColumnIndex = null]
        {
            get { return At(RowIndex, ColumnIndex); }
            set { At(RowIndex, ColumnIndex).Value2 = value == null ? null : value.Value2; }
        }

        Xl.Comment Xl.Range.AddComment(object Text) { return AddComment(Text); }
        Xl.Application Xl.Range.Application { get { return Application; } }
        Xl.Areas Xl.Range.Areas { get { return Areas; } }
        Xl.Range Xl.Range.Cells { get { return Cells; } }
        Xl.Range Xl.Range.Columns { get { return Columns; } }
        Xl.Range Xl.Range.Rows { get { return Rows; } }
        Xl.Comment Xl.Range.Comment { get { return Comment; } }
        Xl.Range Xl.Range.CurrentArray { get { return CurrentArray; } }
        Xl.Range Xl.Range.MergeArea { get { return MergeArea; } }
        Xl.Name Xl.Range.Name { get { return Name; } }
        Xl.Worksheet Xl.Range.Worksheet { get { return Worksheet; } }

        Xl.Range Xl.Range.Find(object What, object After, object LookIn, object LookAt, object SearchOrder, Xl.XlSearchDirection SearchDirection, object MatchCase, object MatchByte, object SearchFormat)
        {
            return Find(What, After, LookIn, LookAt, SearchOrder, (int)SearchDirection, MatchCase, MatchByte, SearchFormat);
        }

        Xl.Range Xl.Range.FindNext(object After) { return FindNext(After); }

        internal IEnumerable<Cell> Own()
        {
            foreach (Area a in Areas0)
                for (int r = a.R1; r <= a.R2; r++)
                    for (int c = a.C1; c <= a.C2; c++)
                        yield return Sheet.Get(r, c, true);
        }

        internal Cell TopLeft { get { return Sheet.Get(Row, Column, false) ?? new Cell(Row, Column); } }

        /// <summary>Column widths are not kept by the stand-in, so there is nothing to fit.</summary>
        public object AutoFit() { return true; }

        public object HorizontalAlignment
        {
            // The top-left cell's alignment stands for the whole range here, while Excel returns
            // null when the cells of the range differ.
            get { return TopLeft.HAlign; }
            set { foreach (Cell c in Own()) c.HAlign = value; }
        }

        public Xl.CellFont Font { get { return new CellFont(this); } }
        public Xl.Interior Interior { get { return new CellInterior(this); } }
        public Xl.Borders Borders { get { return new CellBorders(this); } }
    }

    internal class CellFont : Xl.CellFont
    {
        readonly Range _r;
        internal CellFont(Range r) { _r = r; }
        /// <summary>
        /// Bold and Italic read only the top-left cell, while Excel returns null for a range whose
        /// cells are mixed.
        /// </summary>
        public object Bold { get { return _r.TopLeft.Bold; } set { foreach (Cell c in _r.Own()) c.Bold = value; } }
        public object Italic { get { return _r.TopLeft.Italic; } set { foreach (Cell c in _r.Own()) c.Italic = value; } }
    }

    internal class CellInterior : Xl.Interior
    {
        readonly Range _r;
        internal CellInterior(Range r) { _r = r; }
        public object Color { get { return _r.TopLeft.Color ?? (object)16777215.0; } set { foreach (Cell c in _r.Own()) c.Color = value; } }
    }

    internal class CellBorders : Xl.Borders
    {
        readonly Range _r;
        internal CellBorders(Range r) { _r = r; }
        public Xl.Border this[Xl.XlBordersIndex Index] { get { return new CellBorder(_r, (int)Index); } }
    }

    /// <summary>One edge of the range's cells: setting its weight sets it on every cell of the range.</summary>
    internal class CellBorder : Xl.Border
    {
        readonly Range _r; readonly int _edge;
        internal CellBorder(Range r, int edge) { _r = r; _edge = edge; }
        public object Weight
        {
            get { object w; Dictionary<int, object> d = _r.TopLeft.BorderWeights; return d != null && d.TryGetValue(_edge, out w) ? w : 2; }
            set { foreach (Cell c in _r.Own()) (c.BorderWeights ?? (c.BorderWeights = new Dictionary<int, object>()))[_edge] = value; }
        }
    }

    public partial class Areas
    {
        Xl.Range Xl.Areas.this[int Index] { get { return this[Index]; } }
    }

    public partial class Names
    {
        Xl.Name Xl.Names.Add(object Name, object RefersTo, object Visible, object MacroType, object ShortcutKey, object Category, object NameLocal, object RefersToLocal, object CategoryLocal, object RefersToR1C1, object RefersToR1C1Local)
        {
            // MacroType, ShortcutKey, Category and the R1C1 definitions are ignored here, while
            // Excel can take the definition from RefersToR1C1 when RefersTo is not given.
            return Add(Name ?? NameLocal, RefersTo ?? RefersToLocal, Visible is System.Reflection.Missing ? null : Visible);
        }

        Xl.Name Xl.Names.Item(object Index, object IndexLocal, object RefersTo)
        {
            return Item(Index is System.Reflection.Missing ? null : Index, IndexLocal is System.Reflection.Missing ? null : IndexLocal, RefersTo);
        }
    }

    public partial class DefinedName
    {
        Xl.Range Xl.Name.RefersToRange { get { return RefersToRange; } }
    }
}
