/*
 * Serves JSON plot data for spreadsheet output cells that are calculated from an optimisation
 * model's decision variables. The public entry points Vars, Find, Generate and Close each take a
 * JSON argument string and return a JSON string, with failures reported as an "error" object
 * rather than thrown. A FunctionPlot is kept in _plot for one workbook and sheet, and a Probe of
 * the variables' current values and bounds is kept in _probe, keyed by workbook, sheet and
 * decision ranges. Both are reused across calls until "fresh" is passed, the key changes, or Close
 * runs. Find reads only the kept probe, so Vars must run first. Generate either moves all
 * variables together between two chosen points, or holds every variable at its current value while
 * one or two of them sweep.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RiskSolver.RSE;
namespace RiskSolver.InOutWeb
{
    // Plots of output cells against the decision variables, for the browser front end.
    internal static class VarPlotWeb
    {
        /// <summary>
        /// Generate rejects an output selection with more cells than this before any plot run.
        /// </summary>
        const int MaxCells = 5;
        /// <summary>
        /// Bounds at or beyond this magnitude count as free in Range, VarJson, Vars and Generate.
        /// RunProbe also treats a current value this large as a failed read.
        /// </summary>
        const double Infinity = 1e30;   // the "no bound" sentinel
        const int ListSize = 200;       // variable table rows sent by Vars, and Find's default limit

        /// <summary>
        /// Reused by GetProbe while its Key matches, and read directly by Find. Close and a rebuilt
        /// plot clear it.
        /// </summary>
        static Probe _probe;
        /// <summary>
        /// Built with KeepModel set and reused across calls. It is released only in Close, which
        /// NewPlot also calls before rebuilding.
        /// </summary>
        static FunctionPlot _plot;
        static string _plotKey;         // "workbook|sheet" that _plot was built for

        // One decision variable.
        class VarCell
        {
            /// <summary>
            /// Built from column letters and row number with no sheet name, which is why Find and
            /// BinaryBounds compare sheet-less addresses.
            /// </summary>
            internal string Address;    // $B$3
            internal string Label;      // the cell's defined name, else its address
            internal string Format;     // number format of the cell's area
            /// <summary>
            /// Zero when the cell held anything but a number, such as text, an error or nothing.
            /// </summary>
            internal double Value;      // the cell's value when it was read
        }

        // The decision variables as the plotting engine reports them, with their cells once those are read.
        class Probe
        {
            internal string Key;            // workbook, sheet and decision ranges the probe was taken with
            internal List<VarCell> Cells;   // decision variable cells, area by area
            /// <summary>
            /// The engine's arrays can differ in length from Cells and from each other, which
            /// EnsureCells checks.
            /// </summary>
            internal double[] Cur;           // each at its current value
            internal double[] Lo;            // each at its lower bound, +/-1E30 when free below
            internal double[] Hi;            // each at its upper bound, +/-1E30 when free above
            /// <summary>
            /// Set only by EnsureCells, and false until it runs.
            /// </summary>
            internal bool Matched;          // Cells[i].Value == Cur[i] for all i
            /// <summary>
            /// Always positive: the median of nonzero magnitudes, or 1 when every value is zero.
            /// </summary>
            internal double Typical;        // magnitude to use where there is no finite bound
        }

        /// <summary>
        /// Every entry point reports failure through this one-line object, so Error("x") returns
        /// {"error":"x"}.
        /// </summary>
        static string Error(string strMessage)
        {
            return new JObject(new JProperty("error", strMessage)).ToString(Formatting.None);
        }

        // The cell's absolute address, qualified by its quoted sheet name.
        static string SheetAddress(Range c)
        {
            // Quotes inside the sheet name are doubled, so sheet O'Hara gives 'O''Hara'!$B$3.
            // Generate uses this string as the key for data, labels and bounds.
            return "'" + c.Worksheet.Name.Replace("'", "''") + "'!" +
                c.Address[true, true, XlReferenceStyle.xlA1, false];
        }

        // "" is the selection. A "Sheet!$B$3" address, with or without a "[Book]" prefix, is looked up on that
        // sheet of the active workbook; anything else, or a sheet that isn't there, goes to the application.
        internal static Range Cells(string strCell)
        {
            // An empty string returns whatever is selected, which may not be a range of cells.
            if (strCell == "")
            {
                return Global.Application.Selection;
            }
            // The address is the part after the last "!". A "!" in the first position leaves nPos
            // at 0 and skips sheet lookup.
            int nPos = strCell.LastIndexOf('!');
            if (nPos > 0)
            {
                string strSheet = strCell.Substring(0, nPos);
                string strAddress = strCell.Substring(nPos + 1);
                // Strips the outer quotes and undoes doubled ones, so 'My ''Q'' Sheet' becomes My
                // 'Q' Sheet.
                if (strSheet.Length > 1 && strSheet[0] == '\'' && strSheet[strSheet.Length - 1] == '\'')
                {
                    strSheet = strSheet.Substring(1, strSheet.Length - 2).Replace("''", "'");
                }
                // Any "[Book]" or path prefix is dropped, so the sheet is always looked up in the
                // active workbook.
                int nBracket = strSheet.LastIndexOf(']');
                if (nBracket >= 0)
                {
                    strSheet = strSheet.Substring(nBracket + 1);
                }
                // A missing sheet or an unreadable address raises here and is swallowed.
                try
                {
                    Workbook book = Global.Application.ActiveWorkbook;
                    Worksheet sheet = book.Worksheets[strSheet];
                    return sheet.Range[strAddress];
                }
                catch
                {
                    // not this workbook: fall through to the local reference form
                }
            }
            // The whole original string goes to the application, so defined names and plain
            // addresses resolve here.
            return Global.Application.Range[strCell];
        }

        // The address of the first cell without a formula, or null when every cell has one.
        internal static string NoFormula(Range rng)
        {
            // Checks cell by cell, because HasFormula on a multi-cell range can be mixed.
            foreach (Range c in rng.Cells)
            {
                object vFormula = c.HasFormula;
                // A non-bool HasFormula counts as no formula.
                if (!(vFormula is bool) || !(bool)vFormula)
                {
                    // The returned address is relative and has no sheet, such as B3. Callers put
                    // it straight into their error message.
                    return c.Address[false, false, XlReferenceStyle.xlA1, false];
                }
            }
            // Also reached for a range with no cells.
            return null;
        }

        // The defined name for the cell, or null where there is none.
        static string Label(Range c)
        {
            try
            {
                // The absolute, external address is passed so the name lookup can tell the sheet.
                string strName = Global.ResourceLocator.GetRangeName(c.Address[true, true, XlReferenceStyle.xlA1, true]);
                // A result containing "$" is an address rather than a name, so it is treated like
                // no name at all.
                return string.IsNullOrEmpty(strName) || strName.IndexOf('$') >= 0 ? null : strName;
            }
            catch
            {
                // Any failure yields null, and callers fall back to the address.
                return null;
            }
        }

        // The number format, or "" where it is mixed or can't be read.
        static string Format(Range c)
        {
            try
            {
                object vFormat = c.NumberFormat;
                // A multi-cell area whose formats differ returns a non-string value, which becomes
                // "".
                return vFormat is string ? (string)vFormat : "";
            }
            catch
            {
                return "";
            }
        }

        // JSON number, with the non-finite cases as null.
        static JToken Num(double d)
        {
            // Non-finite values become null so the browser side always gets standard JSON numbers
            // or null.
            return !double.IsNaN(d) && !double.IsInfinity(d) ? new JValue(d) : JValue.CreateNull();
        }

        // The bound for the i-th of nCells output cells: a number, or a cell or range of one or nCells cells,
        // with or without a leading "=". Null when there is none.
        static double? Bound(string strRHS, int i, int nCells)
        {
            // Surrounding spaces and a leading "=" are removed, so " =$C$5 " becomes "$C$5".
            string strText = (strRHS ?? "").Trim().TrimStart('=');
            double d;
            if (strText == "")
            {
                return null;
            }
            // Parsed with the invariant culture, so "1.5" is a number under any locale and "1,5"
            // is not.
            if (double.TryParse(strText, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                return d;
            }
            try
            {
                Range rng = Cells(strText);
                int n = rng.Cells.Count;
                // A range that is neither one cell nor one cell per output gives no bound.
                if (n != 1 && n != nCells)
                {
                    return null;
                }
                // One cell is shared by all outputs. Otherwise output i reads cell i+1, so with
                // three outputs and three RHS cells, i=2 reads the third.
                object v = rng.Cells[n == 1 ? 1 : i + 1].Value2;
                // Only a finite number counts; text, blanks and errors give null.
                if (v is double && !double.IsNaN((double)v) && !double.IsInfinity((double)v))
                {
                    return (double)v;
                }
            }
            catch
            {
                // a name or address that doesn't resolve here
            }
            return null;
        }

        // The plot range for one variable: its bounds where they are finite. A free side goes out from the
        // variable by at least |x|, or by typical when x is zero.
        static void Range(double x, double lo, double hi, double typical, out double a, out double b)
        {
            // A side is free when its bound is at the sentinel magnitude or beyond.
            bool bLoFree = lo <= -Infinity;
            bool bHiFree = hi >= Infinity;
            // The margin for a free side. Typical is always positive, so a free side never gives a
            // zero-width range.
            double m = x != 0 ? Math.Abs(x) : typical;
            // With both sides free and x = -3, the margin is 3, giving a = -6 and b = 0. With x =
            // 0 and typical 2, the range is -2 to 2.
            if (bLoFree && bHiFree)
            {
                a = x - m;
                b = x + m;
            }
            else if (bLoFree)
            {
                // Clamping x to hi keeps a below hi even when x is already past it. With x = 4 and
                // hi = 10, f = 4 and a = 4 - max(6, 4) = -2.
                double f = Math.Min(x, hi);
                a = f - Math.Max(hi - f, m);
                b = hi;
            }
            else if (bHiFree)
            {
                // With lo = 0 and x = 4, f = 4 and b = 4 + max(4, 4) = 8. A variable below lo is
                // clamped to lo first.
                double f = Math.Max(x, lo);
                a = lo;
                b = f + Math.Max(f - lo, m);
            }
            else
            {
                a = lo;
                b = hi;
            }
        }

        /// <summary>
        /// Applies Range to the probe's i-th variable, using the probe's shared Typical.
        /// </summary>
        static void Range(Probe p, int i, out double a, out double b)
        {
            Range(p.Cur[i], p.Lo[i], p.Hi[i], p.Typical, out a, out b);
        }

        // The decision ranges flattened area by area, left to right then top to bottom within each, with
        // each cell's value.
        static List<VarCell> VarCells(FunctionPlot fp)
        {
            List<VarCell> lst = new List<VarCell>();
            string[] astrRanges = fp.VarRanges ?? new string[0];
            int nTotal = 0;
            List<Range> lstAreas = new List<Range>();
            // The first pass gathers areas and counts cells, so the label decision and list
            // capacity are known before any values are read.
            foreach (string strRange in astrRanges)
            {
                foreach (Range rng in Cells(strRange).Areas)
                {
                    lstAreas.Add(rng);
                    nTotal += rng.Cells.Count;
                }
            }
            // Above 500 cells, every Label is just the address.
            bool bLabels = nTotal <= 500;   // names are a second COM call per cell
            lst.Capacity = nTotal;
            foreach (Range rng in lstAreas)
            {
                object vValues = rng.Value2;
                // One format is read per area and shared by all its cells.
                string strFormat = Format(rng);
                int nRows = rng.Rows.Count;
                int nCols = rng.Columns.Count;
                int nRow0 = rng.Row;
                int nCol0 = rng.Column;
                // Column prefixes are built once per area and reused for every row.
                string[] astrCols = new string[nCols];
                for (int nCol = 0; nCol < nCols; nCol++)
                {
                    astrCols[nCol] = "$" + ColumnLetters(nCol0 + nCol) + "$";
                }
                // This order, row by row within each area, is what EnsureCells compares index by
                // index with the engine's arrays.
                for (int nRow = 1; nRow <= nRows; nRow++)
                {
                    for (int nCol = 1; nCol <= nCols; nCol++)
                    {
                        object vValue = vValues is object[,] ? ((object[,])vValues)[nRow, nCol] : vValues;
                        // For an area starting at C5, nRow = 2 and nCol = 1 give $C$6.
                        string strAddress = astrCols[nCol - 1] + (nRow0 + nRow - 1);
                        lst.Add(new VarCell
                        {
                            Address = strAddress,
                            Label = bLabels ? Label(rng.Cells[nRow, nCol]) ?? strAddress : strAddress,
                            Format = strFormat,
                            Value = vValue is double ? (double)vValue : 0,
                        });
                    }
                }
            }
            return lst;
        }

        // Column letters for a 1-based column number: A..Z, then AA and on.
        static string ColumnLetters(int nCol)
        {
            // Bijective base 26. For 28, (27 % 26) gives 'B', then nCol becomes 1 and gives 'A',
            // so the result is "AB". For 26 the result is "Z", and zero or negative gives "".
            string str = "";
            while (nCol > 0)
            {
                str = (char)('A' + (nCol - 1) % 26) + str;
                nCol = (nCol - 1) / 26;
            }
            return str;
        }

        // Variables under a binary constraint (relation 5 in the active sheet's Solver names) get bounds 0 and 1.
        static void BinaryBounds(Probe p, FunctionPlot fp)
        {
            // Case is ignored so that an address written as $b$3 still matches.
            HashSet<string> setBinary = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                Worksheet wks = Global.Application.ActiveSheet;
                // Reads a worksheet-level name's RefersTo without its "=", or null when the name
                // is missing.
                Func<string, string> Name = (strName) =>
                {
                    try
                    {
                        return ((string)wks.Names.Item(strName).RefersTo).TrimStart('=').Trim();
                    }
                    catch
                    {
                        return null;
                    }
                };
                int nNum;
                // A missing or unparsable count means no constraints are examined.
                int.TryParse(Name("solver_num") ?? "0", out nNum);
                for (int nConstraint = 1; nConstraint <= nNum; nConstraint++)
                {
                    string strLHS = Name("solver_lhs" + nConstraint);
                    // Only an exact "5" relation with a left-hand side is used.
                    if (Name("solver_rel" + nConstraint) != "5" || string.IsNullOrEmpty(strLHS))
                    {
                        continue;
                    }
                    // A left-hand side may span several areas, and every cell in each area is
                    // added.
                    foreach (Range r in Cells(strLHS).Areas)
                    {
                        for (int nRow = 0; nRow < r.Rows.Count; nRow++)
                        {
                            for (int nCol = 0; nCol < r.Columns.Count; nCol++)
                            {
                                setBinary.Add("$" + ColumnLetters(r.Column + nCol) + "$" + (r.Row + nRow));
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any failure while reading constraints discards them all and leaves the engine's
                // bounds unchanged.
                return;
            }
            if (setBinary.Count == 0)
            {
                return;
            }
            // n walks the decision cells in the same order as VarCells, so it is the variable's
            // index in Lo and Hi.
            int n = 0;
            foreach (string strRange in fp.VarRanges ?? new string[0])
            {
                foreach (Range r in Cells(strRange).Areas)
                {
                    for (int nRow = 0; nRow < r.Rows.Count; nRow++)
                    {
                        for (int nCol = 0; nCol < r.Columns.Count; nCol++, n++)
                        {
                            // The length checks skip cells that the engine's arrays don't cover.
                            if (n < p.Lo.Length && n < p.Hi.Length &&
                                setBinary.Contains("$" + ColumnLetters(r.Column + nCol) + "$" + (r.Row + nRow)))
                            {
                                p.Lo[n] = 0;
                                p.Hi[n] = 1;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Plot failures are swallowed, and RunProbe judges the run by the arrays it left.
        /// </summary>
        static void TryPlot(FunctionPlot fp)
        {
            try
            {
                fp.Plot();
            }
            catch
            {
                // what the run left behind is checked by the caller
            }
        }

        // Reads the decision variables at their current values, then at their lower and upper bounds, with
        // two runs that evaluate nothing, and puts the plot's settings back afterwards.
        static Probe RunProbe(FunctionPlot fp, Range cell, string strKey)
        {
            Probe p = new Probe();
            p.Key = strKey;
            // The caller's settings are saved so they can be restored after the two probe runs.
            int nPoints = fp.PointsCount;
            PlotVariable varA = fp.A;
            PlotVariable varB = fp.B;
            fp.OptFunction = cell;
            // Two points is the least the run takes, and no function values are needed.
            fp.PointsCount = 2;
            fp.NoEval = true;       // variables only
            fp.A = PlotVariable.Current;
            fp.B = PlotVariable.Current;
            TryPlot(fp);
            // After the run with both ends at Current, VarLower is taken as the current values.
            p.Cur = fp.VarLower ?? new double[0];
            fp.A = PlotVariable.LowerBound;
            fp.B = PlotVariable.UpperBound;
            TryPlot(fp);
            // The second run puts A at the lower bounds and B at the upper bounds.
            p.Lo = fp.VarLower ?? new double[0];
            p.Hi = fp.VarUpper ?? new double[0];
            // Settings are restored before any check can throw, so later Generate runs evaluate
            // with the caller's point count and ends.
            fp.NoEval = false;
            fp.PointsCount = nPoints;
            fp.A = varA;
            fp.B = varB;

            // Binary constraints override whatever bounds the engine reported.
            BinaryBounds(p, fp);

            // No variables, or any current value at the sentinel, means the variables could not be
            // read.
            if (p.Cur.Length == 0 || p.Cur.Any(v => Math.Abs(v) >= Infinity))
            {
                string strError = "";
                try
                {
                    strError = fp.PlotError;
                }
                catch
                {
                    // no error text to report
                }
                // The engine's own error text is preferred when it has one.
                throw new Exception(string.IsNullOrEmpty(strError)
                    ? "The decision variables could not be read for the plot."
                    : strError);
            }

            // Scale for the bound-free variables: the median magnitude of the nonzero current values.
            double[] ax = p.Cur.Where(v => v != 0).Select(v => Math.Abs(v)).OrderBy(v => v).ToArray();
            // Current values 0, -4, 1 and 9 give sorted magnitudes [1, 4, 9], and index 3/2 = 1
            // picks 4. For an even count, the upper of the two middle values is taken.
            p.Typical = ax.Length > 0 ? ax[ax.Length / 2] : 1;
            return p;
        }

        // Reads the cells once per probe and checks that they line up with the engine's values.
        static void EnsureCells(Probe p, FunctionPlot fp)
        {
            // Cells are cached on the probe, and a new probe starts with null Cells, so they are
            // read once per probe.
            if (p.Cells != null)
            {
                return;
            }
            p.Cells = VarCells(fp);
            // Every array must have as many entries as there are cells before values are compared.
            p.Matched = p.Cells.Count == p.Cur.Length && p.Lo.Length == p.Cur.Length && p.Hi.Length == p.Cur.Length;
            for (int i = 0; p.Matched && i < p.Cur.Length; i++)
            {
                // Relative tolerance: a current value of 5000 allows a difference up to 5e-6, and
                // 0.2 allows 1e-9.
                if (Math.Abs(p.Cur[i] - p.Cells[i].Value) > 1e-9 * Math.Max(1, Math.Abs(p.Cur[i])))
                {
                    p.Matched = false;
                }
            }
        }

        static string ProbeKey(FunctionPlot fp, Range rng)
        {
            Worksheet wks = rng.Worksheet;
            // Parent is the workbook. Including the decision ranges means a changed model forces a
            // new probe.
            return wks.Parent.Name + "|" + wks.Name + "|" + string.Join(";", fp.VarRanges ?? new string[0]);
        }

        static Probe GetProbe(FunctionPlot fp, Range rng, bool bFresh)
        {
            string strKey = ProbeKey(fp, rng);
            // Otherwise the stored probe is returned as it is, even if cell values have changed
            // since it was taken.
            if (bFresh || _probe == null || _probe.Key != strKey)
            {
                // Only the top-left output cell is used as the function for the probe runs.
                _probe = RunProbe(fp, rng.Cells[1, 1], strKey);
            }
            return _probe;
        }

        // One row of the variable table, with the plot range Range gives the variable.
        static JObject VarJson(Probe p, int i)
        {
            // The JSON keeps the bounds and the plot range separate. A free lower bound gives
            // "lo": null and "loFree": true, while "a" still holds the range Range computed.
            double a, b;
            Range(p, i, out a, out b);
            // Reads Cells, so EnsureCells must have run on this probe.
            VarCell c = p.Cells[i];
            return new JObject(
                new JProperty("i", i),
                new JProperty("addr", c.Address),
                new JProperty("label", c.Label),
                new JProperty("value", Num(p.Cur[i])),
                new JProperty("lo", p.Lo[i] <= -Infinity ? JValue.CreateNull() : Num(p.Lo[i])),
                new JProperty("hi", p.Hi[i] >= Infinity ? JValue.CreateNull() : Num(p.Hi[i])),
                new JProperty("a", Num(a)),
                new JProperty("b", Num(b)),
                new JProperty("loFree", p.Lo[i] <= -Infinity),
                new JProperty("hiFree", p.Hi[i] >= Infinity),
                new JProperty("fmt", c.Format));
        }

        // Releases the kept model and forgets the plot and the probe.
        public static string Close()
        {
            // Each release step is guarded separately, so Dispose still runs when ReleaseModel
            // throws.
            if (_plot != null)
            {
                try
                {
                    _plot.ReleaseModel();
                }
                catch
                {
                    // already released
                }
                try
                {
                    _plot.Dispose();
                }
                catch
                {
                    // nothing left to dispose
                }
            }
            // The fields are cleared even when no plot was kept, and the result is always an empty
            // JSON object.
            _plot = null;
            _plotKey = null;
            _probe = null;
            return "{}";
        }

        // One plot run with cell as the function: the first group's values, or null when there is none.
        static double[] Run(FunctionPlot fp, Range cell)
        {
            // Plot is not wrapped here, so its exceptions reach Generate's handler, which prefers
            // the engine's PlotError text.
            fp.OptFunction = cell;
            fp.Plot();
            // Only the first group's values are used.
            return fp.Groups.Count > 0 ? fp.Groups[0].Array : null;
        }

        // The variable table. { cell, fresh }, where cell is the output formula and fresh discards the kept
        // plot and probe.
        public static string Vars(string strJson)
        {
            FunctionPlot fp = null;
            try
            {
                // A null or empty argument string is treated as "{}".
                JObject args = JObject.Parse(string.IsNullOrEmpty(strJson) ? "{}" : strJson);
                // A leading "=" is stripped. A missing cell becomes "", which means the selection.
                Range rng = Cells(((string)args["cell"] ?? "").TrimStart('='));
                string strEmpty = NoFormula(rng);
                if (strEmpty != null)
                {
                    return Error(strEmpty + " has no formula, so it doesn't change with the decision variables. Plot a cell that is calculated from them, such as the objective.");
                }
                // fresh rebuilds both the kept plot and the probe.
                bool bFresh = (bool?)args["fresh"] ?? false;
                // Relation 0 makes NewPlot use relation 2 against "0".
                fp = NewPlot(rng, 0, "", bFresh);
                Probe p = GetProbe(fp, rng, bFresh);
                EnsureCells(p, fp);
                JArray vars = new JArray();
                // total reports every variable, while at most ListSize rows are sent, so 350
                // variables give 200 rows and total 350.
                int nShown = Math.Min(p.Cur.Length, p.Cells.Count);
                for (int i = 0; i < nShown && i < ListSize; i++)
                {
                    vars.Add(VarJson(p, i));
                }
                // Free variables are counted over all of them, not only the rows sent.
                int nFree = Enumerable.Range(0, p.Cur.Length).Count(i => p.Lo[i] <= -Infinity || p.Hi[i] >= Infinity);
                return new JObject(
                    new JProperty("vars", vars),
                    new JProperty("total", nShown),
                    new JProperty("matched", p.Matched),
                    new JProperty("free", nFree)).ToString(Formatting.None);
            }
            catch (Exception ex)
            {
                return Error(Global.GetLastError(ex));
            }
        }

        // Searches the variables of the last probe by address or label. { query, limit }
        public static string Find(string strJson)
        {
            try
            {
                JObject args = JObject.Parse(string.IsNullOrEmpty(strJson) ? "{}" : strJson);
                // The query is trimmed down to an address, so "Sheet1!$B$3 = 12" becomes
                // "Sheet1!$B$3", then "$B$3", then "B3".
                string strQuery = (string)args["query"] ?? "";
                int nPos = strQuery.IndexOf(" = ");
                if (nPos >= 0)
                {
                    strQuery = strQuery.Substring(0, nPos);
                }
                nPos = strQuery.LastIndexOf('!');
                if (nPos >= 0)
                {
                    strQuery = strQuery.Substring(nPos + 1);
                }
                strQuery = strQuery.Replace("$", "").Trim();
                // Clamped to 1 through 1000 with a default of 200, so a limit of 0 becomes 1.
                int nLimit = Math.Max(1, Math.Min(1000, (int?)args["limit"] ?? ListSize));
                // Uses the stored probe without probing again, so Vars must already have read its
                // cells.
                Probe p = _probe;
                if (p == null || p.Cells == null)
                {
                    return Error("Read the decision variables first.");
                }
                JArray vars = new JArray();
                int nShown = Math.Min(p.Cur.Length, p.Cells.Count);
                int nTotal = 0;
                for (int i = 0; i < nShown; i++)
                {
                    VarCell c = p.Cells[i];
                    // An empty query matches everything. Otherwise a case-insensitive substring of
                    // the address without "$", or of the label, must match.
                    if (strQuery != "" &&
                        c.Address.Replace("$", "").IndexOf(strQuery, StringComparison.OrdinalIgnoreCase) < 0 &&
                        (c.Label == null || c.Label.IndexOf(strQuery, StringComparison.OrdinalIgnoreCase) < 0))
                    {
                        continue;
                    }
                    // total counts every match, while only the first nLimit are sent.
                    if (nTotal++ < nLimit)
                    {
                        vars.Add(VarJson(p, i));
                    }
                }
                return new JObject(
                    new JProperty("vars", vars),
                    new JProperty("total", nTotal),
                    new JProperty("query", (string)args["query"] ?? "")).ToString(Formatting.None);
            }
            catch (Exception ex)
            {
                return Error(Global.GetLastError(ex));
            }
        }

        // The kept plot for the output's sheet, built again when fresh or when the sheet changes, and set to
        // the output cells with relation nRel and right hand side strRHS, or relation 2 against "0" when nRel is 0.
        static FunctionPlot NewPlot(Range rng, int nRel, string strRHS, bool bFresh)
        {
            Worksheet wks = rng.Worksheet;
            // The plot is kept per workbook and sheet only. Decision ranges are part of the probe
            // key, not this one.
            string strKey = wks.Parent.Name + "|" + wks.Name;
            if (bFresh || _plot == null || _plotKey != strKey)
            {
                // Close also clears the probe, so the next GetProbe takes a new one.
                Close();
                _plot = new FunctionPlot();
                _plot.Init(wks);
                _plot.KeepModel = true;
                _plotKey = strKey;
            }
            FunctionPlot o = _plot;
            // The output range's absolute address becomes the plot's left-hand side.
            o.LHS = rng.Address[true, true, XlReferenceStyle.xlA1, false];
            // For example, nRel 0 with any strRHS sets relation 2 and right-hand side "0".
            o.Relation = nRel > 0 ? nRel : 2;
            o.RHS = nRel > 0 ? strRHS : "0";
            return o;
        }

        /// <summary>
        /// Builds the chart JSON. Mode "all" moves every variable between pointA and pointB. Modes
        /// "one" and "two" sweep the variables listed in "vars", optionally over "ranges".
        /// </summary>
        public static string Generate(string strJson)
        {
            FunctionPlot fp = null;
            try
            {
                JObject args = JObject.Parse(string.IsNullOrEmpty(strJson) ? "{}" : strJson);
                string strOutput = (string)args["cell"] ?? "";
                string strMode = (string)args["mode"] ?? "all";
                // The defaults 0 and 1 run each variable from the low end of its range to the high
                // end.
                int nPointA = (int?)args["pointA"] ?? 0, nPointB = (int?)args["pointB"] ?? 1;
                // Clamped to 2 through 100, so 1 becomes 2 and 500 becomes 100. At least two
                // points keeps the nPoints - 1 divisor below nonzero.
                int nPoints = Math.Max(2, Math.Min(100, (int?)args["numPoints"] ?? 20));
                int nRel = (int?)args["rel"] ?? 0;
                string strRHS = (string)args["rhs"] ?? "";
                bool bFresh = (bool?)args["fresh"] ?? false;

                Range rng = Cells(strOutput);
                // Checked before formulas, so an oversized selection is never scanned.
                if (rng.Cells.Count > MaxCells)
                {
                    return Error("Please select no more than " + MaxCells + " cells to be plotted.");
                }
                string strEmpty = NoFormula(rng);
                if (strEmpty != null)
                {
                    return Error(strEmpty + " has no formula, so it doesn't change with the decision variables. Plot a cell that is calculated from them, such as the objective.");
                }
                // The plot must exist before GetProbe, which reads its decision ranges.
                fp = NewPlot(rng, nRel, strRHS, bFresh);
                // Set before any probe, so RunProbe saves and restores this count.
                fp.PointsCount = nPoints;
                JObject v = new JObject();
                JObject data = new JObject(), labels = new JObject(), bounds = new JObject();
                JArray formats = new JArray();

                if (strMode == "one" || strMode == "two")
                {
                    // Every variable stays at its current value except the ones being plotted, which sweep
                    // their ranges.
                    Probe p = GetProbe(fp, rng, bFresh);
                    EnsureCells(p, fp);
                    // Sweeping single variables relies on cell i and engine index i being the same
                    // variable.
                    if (!p.Matched)
                    {
                        return Error("The decision variables couldn't be matched to the plotting engine's for this model, so they can't be plotted one or two at a time. Plot them all together instead.");
                    }
                    // Each entry of "vars" is cast to an int index.
                    int[] anIndex = ((JArray)args["vars"] ?? new JArray()).Select(t => (int)t).ToArray();
                    int nDims = strMode == "one" ? 1 : 2;
                    // Only the first one or two indices are checked against the variable count,
                    // and two-variable mode needs distinct indices.
                    if (anIndex.Length < nDims || anIndex.Take(nDims).Any(i => i < 0 || i >= p.Cur.Length) ||
                        (nDims == 2 && anIndex[0] == anIndex[1]))
                    {
                        return Error(nDims == 1
                            ? "Choose the decision variable to plot against."
                            : "Choose two different decision variables to plot against.");
                    }
                    double[] ax = new double[2], bx = new double[2];
                    JArray ranges = (JArray)args["ranges"] ?? new JArray();
                    for (int nVar = 0; nVar < nDims; nVar++)
                    {
                        // The default range comes from Range. A "ranges" pair with both ends
                        // non-null replaces it, so [[0,10],null] overrides only x.
                        Range(p, anIndex[nVar], out ax[nVar], out bx[nVar]);
                        JArray pair = nVar < ranges.Count ? ranges[nVar] as JArray : null;
                        if (pair != null && pair.Count == 2 && pair[0].Type != JTokenType.Null &&
                            pair[1].Type != JTokenType.Null)
                        {
                            ax[nVar] = (double)pair[0];
                            bx[nVar] = (double)pair[1];
                        }
                    }
                    // A copy is passed, so the probe's own array is not handed to the engine.
                    double[] ax0 = (double[])p.Cur.Clone();
                    // Equal lower and upper values pin every variable at its current value.
                    fp.SetVarRanges(ax0, ax0);          // every variable at its current value...
                    fp.A = PlotVariable.Given;          // ...with only the ones being plotted moved
                    fp.B = PlotVariable.Given;
                    // Only x is given a range here. In mode "one" the y variable stays pinned.
                    fp.SetVarRange(anIndex[0], ax[0], bx[0]);
                    JObject xVar = VarJson(p, anIndex[0]);
                    // The row reports the range actually swept, which may come from the caller's
                    // override.
                    xVar["a"] = ax[0];
                    xVar["b"] = bx[0];
                    v["xVar"] = xVar;

                    if (strMode == "one")
                    {
                        // Each output cell in turn against the x variable.
                        int nCells = rng.Cells.Count, nCell = 0;
                        // Each output cell gets its own run, and nCell is its position for Bound.
                        foreach (Range cell in rng.Cells)
                        {
                            double[] results = Run(fp, cell);
                            JArray arr = new JArray();
                            // Results beyond nPoints are ignored.
                            for (int i = 0; results != null && i < nPoints && i < results.Length; i++)
                            {
                                if (!double.IsNaN(results[i]) && !double.IsInfinity(results[i]))
                                {
                                    // Evenly spaced x values: ax 0, bx 10 and 5 points give 0,
                                    // 2.5, 5, 7.5 and 10. A non-finite result drops both its x and
                                    // y, so the series can be shorter.
                                    arr.Add(new JObject(new JProperty("x", ax[0] + (bx[0] - ax[0]) * i / (nPoints - 1)),
                                                        new JProperty("y", results[i])));
                                }
                            }
                            AddCell(cell, arr, nRel, strRHS, nCell++, nCells, data, labels, bounds, formats);
                        }
                        v["data"] = data;
                        v["number_formats"] = new JArray(formats);
                        v["labels"] = labels;
                        v["bounds"] = bounds;
                        return v.ToString(Formatting.None);
                    }

                    // Clamped to 2 through 50, and it defaults to nPoints, which is then capped at
                    // 50.
                    int nPointsY = Math.Max(2, Math.Min(50, (int?)args["points2"] ?? nPoints));
                    // Only the focus cell, clamped to the selection, is plotted as a grid.
                    // Range.Cells is 1-based, so index nFocus + 1 is used.
                    int nFocus = Math.Max(0, Math.Min(rng.Cells.Count - 1, (int?)args["focus"] ?? 0));
                    Range cellA = rng.Cells[nFocus + 1];
                    JArray x = new JArray(), xy = new JArray(), z = new JArray();
                    for (int i = 0; i < nPoints; i++)
                    {
                        x.Add(ax[0] + (bx[0] - ax[0]) * i / (nPoints - 1));
                    }
                    // One run per y value, with the y variable pinned there while the x variable sweeps.
                    double[][] columns = new double[nPointsY][];
                    for (int col = 0; col < nPointsY; col++)
                    {
                        // y values are evenly spaced between ax[1] and bx[1], in the same way as
                        // x.
                        double nY = ax[1] + (bx[1] - ax[1]) * col / (nPointsY - 1);
                        xy.Add(nY);
                        // Equal ends pin the y variable while x sweeps the range set above.
                        fp.SetVarRange(anIndex[1], nY, nY);
                        // This takes nPointsY runs of nPoints points each, for example 20 runs for
                        // a 20 by 20 grid. A failed run gives an empty column.
                        columns[col] = Run(fp, cellA) ?? new double[0];
                    }
                    // z is built one row per x index: z[k][l] is the value at x[k] and y[l], with
                    // null where a column is short or the value is non-finite.
                    for (int k = 0; k < nPoints; k++)
                    {
                        z.Add(new JArray(Enumerable.Range(0, nPointsY)
                            .Select(l => k < columns[l].Length ? Num(columns[l][k]) : JValue.CreateNull())));
                    }
                    JObject yVar = VarJson(p, anIndex[1]);
                    yVar["a"] = ax[1];
                    yVar["b"] = bx[1];
                    v["yVar"] = yVar;
                    v["grid"] = new JObject(
                        new JProperty("cell", SheetAddress(cellA)),
                        new JProperty("label", Label(cellA) ?? SheetAddress(cellA)),
                        new JProperty("fmt", Format(cellA)),
                        new JProperty("x", x),
                        new JProperty("y", xy),
                        new JProperty("z", z));
                    return v.ToString(Formatting.None);
                }

                // Stays 0 when both ends are the current value, or when the settings go to the
                // engine unchanged.
                int nFree = 0;
                // Point settings up to 4 are worked out here per variable: 0 the low end of its range, 1 the
                // high end, 2 the middle, 3 its current value, anything else a random point in the range.
                // Higher settings go to the engine as they are.
                if (nPointA <= 4 && nPointB <= 4)
                {
                    // Mode "all" needs only the probe's arrays, not its cells.
                    Probe p = GetProbe(fp, rng, bFresh);
                    Random rand = new Random();
                    // Maps a point setting to a value within a variable's range a..b.
                    Func<int, int, double, double, double> Value = (nPoint, i, a, b) =>
                        nPoint == 3 ? p.Cur[i] :
                        nPoint == 2 ? (a + b) / 2 :
                        nPoint == 1 ? b :
                        nPoint == 0 ? a :
                        a + (b - a) * rand.NextDouble();
                    double[] ax = new double[p.Cur.Length], bx = new double[p.Cur.Length];
                    // When both ends are the current value, the range is unused, so free variables
                    // are not counted.
                    bool bCount = nPointA != 3 || nPointB != 3;
                    for (int i = 0; i < p.Cur.Length; i++)
                    {
                        double a, b;
                        Range(p, i, out a, out b);
                        ax[i] = Value(nPointA, i, a, b);
                        bx[i] = Value(nPointB, i, a, b);
                        if (bCount && (p.Lo[i] <= -Infinity || p.Hi[i] >= Infinity))
                        {
                            nFree++;
                        }
                    }
                    // Each variable runs from ax[i] to bx[i]. A variable with lo 0, hi 10 and
                    // settings 0 and 1 goes from 0 to 10.
                    fp.SetVarRanges(ax, bx);
                    fp.A = PlotVariable.Given;
                    fp.B = PlotVariable.Given;
                }
                else
                {
                    // Settings above 4 are cast to the engine's enum without checking.
                    fp.A = (PlotVariable)nPointA;
                    fp.B = (PlotVariable)nPointB;
                }

                int nCells2 = rng.Cells.Count, nCell2 = 0;
                // Here x is the point index 0, 1, 2 and so on, because variables may move by
                // different amounts.
                foreach (Range cell in rng.Cells)
                {
                    double[] results = Run(fp, cell);
                    JArray arr = new JArray();
                    for (int i = 0; results != null && i < results.Length; i++)
                    {
                        if (!double.IsNaN(results[i]) && !double.IsInfinity(results[i]))
                        {
                            arr.Add(new JObject(new JProperty("x", i), new JProperty("y", results[i])));
                        }
                    }
                    AddCell(cell, arr, nRel, strRHS, nCell2++, nCells2, data, labels, bounds, formats);
                }
                v["data"] = data;
                v["number_formats"] = new JArray(formats);
                v["labels"] = labels;
                v["bounds"] = bounds;
                v["free"] = nFree;
                return v.ToString(Formatting.None);
            }
            catch (Exception ex)
            {
                // The engine's PlotError is preferred when a plot exists and has one. Otherwise
                // the general error text is used.
                string strProblem = "";
                try
                {
                    strProblem = fp != null ? fp.PlotError : "";
                }
                catch
                {
                    // no plot error to report
                }
                return Error(string.IsNullOrEmpty(strProblem) ? Global.GetLastError(ex) : strProblem);
            }
        }

        // Adds one output cell's points, label, bound and number format under its sheet address.
        static void AddCell(Range c, JArray points, int nRel, string strRHS, int nCell, int nCells,
            JObject data, JObject labels, JObject bounds, JArray formats)
        {
            // Keyed by the sheet-qualified address, so data, labels and bounds line up for the
            // same cell.
            string strCell = SheetAddress(c);
            string strLabel = Label(c);
            data[strCell] = points;
            // Unnamed cells get no label entry.
            if (strLabel != null)
            {
                labels[strCell] = strLabel;
            }
            // Only a relation above 0 has a bound, and nCell chooses which RHS cell applies.
            double? cBound = nRel > 0 ? Bound(strRHS, nCell, nCells) : null;
            if (cBound != null)
            {
                bounds[strCell] = cBound.Value;
            }
            // Formats form an array in output-cell order rather than a keyed object, so their
            // order must follow the calls.
            formats.Add(Format(c));
        }
    }
}
