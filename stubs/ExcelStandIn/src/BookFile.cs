// Stands in for the spreadsheet application's workbook files: a plain text format of its own, one line per item,
// fields separated by tabs ('\t', '\n' and '\\' escaped in text):
//   sheet<TAB>Sheet1            starts a worksheet
//   A1<TAB>=PsiNormal(10,2)     a cell: a formula, a number, TRUE/FALSE, or text ('text keeps a number-like text)
//   format<TAB>A1<TAB>0.00      a cell's number format
//   comment<TAB>A1<TAB>text     a cell's comment
//   name<TAB>Rate<TAB>=Sheet1!$A$1      a defined name (Sheet1!Rate for a sheet-level name; a fourth field hidden hides it)
//   active<TAB>Sheet1<TAB>A1    the active sheet and its selection
// Lines starting with '#' and empty lines are ignored.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace ExcelStandIn
{
    /// <summary>
    /// Load builds a workbook from the text lines and adds an empty Sheet1 when there is none. Save
    /// writes each sheet's cells row by row, then the names, then the active sheet. A formula cell
    /// is saved with only its formula, unlike the spreadsheet's own files, which also store each
    /// formula's last calculated value.
    /// </summary>
    internal static class BookFile
    {
        static string Esc(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", ""); }

        static string Unesc(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        internal static Workbook Load(Application app, string path)
        {
            Workbook wb = new Workbook(app, Path.GetFileName(path), path);
            Worksheet ws = null;
            string activeSheet = null, activeSel = null;
            int lineNo = 0;
            foreach (string raw in File.ReadAllLines(path))
            {
                lineNo++;
                string line = raw.TrimEnd('\r');
                if (line.Trim() == "" || line.StartsWith("#")) continue;
                string[] f = line.Split('\t').Select(Unesc).ToArray();
                Func<string, Cell> cellAt = a =>
                {
                    int r, c;
                    if (ws == null || !A1.TryCell(a, out r, out c)) throw new FormatException(path + "(" + lineNo + "): bad cell '" + a + "'.");
                    return ws.Get(r, c, true);
                };
                switch (f[0])
                {
                    case "sheet": ws = wb.AddSheet(f[1]); break;
                    case "format": cellAt(f[1]).NumberFormat = f[2]; break;
                    case "comment": cellAt(f[1]).Comment = f[2]; break;
                    case "name":
                        {
                            int bang = f[1].LastIndexOf('!');
                            Worksheet sheet = null;
                            string shortName = f[1];
                            if (bang > 0)
                            {
                                string book, sh, rest;
                                A1.SplitPrefix(f[1], out book, out sh, out rest);
                                sheet = wb.FindSheet(sh);
                                shortName = rest;
                            }
                            DefinedName n = new DefinedName(wb, sheet, shortName) { RefersTo = f[2] };
                            if (f.Length > 3) n.Visible = f[3] != "hidden";
                            wb.NameList.Add(n);
                            break;
                        }
                    case "active": activeSheet = f[1]; activeSel = f.Length > 2 ? f[2] : null; break;
                    default: Range.Enter(cellAt(f[0]), f.Length > 1 ? f[1] : ""); break;
                }
            }
            if (wb.SheetList.Count == 0) wb.AddSheet("Sheet1");
            if (activeSheet != null && wb.FindSheet(activeSheet) != null)
            {
                Worksheet a = wb.FindSheet(activeSheet);
                wb.Active = a;
                if (activeSel != null) { Range r = app.Resolve(activeSel, a); if (r != null) { a.SelectionRange = r; a.Active = r.At(1, null); } }
            }
            return wb;
        }

        internal static void Save(Workbook wb, string path)
        {
            List<string> lines = new List<string>();
            foreach (Worksheet ws in wb.SheetList)
            {
                lines.Add("sheet\t" + Esc(ws.Name));
                foreach (Cell c in ws.CellMap.Values.OrderBy(x => x.Row).ThenBy(x => x.Col))
                {
                    string a = A1.ColumnName(c.Col) + c.Row;
                    if (c.Formula != null) lines.Add(a + "\t" + Esc(c.Formula));
                    else if (c.Value is double) lines.Add(a + "\t" + ((double)c.Value).ToString("R", CultureInfo.InvariantCulture));
                    else if (c.Value is bool) lines.Add(a + "\t" + ((bool)c.Value ? "TRUE" : "FALSE"));
                    else if (c.Value != null) lines.Add(a + "\t'" + Esc(Convert.ToString(c.Value, CultureInfo.InvariantCulture)));
                    if (c.NumberFormat != "General") lines.Add("format\t" + a + "\t" + Esc(c.NumberFormat));
                    if (c.Comment != null) lines.Add("comment\t" + a + "\t" + Esc(c.Comment));
                }
            }
            foreach (DefinedName n in wb.NameList)
                lines.Add("name\t" + Esc(n.Name) + "\t" + Esc(n.RefersTo ?? "") + (n.Visible ? "" : "\thidden"));
            // Only the active sheet's selection is written here, unlike the spreadsheet, which
            // keeps a selection for every sheet.
            if (wb.Active != null)
                lines.Add("active\t" + Esc(wb.Active.Name) + "\t" + Esc(wb.Active.Selection.Addr(false, false, false, false)));
            File.WriteAllLines(path, lines);
        }
    }
}
