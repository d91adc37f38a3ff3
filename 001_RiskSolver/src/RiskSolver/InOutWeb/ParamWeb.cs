/*
 * Serves a web panel's parameter analysis requests as JSON strings, for three kinds of run:
 * simulation ("sim"), optimization ("opt") and sensitivity ("sen"). GetList gathers the candidate
 * parameter and result cells, Run performs the analysis and returns per-cell values, GetStats
 * recomputes statistics from the last simulation, and WriteReport builds the workbook report. Run
 * and WriteReport read the same request fields and pass them through Check before any dialog
 * opens. Every public entry catches its exceptions and answers with an {"error": ...} object. The
 * last successful simulation form lives in a static field, so GetStats can answer only after Run
 * has succeeded.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using RiskSolver.Reports;
using RiskSolver.RSE;
using Excel = Microsoft.Office.Interop.Excel;

namespace RiskSolver.InOutWeb
{
    // Parameter Analysis for a web page: lists the cells, runs the analysis
    // and writes the report, with JSON in and out.
    internal static class ParamWeb
    {
        /// <summary>
        /// Owns the form of the last successful simulation Run; GetStats and Values read statistics
        /// from it, and Run destroys and disposes it before starting another, so a failed Run
        /// leaves it null.
        /// </summary>
        private static Reports.FrmDoMultiSim _last;

        /// <summary>
        /// Builds the compact {"error": message} reply that every entry point returns on failure,
        /// so the panel can test for one field.
        /// </summary>
        internal static string Error(string strMessage)
        {
            return new JObject(new JProperty("error", strMessage)).ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Absolute A1 address with the workbook and sheet included; it serves as the cell's "id"
        /// everywhere, and CriticalCells, GetList and the dedup sets compare ids in this form.
        /// </summary>
        internal static string External(Excel.Range r)
        {
            return r.get_Address(true, true, Excel.XlReferenceStyle.xlA1, true);
        }

        // The Critical Cells: a cell is critical when its solver_cri name
        // holds a value other than 0.
        internal static HashSet<string> CriticalCells()
        {
            // Every failure is swallowed, so an unreadable sheet or name yields an empty or
            // partial set rather than an error.
            var hs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                // Keys are names without any sheet prefix, so "Sheet1!solver_opt" and "solver_opt"
                // share a key and a later name overwrites an earlier one.
                var map = new Dictionary<string, Excel.Name>(StringComparer.OrdinalIgnoreCase);
                foreach (Excel.Name nm in ((Excel.Worksheet) Global.Application.ActiveSheet).Names)
                {
                    try
                    {
                        string strName = nm.Name;
                        int nBang = strName.LastIndexOf('!');
                        // Text after the last '!' becomes the key, or the whole name when there is
                        // no '!'.
                        map[nBang >= 0 ? strName.Substring(nBang + 1) : strName] = nm;
                    }
                    catch
                    {
                    }
                }
                foreach (KeyValuePair<string, Excel.Name> critical in map)
                {
                    string strName = critical.Key;
                    if (strName.StartsWith("solver_cri", StringComparison.OrdinalIgnoreCase))
                    {
                        // The suffix picks the target name: "v2" gives solver_adj2, an empty
                        // suffix gives solver_opt, "3" gives solver_lhs3, and any other suffix is
                        // skipped.
                        string strSuffix = strName.Substring("solver_cri".Length);
                        string strTarget;
                        if (strSuffix.StartsWith("v", StringComparison.OrdinalIgnoreCase))
                            strTarget = "solver_adj" + strSuffix.Substring(1);
                        else if (strSuffix.Length == 0)
                            strTarget = "solver_opt";
                        else if (Char.IsDigit(strSuffix[0]))
                            strTarget = "solver_lhs" + strSuffix;
                        else
                            continue;
                        try
                        {
                            // RefersTo is read as a formula string such as "=1"; the '=' is
                            // stripped before parsing, and a non-string, non-numeric or zero value
                            // leaves the target unmarked.
                            object oVal = critical.Value.RefersTo;
                            double fVal;
                            if (!(oVal is string) ||
                                !Double.TryParse(((string) oVal).TrimStart('='), out fVal) || fVal == 0)
                                continue;
                            Excel.Name target;
                            // A flag whose target name is missing on this sheet is ignored;
                            // otherwise every cell of the target range is added by its External
                            // id.
                            if (!map.TryGetValue(strTarget, out target))
                                continue;
                            foreach (Excel.Range c in target.RefersToRange.Cells)
                                hs.Add(External(c));
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
            return hs;
        }

        /// <summary>
        /// Quotes the sheet name and doubles any quote inside it, so a sheet named Q1's and cell B2
        /// give 'Q1''s'!$B$2.
        /// </summary>
        internal static string SheetAddress(Excel.Range c)
        {
            string sheet = c.Worksheet.Name.Replace("'", "''");
            return "'" + sheet + "'!" + c.get_Address(true, true, Excel.XlReferenceStyle.xlA1, false);
        }

        // The workbook's own name for the cell, else its sheet-qualified
        // address.
        internal static string Label(Excel.Range c)
        {
            string strSheet = SheetAddress(c);
            try
            {
                string strName = Global.ResourceLocator.GetRangeName(External(c));
                // A lookup result that is empty or contains '$' is taken as not being a defined
                // name, and the sheet address is shown instead.
                return string.IsNullOrEmpty(strName) || strName.IndexOf('$') >= 0 ? strSheet : strName;
            }
            catch
            {
                return strSheet;
            }
        }

        /// <summary>
        /// JSON has no NaN or infinity, so such values go out as null; RunOpt relies on this to
        /// blank infeasible runs by passing NaN.
        /// </summary>
        internal static JToken Num(double d)
        {
            return double.IsNaN(d) || double.IsInfinity(d) ? (JToken) JValue.CreateNull() : new JValue(d);
        }

        /// <summary>
        /// Anything other than "opt" or "sen", including a missing message or missing field, counts
        /// as a simulation.
        /// </summary>
        internal static string Kind(JObject m)
        {
            string s = m != null ? (string) m["kind"] : null;
            return s == "opt" || s == "sen" ? s : "sim";
        }

        /// <summary>
        /// Expands a range string into one id/addr/label object per cell; "group" is added only
        /// when a group is given.
        /// </summary>
        internal static void AddCells(JArray a, string strRange, string strGroup)
        {
            foreach (Excel.Range c in Global.Application.Range[strRange].Cells)
            {
                var o = new JObject(
                    new JProperty("id", External(c)),
                    new JProperty("addr", SheetAddress(c)),
                    new JProperty("label", Label(c)));
                if (strGroup != null)
                    o["group"] = strGroup;
                a.Add(o);
            }
        }

        /// <summary>
        /// Gathers the result cells for optimization from four monitored collections in the fixed
        /// order Variables, Functions, Objective, Monitored values; a collection or range that
        /// fails is skipped.
        /// </summary>
        internal static JArray OptResults()
        {
            var arr = new JArray();
            var all = new JArray();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            string[] groups = { "Variables", "Functions", "Objective", "Monitored values" };
            Observed_Value[] kinds = { Observed_Value.Variable, Observed_Value.Function, Observed_Value.Objective, Observed_Value.OptValue };
            for (int i = 0; i < kinds.Length; i++)
            {
                try
                {
                    using (var mv = new MonitorValuesCollection())
                    {
                        mv.UseLastOptimizationValues = false;
                        mv.Init(Global.Application.ActiveSheet, kinds[i], true);
                        for (int j = 0; j < mv.Count; j++)
                        {
                            try
                            {
                                AddCells(all, mv[j].Range, groups[i]);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            // Drops repeated ids and keeps the first, so a cell listed under both Variables and
            // Monitored values appears once, in the Variables group.
            foreach (JToken o in all)
            {
                if (seen.Add((string) o["id"]))
                    arr.Add(o);
            }
            return arr;
        }

        /// <summary>
        /// Collects the sensitivity result cells found in the active workbook, each tagged "Result
        /// cells", with repeated ids removed.
        /// </summary>
        private static JArray SenResults()
        {
            var arr = new JArray();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            using (var sf = new SenValuesFinder())
            {
                sf.Workbook = Global.Application.ActiveWorkbook;
                var l = new List<string>();
                for (int i = 0; i < sf.Count; i++)
                    l.Add(sf[i]);
                // The current selection goes first, so its cells lead the list and win the
                // duplicate check.
                if(!string.IsNullOrEmpty(sf.Selection))
                    l.Insert(0, sf.Selection);
                foreach (string str in l)
                {
                    var a = new JArray();
                    try
                    {
                        AddCells(a, str, "Result cells");
                    }
                    catch
                    {
                    }
                    foreach (JToken o in a)
                    {
                        if (seen.Add((string) o["id"]))
                            arr.Add(o);
                    }
                }
            }
            return arr;
        }

        /// <summary>
        /// Answers with the candidate parameters, the active sheet name and, for opt and sen, the
        /// result cells; an empty request means a simulation list.
        /// </summary>
        public static string GetList(string strJson)
        {
            try
            {
                string kind = Kind(string.IsNullOrEmpty(strJson) ? null : JObject.Parse(strJson));
                var arr = new JArray();
                using (var input = new ParamsFinder())
                {
                    // The kind picks what ParamsFinder searches for: Parameter for opt, Both for
                    // sen, Distribution for sim.
                    input.ParamType = kind == "opt" ? Param_Find_Type.Parameter :
                        kind == "sen" ? Param_Find_Type.Both : Param_Find_Type.Distribution;
                    input.Workbook = Global.Application.ActiveWorkbook;
                    input.DoFind();

                    for (int i = 0; i < input.Count; i++)
                    {
                        foreach (Excel.Range c in Global.Application.Range[input[i]].Cells)
                            arr.Add(new JObject(
                                new JProperty("id", External(c)),
                                new JProperty("addr", SheetAddress(c)),
                                new JProperty("label", Label(c))));
                    }
                }
                var o = new JObject(new JProperty("params", arr));
                o["activeSheet"] = ((Excel.Worksheet) Global.Application.ActiveSheet).Name;
                if (kind == "opt")
                {
                    JArray all = OptResults();
                    o["results"] = all;

                    // the worksheet's Critical Cells come ticked
                    var critical = CriticalCells();
                    var sel = new JArray();
                    // Only result cells that are also Critical Cells become pre-selected; a
                    // critical cell absent from the results list is ignored.
                    foreach (JToken r in (JArray) all)
                    {
                        if (critical.Contains((string) r["id"]))
                            sel.Add(r["id"]);
                    }
                    // "selected" is omitted entirely when no result cell is critical.
                    if (((JContainer) sel).Count > 0)
                        o["selected"] = sel;
                }
                else if (kind == "sen")
                    o["results"] = SenResults();
                return o.ToString(Newtonsoft.Json.Formatting.None);
            }
            catch (Exception ex)
            {
                return Error(Global.ErrorMessage(ex));
            }
        }

        /// <summary>
        /// Returns the default when the field is missing or JSON null; otherwise the token is cast
        /// to double.
        /// </summary>
        private static double Arg(JToken t, string strName, double fDefault)
        {
            JToken a = t[strName];
            return a == null || a.Type == JTokenType.Null ? fDefault : (double) a;
        }

        // The chosen statistics of the last simulation run, each at its own
        // probability (0.95 when none is given).
        private static JObject Values(JArray stats)
        {
            var o = new JObject();
            foreach (JToken t in stats)
            {
                string strKey = (string) t["key"];
                Globals.MultiSimChartType t0;
                if (!Types.TryGetValue(strKey, out t0))
                    continue;
                // When "a1" is absent, NaN marks it and the probability falls back to 0.95.
                double fProb = Arg(t, "a1", Double.NaN);
                double p = Double.IsNaN(fProb) ? 0.95 : fProb;
                // The probability is also passed as a whole percent, e.g. 0.9 gives 90 and 0.955
                // gives 96.
                int nProb = (int) Math.Round(p * 100);
                // Arguments go in the same order WriteReport uses for DoReport, with the one
                // probability in the slots WriteReport fills from meanconf, stdevconf,
                // valueatrisk, condvalueatrisk and percentile.
                _last.SetArgs(p, p, 0.95, 0.5, 2, Double.PositiveInfinity, 2, Double.PositiveInfinity,
                    nProb, nProb, nProb, 0);
                var rows = new JArray();
                try
                {
                    // Each statistic's matrix becomes an array of rows; a null matrix or a failure
                    // leaves an empty array under its key.
                    double[,] v = _last.ValuesOf(t0);
                    if (v != null)
                    {
                        for (int r = 0; r < v.GetLength(0); r++)
                        {
                            var row = new JArray();
                            for (int c2 = 0; c2 < v.GetLength(1); c2++)
                                row.Add(Num(v[r, c2]));
                            rows.Add(row);
                        }
                    }
                }
                catch
                {
                }
                // Keys not found in Types never reach this line, so the reply holds only
                // recognized statistics.
                o[strKey] = rows;
            }
            return o;
        }

        /// <summary>
        /// Reads the first row of the parameter's values at n ticks; any failure gives an empty
        /// array rather than an error.
        /// </summary>
        private static JArray ParamValues(string strCell, int n)
        {
            var arr = new JArray();
            try
            {
                using (var p = new Parameter())
                {
                    p.Init(strCell);
                    p.NumTicks = n;
                    p.Parse();
                    DoubleMatrix m = p.AllValues;
                    for (int c = 0; c < m.Columns; c++)
                        arr.Add(Num(m[0, c]));
                }
            }
            catch
            {
            }
            return arr;
        }

        /// <summary>
        /// Builds an nRows by nCols array of arrays from a cell function, turning NaN and infinity
        /// into null through Num.
        /// </summary>
        private static JArray Rows(Func<int, int, double> v, int nRows, int nCols)
        {
            var arr = new JArray();
            for (int r = 0; r < nRows; r++)
            {
                var row = new JArray();
                for (int c = 0; c < nCols; c++)
                    row.Add(Num(v(r, c)));
                arr.Add(row);
            }
            return arr;
        }

        /// <summary>
        /// Runs the optimizations and stores the values in reply; returns null on success or a
        /// message the caller wraps with Error.
        /// </summary>
        private static string RunOpt(List<string> results, List<string> parms, int nVary, int nMajor, int nMinor, JObject reply)
        {
            using (var f = new FrmDoMultiOpt())
            {
                f.ResultCells = results.ToArray();
                f.ParamCells = parms.ToArray();
                f.VaryIndependent = nVary == 2;
                f.ParamSensitivity = nVary == 1;
                f.MajorAxis = nMajor;
                f.MinorAxis = nMinor;
                f.Model = (Excel.Worksheet) Global.Application.ActiveSheet;
                // A cancelled dialog and a dialog with no values are reported the same way.
                if (f.ShowDialog(Global.ExcelMainWindow) != DialogResult.OK || f.Values == null)
                    return "The optimizations did not finish.";
                double[,] v = f.Values;
                // A missing status array becomes empty, so the bounds test in bad makes every run
                // count as feasible.
                int[] status = f.Results ?? new int[0];
                // A run whose status is NoFeasibleSol has its value replaced by NaN, which Num
                // sends as null.
                Func<int, bool> bad = k => k < status.Length && status[k] == (int) Solver_API.SolverStatus.NoFeasibleSol;
                var vals = new JObject();
                int nR = v.GetLength(0), nC = v.GetLength(1);
                // With no variation there is one matrix row per result cell and one column per
                // run, and the column index is the run index; results beyond the matrix rows get
                // no entry.
                if (nVary == 0)
                {
                    for (int i = 0; i < results.Count && i < nR; i++)
                    {
                        int ri = i;
                        vals[results[i]] = Rows((r, c) => bad(c) ? Double.NaN : v[ri, c], 1, nC);
                    }
                }
                else if (nVary == 1)
                {
                    // Varying one at a time, the run index is c + r * nMajor; with nMajor 11, row
                    // 1 column 3 is run 14.
                    vals[results[0]] = Rows((r, c) => bad(c + r * nMajor) ? Double.NaN : v[r, c], nR, nC);
                }
                else
                {
                    // Varying independently, the run index is r * nMinor + c; with nMinor 5, row 2
                    // column 3 is run 13.
                    vals[results[0]] = Rows((r, c) => bad(r * nMinor + c) ? Double.NaN : v[r, c], nR, nC);
                }
                reply["values"] = vals;
            }
            return null;
        }

        /// <summary>
        /// Plots each result cell against the parameters and stores its sensitivity values in
        /// reply; returns null on success or an error message.
        /// </summary>
        private static string RunSen(List<string> results, List<string> parms, int nVary, int nMajor, int nMinor, JObject reply)
        {
            var vals = new JObject();
            FunctionPlot p = null;
            try
            {
                p = new FunctionPlot();
                // Independent variation sets the two parameters as a pair, which Check has already
                // limited to exactly two; otherwise all parameters vary as a sensitivity list.
                if (nVary == 2)
                {
                    p.Par1 = parms[0];
                    p.Par2 = parms[1];
                }
                else
                {
                    p.VaryParameters = parms.ToArray();
                    p.VaryParametersType = VaryParametersType.Sen;
                }
                p.MajorAxisPoints = nMajor;
                p.MinorAxisPoints = nMinor;
                foreach (string strCell in results)
                {
                    // LHS is set per result only when not varying independently.
                    if (nVary != 2)
                        p.LHS = strCell;
                    p.OptFunction = Global.Application.Range[strCell];
                    p.Plot();
                    DoubleMatrix m = p.CalculatedSensitivity;
                    int nR = m.Rows, nC = m.Columns;
                    // Independent variation keeps the full matrix; otherwise the values become a
                    // single row, so an 11x1 column turns into one row of 11.
                    vals[strCell] = nVary == 2
                        ? Rows((r, c) => m[r, c], nR, nC)
                        : Rows((r, c) => nC == 1 ? m[c, 0] : m[0, c], 1, nC == 1 ? nR : nC);
                }
            }
            catch (Exception e)
            {
                // The plot's own error text is preferred over the exception message when it has
                // one.
                return p != null && !string.IsNullOrEmpty(p.PlotError) ? p.PlotError : Global.ErrorMessage(e);
            }
            finally
            {
                p?.Dispose();
            }
            reply["values"] = vals;
            return null;
        }

        /// <summary>
        /// Maps each cell string to its number format; cells whose format is not a string, or that
        /// fail to resolve, are left out.
        /// </summary>
        internal static JObject NumberFormats(List<string> cells)
        {
            var o = new JObject();
            foreach (string str in cells)
            {
                try
                {
                    object f = Global.Application.Range[str].NumberFormat;
                    if (f is string)
                        o[str] = (string) f;
                }
                catch
                {
                }
            }
            return o;
        }

        /// <summary>
        /// Handles opt and sen requests: reads the fields, checks them, runs the analysis and adds
        /// parameter labels, tick values and result number formats.
        /// </summary>
        private static string RunCells(JObject m, string strKind, int nAllowed)
        {
            var results = new List<string>();
            var parms = new List<string>();
            foreach (JToken r in (JArray) m["results"] ?? new JArray())
                results.Add((string) r);
            foreach (JToken p in (JArray) m["params"] ?? new JArray())
                parms.Add((string) p);
            // Defaults: no variation and 11 major points; minor points are read only for
            // independent variation (default 11) and are 1 otherwise.
            int nVary = (int?) m["vary"] ?? 0;
            int nMajor = (int?) m["major"] ?? 11;
            int nMinor = nVary == 2 ? (int?) m["minor"] ?? 11 : 1;
            // Sensitivity has no one-at-a-time mode of its own, so vary 1 is treated as 0 and the
            // reply reports vary 0.
            if (strKind == "sen" && nVary == 1)
                nVary = 0;
            string strError = Check(strKind, results.Count, parms.Count, nVary, nMajor, nMinor, nAllowed);
            if (strError != null)
                return Error(strError);
            var reply = new JObject();
            string strRun = strKind == "opt"
                ? RunOpt(results, parms, nVary, nMajor, nMinor, reply)
                : RunSen(results, parms, nVary, nMajor, nMinor, reply);
            if (strRun != null)
                return Error(strRun);

            var prms = new JArray();
            for (int i = 0; i < parms.Count; i++)
            {
                string strLabel = parms[i];
                try
                {
                    strLabel = Label(Global.Application.Range[parms[i]]);
                }
                catch
                {
                }
                // The second parameter of an independent run uses the minor tick count, matching
                // the matrix columns; all others use the major count.
                prms.Add(new JObject(
                    new JProperty("id", parms[i]),
                    new JProperty("label", strLabel),
                    new JProperty("values", ParamValues(parms[i], nVary == 2 && i == 1 ? nMinor : nMajor))));
            }
            reply["vary"] = nVary;
            reply["params"] = prms;
            reply["numberFormats"] = NumberFormats(results);
            // Opt and sen replies set restat false; Run's simulation replies set it true.
            reply["restat"] = false;
            return reply.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Entry for running an analysis: opt and sen go to RunCells, and everything else runs a
        /// simulation on the single output named by "id".
        /// </summary>
        public static string Run(string strJson, int nAllowed)
        {
            try
            {
                JObject m = JObject.Parse(strJson);
                string strKind = Kind(m);
                if (strKind != "sim")
                    return RunCells(m, strKind, nAllowed);
                string strId = (string) m["id"] ?? "";
                var parms = new List<string>();
                foreach (JToken p in (JArray) m["params"] ?? new JArray())
                    parms.Add((string) p);
                int nVary = (int?) m["vary"] ?? 0;
                int nMajor = (int?) m["major"] ?? 11;
                int nMinor = nVary == 2 ? (int?) m["minor"] ?? 11 : 1;

                // An id shorter than three characters counts as no output picked, so the
                // Substring(2) below always leaves at least one character.
                string strError = Check("sim", strId.Length >= 3 ? 1 : 0, parms.Count, nVary, nMajor, nMinor, nAllowed);
                if (strError != null)
                    return Error(strError);

                // The first two characters of the id are dropped and the remainder is resolved as
                // a range.
                Excel.Range r = Global.Application.Range[strId.Substring(2)];

                // The previous simulation form is released before the new dialog opens, so a
                // failed or cancelled run leaves no stale statistics for GetStats.
                if (_last != null)
                {
                    _last.DestroyPlotClass();
                    _last.Dispose();
                    _last = null;
                }
                var f = new Reports.FrmDoMultiSim();
                f.ResultCell = External(r);
                f.ParamCells = parms.ToArray();
                f.VaryIndepend = nVary == 2;
                f.ParamSensitivity = nVary == 1;
                f.MajorAxis = nMajor;
                f.MinorAxis = nMinor;
                f.Model = (Excel.Workbook) Global.Application.ActiveWorkbook;
                f.ShowDialog(Global.ExcelMainWindow);
                // Success is read from the form rather than the dialog result; a failed form is
                // destroyed and disposed here and never kept.
                if (!f.Success)
                {
                    f.DestroyPlotClass();
                    f.Dispose();
                    return Error("The simulations did not finish.");
                }
                _last = f;

                var prms = new JArray();
                for (int i = 0; i < parms.Count; i++)
                {
                    var v = new JArray();
                    string strLabel = parms[i];
                    try
                    {
                        strLabel = Label(Global.Application.Range[parms[i]]);
                        using (var p = new Parameter())
                        {
                            p.Init(parms[i]);
                            // The second parameter of an independent run gets the minor tick
                            // count; any failure leaves its values empty but keeps its entry.
                            p.NumTicks = nVary == 2 && i == 1 ? nMinor : nMajor;
                            p.Parse();
                            DoubleMatrix dm = p.AllValues;
                            for (int c = 0; c < dm.Columns; c++)
                                v.Add(Num(dm[0, c]));
                        }
                    }
                    catch
                    {
                    }
                    prms.Add(new JObject(
                        new JProperty("id", parms[i]),
                        new JProperty("label", strLabel),
                        new JProperty("values", v)));
                }
                var obj = new JObject();
                obj["vary"] = nVary;
                obj["params"] = prms;
                // Statistics are computed from _last, which was just assigned, using the requested
                // keys and probabilities.
                obj["values"] = Values((JArray) m["stats"] ?? new JArray());
                obj["restat"] = true;
                try
                {
                    object f2 = r.NumberFormat;
                    if (f2 is string)
                        obj["numberFormat"] = (string) f2;
                }
                catch
                {
                }
                return obj.ToString(Newtonsoft.Json.Formatting.None);
            }
            catch (Exception ex)
            {
                return Error(Global.ErrorMessage(ex));
            }
        }

        /// <summary>
        /// Returns the first rule broken, or null; for sim the count is 1 or 0 for the output id,
        /// and for opt and sen it is the number of result cells.
        /// </summary>
        private static string Check(string strKind, int nOutputsOrResults, int nParams, int nVary, int nMajor, int nMinor, int nAllowed)
        {
            if (strKind == "sim" && nOutputsOrResults == 0)
                return "Pick the output to analyze.";
            if (strKind != "sim" && nOutputsOrResults == 0)
                return "Tick at least one result cell.";
            // Varying parameters in opt or sen needs exactly one result cell; with vary 0 several
            // are allowed.
            if (strKind != "sim" && nVary != 0 && nOutputsOrResults != 1)
                return "Tick exactly one result cell to vary parameters one at a time or independently.";
            if (nParams == 0)
                return "Tick at least one parameter to vary.";
            if (nVary == 2 && nParams != 2)
                return "To vary parameters independently, tick exactly two parameters.";
            // Callers set nMinor to 1 outside independent variation, so the minor bound applies
            // only there.
            if (nMajor < 2 || (nMinor < 2 && nVary == 2))
                return "Use at least 2 points along each axis.";
            // The run count is major times minor for independent variation and major alone
            // otherwise; 11 by 11 is 121 runs, which a limit of 100 rejects.
            if ((nVary == 2 ? nMajor * nMinor : nMajor) > nAllowed)
                return "Parameter Analysis is limited to " + nAllowed + " runs at a time.";
            return null;
        }

        // Write the report the ticks are asking for.
        public static string WriteReport(string strJson, int nAllowed)
        {
            // Reads the same fields as Run, with sen's vary 1 folded to 0, and Check guards all
            // three kinds before any dialog opens.
            try
            {
                JObject m = JObject.Parse(strJson);
                string strKind = Kind(m);
                var parms = new List<string>();
                var results = new List<string>();
                foreach (JToken p in (JArray) m["params"] ?? new JArray())
                    parms.Add((string) p);
                foreach (JToken r in (JArray) m["results"] ?? new JArray())
                    results.Add((string) r);
                int nVary = (int?) m["vary"] ?? 0;
                int nMajor = (int?) m["major"] ?? 11;
                int nMinor = nVary == 2 ? (int?) m["minor"] ?? 11 : 1;
                if (strKind == "sen" && nVary == 1)
                    nVary = 0;
                string strId = (string) m["id"] ?? "";

                string strError = Check(strKind,
                    strKind == "sim" ? (strId.Length >= 3 ? 1 : 0) : results.Count,
                    parms.Count, nVary, nMajor, nMinor, nAllowed);
                if (strError != null)
                    return Error(strError);

                // The target sheet and chart choice are stored only for the length of this call;
                // the finally block clears them on every exit, including errors and early returns.
                Global.ResourceLocator.SetStorage("paramReportSheet", (string) m["sheet"] ?? "");
                // The ?? applies before ?:, so a missing "charts" field means charts are on and
                // "1" is stored.
                Global.ResourceLocator.SetStorage("paramReportCharts", (bool?) m["charts"] ?? true ? "1" : "0");

                if (strKind == "opt")
                {
                    using (var f = new FrmDoMultiOpt())
                    {
                        f.ParamCells = parms.ToArray();
                        f.ResultCells = results.ToArray();
                        f.VaryIndependent = nVary == 2;
                        f.ParamSensitivity = nVary == 1;
                        f.MajorAxis = nMajor;
                        f.MinorAxis = nMinor;
                        f.Model = (Excel.Worksheet) Global.Application.ActiveSheet;
                        // The report is written only after the dialog returns OK.
                        if (f.ShowDialog(Global.ExcelMainWindow) != DialogResult.OK)
                            return Error("The optimizations did not finish.");
                        f.DoReport();
                    }
                }
                else if (strKind == "sen")
                {
                    // Sensitivity reports need no dialog; the settings are passed straight to
                    // SensitivityAnalysis.
                    using (var s = new SensitivityAnalysis())
                    {
                        s.ReportType = SenAnalysis.Sen;
                        s.ResultCells = results.ToArray();
                        s.ParamCells = parms.ToArray();
                        s.VaryIndepend = nVary == 2;
                        s.MajorAxis = nMajor;
                        s.MinorAxis = nMinor;
                        s.DoReport();
                    }
                }
                else
                {
                    // Defaults are 0.95 for the two confidence levels and 95 percent for value at
                    // risk, conditional value at risk and percentile.
                    var t = Globals.MultiSimChartType.None;
                    double mc = 0.95, sc = 0.95;
                    int valAtRisk = 95, condValAtRisk = 95, percent = 95;
                    foreach (JToken t2 in (JArray) m["stats"] ?? new JArray())
                    {
                        string strKey = (string) t2["key"];
                        Globals.MultiSimChartType t0;
                        if (Types.TryGetValue(strKey, out t0))
                        {
                            // Recognized statistics are combined as flags; unknown keys are
                            // skipped and do not count.
                            t |= t0;
                            double a = Arg(t2, "a1", Double.NaN);
                            // A given "a1" replaces the matching default; the three percent
                            // settings are rounded, so 0.9 becomes 90.
                            if (!Double.IsNaN(a))
                            {
                                if (strKey == "meanconf")
                                    mc = a;
                                else if (strKey == "stdevconf")
                                    sc = a;
                                else if (strKey == "valueatrisk")
                                    valAtRisk = (int) Math.Round(a * 100);
                                else if (strKey == "condvalueatrisk")
                                    condValAtRisk = (int) Math.Round(a * 100);
                                else if (strKey == "percentile")
                                    percent = (int) Math.Round(a * 100);
                            }
                        }
                    }
                    // The request is refused before any simulation runs when no recognized
                    // statistic was ticked.
                    if (t == Globals.MultiSimChartType.None)
                        return Error("Tick a statistic to report.");
                    Excel.Range r = Global.Application.Range[strId.Substring(2)];
                    using (var f = new Reports.FrmDoMultiSim())
                    {
                        f.ResultCell = External(r);
                        f.ParamCells = parms.ToArray();
                        f.VaryIndepend = nVary == 2;
                        f.ParamSensitivity = nVary == 1;
                        f.MajorAxis = nMajor;
                        f.MinorAxis = nMinor;
                        f.Model = (Excel.Workbook) Global.Application.ActiveWorkbook;
                        f.ChartType = t;
                        if (f.ShowDialog(Global.ExcelMainWindow) != DialogResult.OK)
                            return Error("The simulations did not finish.");
                        // Unlike Values, each confidence and percent setting here keeps its own
                        // value rather than one shared probability.
                        f.DoReport(mc, sc, 0.95, 0.5, 2, double.PositiveInfinity, 2, double.PositiveInfinity, valAtRisk, condValAtRisk, percent, 0);
                    }
                }
                return new JObject(new JProperty("ok", true)).ToString(Newtonsoft.Json.Formatting.None);
            }
            catch (Exception ex)
            {
                return Error(Global.ErrorMessage(ex));
            }
            finally
            {
                Global.ResourceLocator.SetStorage("paramReportSheet", "");
                Global.ResourceLocator.SetStorage("paramReportCharts", "");
            }
        }

        /// <summary>
        /// Recomputes the requested statistics from the last successful Run without simulating
        /// again.
        /// </summary>
        public static string GetStats(string strJson)
        {
            try
            {
                // Fails when no simulation has succeeded or when the last Run failed, since Run
                // clears _last first.
                if (_last == null)
                    return Error("Run the analysis first.");
                JObject m = JObject.Parse(strJson);
                return new JObject(new JProperty("values", Values((JArray) m["stats"] ?? new JArray())))
                    .ToString(Newtonsoft.Json.Formatting.None);
            }
            catch (Exception ex)
            {
                return Error(Global.ErrorMessage(ex));
            }
        }

        /// <summary>
        /// Maps the panel's statistic keys to chart types with the default case-sensitive comparer,
        /// so "stdDev" must match exactly; Values and WriteReport ignore any key missing here.
        /// </summary>
        private static readonly Dictionary<string, Globals.MultiSimChartType> Types = new Dictionary<string, Globals.MultiSimChartType>
        {
            { "mean", Globals.MultiSimChartType.Mean },
            { "mode", Globals.MultiSimChartType.Mode },
            { "stdDev", Globals.MultiSimChartType.StdDev },
            { "variance", Globals.MultiSimChartType.Variance },
            { "skewness", Globals.MultiSimChartType.Skewness },
            { "kurtosis", Globals.MultiSimChartType.Kurtosis },
            { "min", Globals.MultiSimChartType.Minimum },
            { "max", Globals.MultiSimChartType.Maximum },
            { "range", Globals.MultiSimChartType.Range },
            { "percentile", Globals.MultiSimChartType.Percentile },
            { "meanabsdev", Globals.MultiSimChartType.MeanAbsDev },
            { "coeffvar", Globals.MultiSimChartType.CoeffVar },
            { "stderr", Globals.MultiSimChartType.StdErr },
            { "meanconf", Globals.MultiSimChartType.MeanCI },
            { "stdevconf", Globals.MultiSimChartType.StdDevCI },
            { "semivariance", Globals.MultiSimChartType.SemiVariance },
            { "semideviation", Globals.MultiSimChartType.SemiDeviation },
            { "valueatrisk", Globals.MultiSimChartType.ValueAtRisk },
            { "condvalueatrisk", Globals.MultiSimChartType.CondValueAtRisk },
            { "expectedloss", Globals.MultiSimChartType.ExpLoss },
            { "expectedlossratio", Globals.MultiSimChartType.ExpLossRatio },
            { "expectedgain", Globals.MultiSimChartType.ExpGain },
            { "expectedgainratio", Globals.MultiSimChartType.ExpGainRatio },
            { "expectedvaluemargin", Globals.MultiSimChartType.ExpValMargin },
            { "median", Globals.MultiSimChartType.Median }
        };
    }
}
