// Stands in for the spreadsheet application's cell addressing: A1 addresses with or without '$', ranges,
// several areas separated by commas, sheet and workbook prefixes ('[Book]Sheet'!$A$1), as the add-in writes them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace ExcelStandIn
{
    /// <summary>A rectangle of cells, 1-based, inclusive.</summary>
    internal struct Area
    {
        internal int R1, C1, R2, C2;
        internal Area(int r1, int c1, int r2, int c2)
        {
            R1 = Math.Min(r1, r2); C1 = Math.Min(c1, c2); R2 = Math.Max(r1, r2); C2 = Math.Max(c1, c2);
        }
        internal int Rows { get { return R2 - R1 + 1; } }
        internal int Columns { get { return C2 - C1 + 1; } }
        internal long Count { get { return (long)Rows * Columns; } }
        internal bool Contains(int r, int c) { return r >= R1 && r <= R2 && c >= C1 && c <= C2; }
    }

    internal static class A1
    {
        internal const int MaxRows = 1048576, MaxColumns = 16384;

        internal static string ColumnName(int col)
        {
            string s = "";
            while (col > 0) { int m = (col - 1) % 26; s = (char)('A' + m) + s; col = (col - 1) / 26; }
            return s;
        }

        internal static int ColumnIndex(string letters)
        {
            int c = 0;
            foreach (char ch in letters.ToUpperInvariant()) c = c * 26 + (ch - 'A' + 1);
            return c;
        }

        static readonly Regex CellRx = new Regex(@"^\$?([A-Za-z]{1,3})\$?([0-9]{1,7})$");
        static readonly Regex ColsRx = new Regex(@"^\$?([A-Za-z]{1,3}):\$?([A-Za-z]{1,3})$");
        static readonly Regex RowsRx = new Regex(@"^\$?([0-9]{1,7}):\$?([0-9]{1,7})$");

        /// <summary>One cell address such as A1 or $B$7; false for anything else.</summary>
        internal static bool TryCell(string s, out int row, out int col)
        {
            row = col = 0;
            Match m = CellRx.Match(s.Trim());
            if (!m.Success) return false;
            col = ColumnIndex(m.Groups[1].Value);
            row = int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
            return row >= 1 && row <= MaxRows && col >= 1 && col <= MaxColumns;
        }

        /// <summary>A1, A1:B2, A:B or 1:3 without any sheet prefix.</summary>
        internal static bool TryArea(string s, out Area a)
        {
            a = default(Area);
            s = s.Trim();
            int r1, c1, r2, c2;
            int colon = s.IndexOf(':');
            if (colon < 0)
            {
                if (!TryCell(s, out r1, out c1)) return false;
                a = new Area(r1, c1, r1, c1);
                return true;
            }
            if (TryCell(s.Substring(0, colon), out r1, out c1) && TryCell(s.Substring(colon + 1), out r2, out c2))
            {
                a = new Area(r1, c1, r2, c2);
                return true;
            }
            Match m = ColsRx.Match(s);
            // The column letters are not checked against MaxColumns here, so ZZZ (column 18278) is
            // accepted. The row numbers are not checked against 1 and MaxRows either, so "0:5" is
            // accepted. Excel rejects both.
            if (m.Success) { a = new Area(1, ColumnIndex(m.Groups[1].Value), MaxRows, ColumnIndex(m.Groups[2].Value)); return true; }
            m = RowsRx.Match(s);
            if (m.Success) { a = new Area(int.Parse(m.Groups[1].Value), 1, int.Parse(m.Groups[2].Value), MaxColumns); return true; }
            return false;
        }

        /// <summary>Address of an area, each part absolute or not.</summary>
        internal static string Address(Area a, bool rowAbs, bool colAbs)
        {
            string cs = colAbs ? "$" : "", rs = rowAbs ? "$" : "";
            string first = cs + ColumnName(a.C1) + rs + a.R1;
            if (a.R1 == a.R2 && a.C1 == a.C2) return first;
            // A whole-sheet area also meets this test and comes out as "A:XFD", whereas Excel
            // writes "$1:$1048576".
            if (a.R1 == 1 && a.R2 == MaxRows) return cs + ColumnName(a.C1) + ":" + cs + ColumnName(a.C2);
            if (a.C1 == 1 && a.C2 == MaxColumns) return rs + a.R1 + ":" + rs + a.R2;
            return first + ":" + cs + ColumnName(a.C2) + rs + a.R2;
        }

        /// <summary>Sheet (and workbook) prefix: Sheet1!, 'My Sheet'!, [Book.rsw]Sheet1!, quoted when a name holds
        /// characters other than letters, digits, '_' and '.'.</summary>
        internal static string Prefix(string book, string sheet)
        {
            string p = (book != null ? "[" + book + "]" : "") + sheet;
            if (Regex.IsMatch((book ?? "") + sheet, @"[^A-Za-z0-9_.]") || Regex.IsMatch(sheet, @"^[0-9]|^[A-Za-z]{1,3}[0-9]+$"))
                p = "'" + p.Replace("'", "''") + "'";
            return p + "!";
        }

        /// <summary>Splits text at top-level commas (not inside quotes, brackets or parentheses).</summary>
        internal static List<string> SplitTop(string s, char sep)
        {
            List<string> parts = new List<string>();
            int depth = 0; bool q = false, dq = false; int start = 0;
            for (int i = 0; i < s.Length; i++)
            {
                char ch = s[i];
                if (ch == '\'' && !dq) q = !q;
                else if (ch == '"' && !q) dq = !dq;
                else if (!q && !dq && (ch == '(' || ch == '{' || ch == '[')) depth++;
                else if (!q && !dq && (ch == ')' || ch == '}' || ch == ']')) depth--;
                else if (!q && !dq && depth == 0 && ch == sep) { parts.Add(s.Substring(start, i - start)); start = i + 1; }
            }
            parts.Add(s.Substring(start));
            return parts;
        }

        /// <summary>Splits "'[Book]Sheet'!A1" into book ("Book" or null), sheet (or null) and the rest.</summary>
        internal static void SplitPrefix(string s, out string book, out string sheet, out string rest)
        {
            book = sheet = null;
            s = s.Trim();
            int bang = -1;
            if (s.StartsWith("'"))
            {
                int i = 1;
                StringBuilder sb = new StringBuilder();
                while (i < s.Length)
                {
                    if (s[i] == '\'' && i + 1 < s.Length && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; }
                    if (s[i] == '\'') break;
                    sb.Append(s[i]); i++;
                }
                if (i + 1 < s.Length && s[i + 1] == '!') { sheet = sb.ToString(); bang = i + 1; }
            }
            else
            {
                int b = s.LastIndexOf('!');
                if (b > 0 && s.IndexOf('"') < 0) { sheet = s.Substring(0, b); bang = b; }
            }
            rest = bang >= 0 ? s.Substring(bang + 1) : s;
            if (sheet != null && sheet.StartsWith("["))
            {
                int close = sheet.IndexOf(']');
                if (close > 0) { book = sheet.Substring(1, close - 1); sheet = sheet.Substring(close + 1); }
            }
        }
    }
}
