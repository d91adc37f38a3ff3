/*
 * Builds a JSON description of chosen cell ranges for the setup screen. Describe reads each
 * requested sheet once into a cached SheetData. On that first read it scans the sheet's formulas
 * for PsiInput references and picks a place for setup output. It then labels every cell of every
 * range with a defined name from NamesByKey, else with nearby text from NearbyLabel. All lookups
 * share the normalised "Sheet!A1" keys made by Key, so names, inputs and cells match however the
 * reference was written.
 */
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RiskSolver.InOutWeb
{
    /// <summary>
    /// Describe cells of the workbook for the setup of uncertain inputs: a label
    /// for each cell (a defined name, else nearby text) and its value, plus the
    /// cells that PsiInput(...) formulas already refer to.
    /// </summary>
    static class InputsWeb
    {
        const int LabelReach = 20;          // how far to look for a neighbouring label
        /// <summary>
        /// One worksheet's used range: its values and formulas in one bulk read
        /// each (reading cell-by-cell is what makes Excel interop slow), with
        /// convenience accessors returning null for empty or out-of-range cells.
        /// </summary>
        class SheetData
        {
            /// <summary>
            /// Values and Formulas have the same shape and are 1-based. Index [1,1] is the top-left
            /// cell of the used range, not A1.
            /// </summary>
            public object[,] Values;
            public object[,] Formulas;
            public int Row0;            // spreadsheet row of element [1,1]
            public int Col0;            // spreadsheet column of element [1,1]
            public int Rows;
            public int Cols;

            public SheetData(Worksheet wks)
            {
                // UsedRange need not start at A1, so its origin is kept in Row0/Col0 to turn sheet
                // coordinates into array indices.
                Range used = wks.UsedRange;
                Row0 = used.Row;
                Col0 = used.Column;
                Rows = used.Rows.Count;
                Cols = used.Columns.Count;
                Values = AsArray(used.Value2);
                Formulas = AsArray(used.Formula);
            }

            // A one-cell used range comes back as a bare value, not an array.
            static object[,] AsArray(object o)
            {
                if (o is object[,] a) return a;
                // The bounds start at 1, matching the 1-based arrays that interop returns for
                // multi-cell ranges, so Value indexes both cases the same way.
                a = (object[,])Array.CreateInstance(typeof(object), new[] { 1, 1 }, new[] { 1, 1 });
                a[1, 1] = o;
                return a;
            }

            // The cell at spreadsheet row r, column c - or null if empty/out of range.
            public object Value(int r, int c)
            {
                // This turns sheet coordinates into array indices. With a used range starting at
                // row 3, column 2, cell (5,4) becomes [3,3].
                r -= Row0 - 1;
                c -= Col0 - 1;
                if (r < 1 || c < 1 || r > Rows || c > Cols) return null;
                return Values[r, c];
            }

            // The trimmed text of the cell - or null if it holds no non-blank text.
            public string Text(int r, int c)
            {
                string strText = Value(r, c) as string;
                // Only string cells count. Numbers and booleans never become labels, however they
                // are formatted.
                return strText != null && strText.Trim() != "" ? strText.Trim() : null;
            }
        }

        static string Key(string strSheet, string strAddress)
        {
            // "$d$2" on sheet Model becomes "Model!D2". Absolute and relative forms of a
            // reference, in either case, map to the same key.
            return strSheet + "!" + strAddress.Replace("$", "").ToUpperInvariant();
        }

        // The nearest text to the left of the cell and the nearest text above it,
        // up to LabelReach cells away.  The label is the left text if it is right
        // beside the cell or there is nothing above, else the text above if there
        // is nothing to the left, else both joined: "left, up".
        // Labels longer than 60 characters are cut short.
        static string NearbyLabel(SheetData d, int r, int c, out string left, out string up)
        {
            left = null;
            up = null;
            int distanceLeft = 0;
            // The loop stops at the first text found, because left is then non-null. distanceLeft
            // records how far away it was, for the choice below.
            for (int offset = 1; offset <= LabelReach && c - offset >= 1 && left == null; offset++)
            {
                left = d.Text(r, c - offset);
                if (left != null) distanceLeft = offset;
            }
            for (int offset = 1; offset <= LabelReach && r - offset >= 1 && up == null; offset++)
                up = d.Text(r - offset, c);
            // Example: "Price" three columns left and "Q1" above gives "Price, Q1". "Price" right
            // beside the cell gives just "Price".
            string strLabel;
            if (left != null && (distanceLeft == 1 || up == null)) strLabel = left;  // one step left means a label column beside its rows
            else if (up != null && left == null) strLabel = up;                      // a heading over its column
            else if (up != null) strLabel = left + ", " + up;                        // both - and over a row, not beside one
            else strLabel = "";
            // 57 characters plus "..." keeps a shortened label at exactly 60.
            return strLabel.Length <= 60 ? strLabel : strLabel.Substring(0, 57) + "...";
        }

        static string ColumnAddress(int c)
        {
            string strAddress = "";
            // Column letters form a base-26 numbering with no zero digit. For 28: (27 % 26) = 1
            // gives 'B', then c = 27 / 26 = 1 gives 'A', so the result is "AB". Zero or less gives
            // "".
            for (; c > 0; c = (c - 1) / 26)
                strAddress = (char)('A' + (c - 1) % 26) + strAddress;
            return strAddress;
        }

        // The workbook's visible defined names that refer to a single area, by key.
        // Solver's own solver_* names and names starting with '_' are never inputs;
        // a name that can't be read is skipped.
        static Dictionary<string, string> NamesByKey(Workbook wkb)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            foreach (Name name in wkb.Names)
                try
                {
                    if (!name.Visible) continue;           // hidden = not named by the user
                    // RefersTo looks like "=Sheet!$A$1". A comma means several areas, so such
                    // names are dropped.
                    string strRef = name.RefersTo as string;
                    if (strRef == null || strRef.IndexOf(',') >= 0) continue; // one area
                    int i = strRef.LastIndexOf('!');
                    if (i < 0) continue;                    // no sheet reference
                    // Substring(1, ...) drops the leading '='. Quotes around the sheet name are
                    // stripped and doubled apostrophes undone, so the sheet part matches the plain
                    // sheet name used in keys.
                    string strSheet = strRef.Substring(1, i - 1).Trim('\'').Replace("''", "'");
                    string strName = name.Name;
                    int j = strName.LastIndexOf('!');
                    // A sheet-scoped name reads "Sheet!Name", and only the part after '!' is kept
                    // as the label.
                    if (j >= 0) strName = strName.Substring(j + 1);
                    if (strName.StartsWith("solver_", StringComparison.OrdinalIgnoreCase) || strName[0] == '_') continue;
                    string strKey = Key(strSheet, strRef.Substring(i + 1));
                    // When two names refer to the same area, the first one met in wkb.Names wins.
                    if (!dict.ContainsKey(strKey)) dict[strKey] = strName;
                }
                catch { }
            return dict;
        }

        /// <summary>
        /// Finds every PsiInput(ref) formula on the sheet and maps the referenced
        /// cell or range to the cell that holds the formula.  Returns the last row
        /// those references reach and the column of the formula that reaches it.
        /// </summary>
        static void FindInputs(Worksheet wks, SheetData d, JObject inputs,
            out int nLastRow, out int nCol)
        {
            nLastRow = 0;
            nCol = 0;
            // The whole formula array is scanned. Only the first PsiInput( in each cell is read.
            for (int r = 1; r <= d.Rows; r++)
                for (int c = 1; c <= d.Cols; c++)
                {
                    string strFormula = d.Formulas[r, c] as string;
                    int i = strFormula != null
                        ? strFormula.IndexOf("PsiInput(", StringComparison.OrdinalIgnoreCase) : -1;
                    if (i < 0) continue;
                    int j = strFormula.IndexOf(')', i);   // the body has no nested parens
                    if (j < 0) continue;
                    // The offset 9 is the length of "PsiInput(". What is left is the reference
                    // text between the parentheses.
                    string strRef = strFormula.Substring(i + 9, j - i - 9).Trim();
                    string strSheet = wks.Name;           // an unqualified ref is this sheet
                    int k = strRef.LastIndexOf('!');
                    if (k >= 0)
                    {
                        strSheet = strRef.Substring(0, k).Trim('\'').Replace("''", "'");
                        strRef = strRef.Substring(k + 1);
                    }
                    int nRow = d.Row0 + r - 1, nColNum = d.Col0 + c - 1;
                    // A later formula that refers to the same key overwrites the earlier entry, so
                    // each reference maps to one holding cell.
                    inputs[Key(strSheet, strRef)] = wks.Name + "!" + ColumnAddress(nColNum) + nRow;
                    string[] aRange = strRef.Split(':');
                    // The end row counts from the formula's own row, adding the height of the
                    // referenced range. A formula in row 5 referring to A10:A13 reaches row 8. A
                    // single cell reaches only row 5.
                    int nEnd = aRange.Length == 2
                        ? nRow + Math.Abs(RowOf(aRange[1]) - RowOf(aRange[0])) : nRow;
                    // Strict > means that on a tie the first formula in scan order keeps the
                    // column.
                    if (nEnd > nLastRow) { nLastRow = nEnd; nCol = nColNum; }
                }
        }

        // The row number of a cell reference: "$C$7" -> 7.
        static int RowOf(string strCell)
        {
            // "$C$7" loses '$' and its leading letters, leaving "7". Anything that won't parse
            // gives 0.
            return int.TryParse(strCell.Replace("$", "").TrimStart("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz".ToCharArray()),
                out int n) ? n : 0;
        }

        /// <summary>
        /// Given {"ranges":[{"worksheet":"Model","range":"D2:H12"}, ...]}, returns
        /// a label and value for every cell of those ranges, the PsiInput references
        /// found on their sheets, and where on each sheet the setup can be laid out.
        /// </summary>
        public static string Describe(string strJson)
        {
            try
            {
                JObject args = JObject.Parse(strJson);
                Workbook wkb = Global.Application.ActiveWorkbook;
                Dictionary<string, string> names = NamesByKey(wkb);
                Dictionary<string, SheetData> sheets = new Dictionary<string, SheetData>();
                JObject cells = new JObject();
                JObject inputs = new JObject();     // a PsiInput reference -> the cell that holds it
                JObject layout = new JObject();
                // A missing "ranges" array gives empty cells, inputs and sheets objects rather
                // than an error.
                foreach (JToken jRange in (JArray)args["ranges"] ?? new JArray())
                {
                    string strSheet = (string)jRange["worksheet"], strRef = (string)jRange["range"];
                    // An unknown sheet name fails here, and the catch below turns that into an
                    // error reply.
                    Worksheet wks = wkb.Worksheets[strSheet];
                    SheetData sd;
                    if (!sheets.TryGetValue(strSheet, out sd))
                    {
                        // Each sheet is read and scanned only once, so layout is fixed from its
                        // first use. Later ranges on the same sheet reuse the cache.
                        sd = sheets[strSheet] = new SheetData(wks);
                        FindInputs(wks, sd, inputs, out int nLastRow, out int nCol);
                        // With no PsiInput formulas, setup goes in row 1, two columns past the
                        // used range. For a used range B1:F10 that is 2 + 5 + 2 = 9, column I.
                        layout[strSheet] = nLastRow > 0
                            ? new JObject(new JProperty("col", (long)nCol), new JProperty("row", (long)nLastRow + 1))
                            : new JObject(new JProperty("col", (long)(sd.Col0 + sd.Cols + 2)),
                                          new JProperty("row", (long)1));
                    }
                    Range range = wks.Range[strRef];
                    string strKey = Key(strSheet, strRef);
                    // A name covering the whole requested range is stored under the range key. For
                    // a one-cell range, the cell entry below replaces it, still with the defined
                    // name as its label.
                    if (names.TryGetValue(strKey, out string strName))
                        cells[strKey] = new JObject(new JProperty("label", strName));
                    int r0 = range.Row, c0 = range.Column, nRows = range.Rows.Count, nCols = range.Columns.Count;
                    for (int r = r0; r < r0 + nRows; r++)
                        for (int c = c0; c < c0 + nCols; c++)
                        {
                            // Every cell of every range - a blank cell is still an
                            // input (a candidate), just one still to be filled in.
                            string strCellRef = Key(strSheet, ColumnAddress(c) + r);
                            // Cells outside the used range read as null, so they get a label but
                            // no "value".
                            object value = sd.Value(r, c);
                            string strNearby = NearbyLabel(sd, r, c, out string left, out string up);
                            JObject cell = new JObject(new JProperty("label",
                                names.TryGetValue(strCellRef, out string strDefined)
                                    ? strDefined : strNearby));
                            // left and up are the raw texts found nearby. They are set even when
                            // the label is a defined name.
                            if (left != null) cell["row"] = left;   // a key into the lookup, not the coordinates
                            if (up != null) cell["col"] = up;
                            // Only numbers, booleans and strings are copied. Any other kind of
                            // value Value2 returns is left out.
                            if (value is double || value is bool || value is string)
                                cell["value"] = JToken.FromObject(value);
                            cells[strCellRef] = cell;
                        }
                }
                // The reply is compact JSON with the cells, inputs and sheets objects at the top
                // level.
                return new JObject(new JProperty("cells", cells),
                    new JProperty("inputs", inputs), new JProperty("sheets", layout)).ToString(Formatting.None);
            }
            catch (Exception e)
            {
                // Any failure, from bad JSON to an interop error, comes back as {"error": ...}
                // instead of being thrown to the caller.
                return new JObject(new JProperty("error", Global.ErrorMessage(e))).ToString(Formatting.None);
            }
        }
    }
}
