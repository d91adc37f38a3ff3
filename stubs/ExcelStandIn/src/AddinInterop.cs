// Stands in for the spreadsheet application behind 001's own workbook and worksheet interfaces
// (001_RiskSolver/src/Microsoft/Office/Interop/Excel/excel_interfaces.cs), which the add-in casts workbooks and
// sheets to: the stand-in's Workbook and Worksheet implement them, handing on to their own members.
extern alias rs;
using System;
using System.Collections;
using System.Collections.Generic;
using Xl = Microsoft.Office.Interop.Excel;
using RsXl = rs::Microsoft.Office.Interop.Excel;

namespace ExcelStandIn
{
    public partial class Workbook : RsXl._Workbook
    {
        Xl.Application RsXl._Workbook.Application { get { return Application; } }
        object RsXl._Workbook.ActiveSheet { get { return ActiveSheet; } }
        Xl.XlFileFormat RsXl._Workbook.FileFormat { get { return (Xl.XlFileFormat)FileFormat; } }
        Xl.Names RsXl._Workbook.Names { get { return Names; } }
        Xl.Sheets RsXl._Workbook.Worksheets { get { return Worksheets; } }

        void RsXl._Workbook.SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended, object CreateBackup, Xl.XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
            SaveAs(Filename);
        }

        /// <summary>Writes the workbook to another file, keeping its own name and file.</summary>
        public void SaveCopyAs(object Filename)
        {
            BookFile.Save(this, System.IO.Path.GetFullPath((string)Filename));
        }
    }

    public partial class Worksheet : RsXl._Worksheet
    {
        object RsXl._Worksheet.Parent { get { return Parent; } }
        Xl.Range RsXl._Worksheet.Cells { get { return Cells; } }
        Xl.Names RsXl._Worksheet.Names { get { return Names; } }
        Xl.Range RsXl._Worksheet.this[object Cell1, object Cell2] { get { return RangeOf(Cell1, Cell2); } }
        Xl.XlSheetType RsXl._Worksheet.Type { get { return (Xl.XlSheetType)Type; } }
        Xl.Range RsXl._Worksheet.UsedRange { get { return UsedRange; } }

        /// <summary>The comments of the sheet's cells, row by row.</summary>
        public Xl.Comments Comments { get { return new Comments(this); } }
    }

    public class Comments : Xl.Comments
    {
        readonly Worksheet _ws;
        internal Comments(Worksheet ws) { _ws = ws; }

        public IEnumerator GetEnumerator()
        {
            List<Cell> cells = new List<Cell>();
            foreach (Cell c in _ws.CellMap.Values) if (c.Comment != null) cells.Add(c);
            cells.Sort((x, y) => x.Row != y.Row ? x.Row.CompareTo(y.Row) : x.Col.CompareTo(y.Col));
            foreach (Cell c in cells) yield return new Comment(_ws, c);
        }
    }
}
