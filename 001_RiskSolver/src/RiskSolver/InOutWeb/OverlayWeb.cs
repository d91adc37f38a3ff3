/*
 * Builds JSON for an overlay page from the live risk model of the active workbook. Each public
 * entry point creates and initialises its own RSE.Problem, enumerates the uncertain functions and
 * variables into one Item per cell through Items, and disposes the problem in a finally block.
 * GetList reports the cells, the flagged selection and the shape of the flattened run. GetStats
 * and GetData then name cells by the "o:" or "i:" key and runs by a flat index equal to simulation
 * * points + point. To read an index they move the solver's SimulationIndex and the parametric
 * selections through Points, then put both back. Failures come back as an {"error": ...} object,
 * not as exceptions.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

using Microsoft.Office.Interop.Excel;
using RSE = RiskSolver.RSE;
using SimModel = RiskSolver.SimModel;

namespace RiskSolver.InOutWeb
{
    // Data side of the input/output overlay page.
    //
    //   GetList(json)   -> { outputs:[{id,label}], inputs:[..],
    //                        selected:[key,key,...], activeSheet, statArgs,
    //                        numSimulations, sims, currentSim, points, simParams }
    //       ids are sheet-qualified absolute A1 addresses, one entry per cell
    //       of each uncertain range.
    //   GetStats(json)  -> { req, id, sims, values:{ statName:[value per sim] },
    //                        numberFormat }
    //   GetData(json)   -> { sim, series:{ key:{ trials:[...], numberFormat } } }
    internal static class OverlayWeb
    {
        /// <summary>
        /// The cap is checked only before each model entry, so a multi-cell range that starts below
        /// 2000 items is added whole and the list can end above the cap.
        /// </summary>
        private const int MaxItems = 2000;

        /// <summary>
        /// One cell of an uncertain range. Index is the entry's position in the model's function or
        /// variable list, and Element is the cell's position inside that range; together they pick
        /// the per-element statistic or trial row. The Key prefix keeps an output and an input at
        /// the same address apart.
        /// </summary>
        private sealed class Item
        {
            public string Id, Label;
            public bool Output;
            public Range Cell;
            public int Element, Index;
            public string Key { get { return (Output ? "o:" : "i:") + Id; } }
        }

        // Walks every combination of the parametric dimensions active in the
        // simulation, and puts back the user's selection when disposed.
        private sealed class Points : IDisposable
        {
            /// <summary>
            /// Owns the dimension objects; Dispose releases it.
            /// </summary>
            private readonly RSE.SolverDimensionCollection _coll = new RSE.SolverDimensionCollection();
            /// <summary>
            /// _dims and _old are parallel: a walked dimension and its selection when the walk
            /// began.
            /// </summary>
            private readonly List<RSE.SolverDimension> _dims = new List<RSE.SolverDimension>();
            private readonly List<int> _old = new List<int>();
            /// <summary>
            /// Product of the walked dimensions' value counts; stays 1 when none qualifies or Init
            /// throws, so callers can always divide and take a remainder by it.
            /// </summary>
            public readonly int Count = 1;

            /// <summary>
            /// Only parametric dimensions that are active in the simulation, unlocked and have at
            /// least one value are walked. Any failure is swallowed, leaving whatever was gathered
            /// so far.
            /// </summary>
            public Points(Workbook wkb)
            {
                try
                {
                    _coll.Init(wkb);
                    for (int i = 0; i < _coll.Count; i++)
                    {
                        RSE.SolverDimension dim = _coll[i];
                        if (dim.IsParametric && dim.ActiveInSim && !dim.Locked && dim.ValuesCount > 0)
                        {
                            _dims.Add(dim);
                            _old.Add(dim.SelectedIndex);
                            Count *= dim.ValuesCount;
                        }
                    }
                }
                catch { }
            }

            /// <summary>
            /// Mixed-radix decoding with the first dimension most significant. With dimensions of 3
            /// and 4 values, Count is 12; for point 7, dimension 0 has stride 12/3 = 4, giving 7/4
            /// % 3 = 1, and dimension 1 has stride 1, giving 7 % 4 = 3.
            /// </summary>
            private int ValueAt(int nDim, int nPoint)
            {
                int nStride = Count;
                for (int i = 0; i <= nDim; i++) nStride /= _dims[i].ValuesCount;
                return nPoint / nStride % _dims[nDim].ValuesCount;
            }

            /// <summary>
            /// Encodes the selections saved at construction in the same order ValueAt decodes,
            /// clamping each into its dimension's value range. Selections (1, 3) over 3 and 4
            /// values give 1*4 + 3 = 7; no dimensions give 0.
            /// </summary>
            public int Current
            {
                get
                {
                    int nPoint = 0;
                    for (int i = 0; i < _dims.Count; i++)
                        nPoint = nPoint * _dims[i].ValuesCount
                            + Math.Max(0, Math.Min(_dims[i].ValuesCount - 1, _old[i]));
                    return nPoint;
                }
            }

            /// <summary>
            /// Sets every walked dimension to its value at the point; Dispose puts the saved
            /// selections back.
            /// </summary>
            public void Select(int nPoint)
            {
                for (int i = 0; i < _dims.Count; i++) _dims[i].SelectedIndex = ValueAt(i, nPoint);
            }

            /// <summary>
            /// Adds one entry per dimension holding nSims * Count values. Flat index p takes the
            /// value at point p % Count, so the same point sequence repeats for each simulation,
            /// matching the index layout GetList reports.
            /// </summary>
            public void AddParams(JArray parameters, int nSims)
            {
                for (int i = 0; i < _dims.Count; i++)
                {
                    JArray vals = new JArray();
                    for (int p = 0; p < nSims * Count; p++)
                    {
                        object val = _dims[i].Values[ValueAt(i, p % Count)];
                        // Doubles go through Num so non-finite values become null; anything else
                        // is sent as text.
                        vals.Add(val is double ? Num((double)val) : new JValue(Convert.ToString(val)));
                    }
                    parameters.Add(new JObject(new JProperty("name", _dims[i].Name),
                        new JProperty("values", vals)));
                }
            }

            /// <summary>
            /// Only changed selections are written back. Errors are swallowed so the collection is
            /// still disposed.
            /// </summary>
            public void Dispose()
            {
                try
                {
                    for (int i = 0; i < _dims.Count; i++)
                    {
                        if (_dims[i].SelectedIndex != _old[i]) _dims[i].SelectedIndex = _old[i];
                    }
                }
                catch { }
                _coll.Dispose();
            }
        }

        /// <summary>
        /// Quoted sheet name with embedded apostrophes doubled, then the absolute A1 address
        /// without the workbook; a sheet named Q1's gives 'Q1''s'!$A$1. These strings serve as item
        /// ids and must come out the same on every call.
        /// </summary>
        private static string SheetAddress(Range r)
        {
            return "'" + r.Worksheet.Name.Replace("'", "''") + "'!"
                + r.get_Address(true, true, XlReferenceStyle.xlA1, false);
        }

        /// <summary>
        /// A single-property object in compact form, the shape every entry point returns on
        /// failure.
        /// </summary>
        private static string Error(string strMessage)
        {
            return new JObject(new JProperty("error", strMessage)).ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Outputs come first, then inputs. Keys are matched later by rebuilding this list, so ids,
        /// including the duplicate suffixes that depend on enumeration order, must come out the
        /// same on each call. With bLabels false the label lookups are skipped.
        /// </summary>
        private static List<Item> Items(RSE.Problem prob, bool bLabels)
        {
            List<Item> items = new List<Item>();
            int nOuts = prob.Model.NumFunctions[RSE.Function_Type.All];
            for (int i = 0; i < nOuts && items.Count < MaxItems; i++)
            {
                RSE.Function f = prob.Model.IndexFunction[i];
                if (f == null || f.FunctionType != RSE.Function_Type.Uncertain) continue;
                // The function's name is resolved to cells through the application, so each cell
                // of the resulting range becomes one output item.
                Range rng = Global.Application.Range[f.Name];
                int nEl = 0;
                foreach (Range c in rng.Cells)
                {
                    //! Each array element is a separate function, and tornado
                    //! splits the range in the same way.
                    Item it = new Item { Id = SheetAddress(c), Output = true,
                        Cell = c, Element = nEl++, Index = i };
                    if (bLabels)
                    {
                        string strName = "";
                        try { strName = Global.ResourceLocator.GetOutputName(External(c)); }
                        catch { }
                        // Label falls back from the output name to the defined name and then to
                        // the address.
                        it.Label = !string.IsNullOrEmpty(strName) ? strName : DefinedName(c) ?? it.Id;
                    }
                    items.Add(it);
                }
            }
            // Counts how often each input address has been seen, ignoring case. The first sighting
            // keeps the plain address, the second becomes address(2), the third address(3); nDup
            // also tells InputLabel which distribution call the entry stands for.
            Dictionary<string, int> nSeen = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            int nIn = prob.Model.NumVariables[RSE.Variable_Type.All];
            for (int i = 0; i < nIn && items.Count < MaxItems; i++)
            {
                RSE.Variable v = prob.Model.IndexVariable[i];
                if (v == null || v.VariableType != RSE.Variable_Type.Uncertain) continue;
                Range rng = Global.Application.Range[v.Name];
                int nEl = 0;
                foreach (Range c in rng.Cells)
                {
                    string strAddr = SheetAddress(c);
                    int nDup;
                    // On first sight TryGetValue leaves nDup at 0.
                    nSeen.TryGetValue(strAddr, out nDup);
                    nSeen[strAddr] = nDup + 1;
                    //! The same cell reached through two ranges gets a suffix.
                    Item it = new Item { Id = nDup > 0
                        ? strAddr + "(" + (nDup + 1) + ")" : strAddr,
                        Output = false, Cell = c, Element = nEl++, Index = i };
                    if (bLabels) it.Label = InputLabel(c, nDup, strAddr);
                    items.Add(it);
                }
            }
            return items;
        }

        //! Absolute A1 address including workbook and sheet.
        private static string External(Range r)
        {
            return r.get_Address(true, true, XlReferenceStyle.xlA1, true);
        }

        // The defined name a range is given, or null where it has none, so a
        // label is absent rather than wrong where no name exists.
        internal static string DefinedName(Range c)
        {
            try
            {
                string strName = Global.ResourceLocator.GetRangeName(External(c));
                // A result containing '$' reads as an address rather than a name and is rejected.
                return !string.IsNullOrEmpty(strName) && strName.IndexOf('$') < 0 ? strName : null;
            }
            catch { return null; }
        }

        //! A range the engine holds a distribution for, preferring a distribution
        //! alias and falling back to the defined name.
        internal static string InputName(Range c)
        {
            try
            {
                // An alias is taken only when it differs from the cell's own external address,
                // ignoring case, and holds no '$'; otherwise the defined name is used.
                string str = Global.ResourceLocator.GetDistName2(External(c), null);
                if (!string.IsNullOrEmpty(str) && string.Compare(str, External(c), true) != 0
                    && str.IndexOf('$') < 0)
                {
                    return str;
                }
            }
            catch { }
            return DefinedName(c);
        }

        // An input's label: its name or address and, where the cell's formula
        // holds several distributions, the call this entry stands for.
        private static string InputLabel(Range c, int nDup, string strAddr)
        {
            // Starts as the address so that any throw below still yields a label.
            string strLabel = strAddr;
            try
            {
                strLabel = InputName(c) ?? strAddr;
                string strFormula = c.Formula as string;
                // The call text is appended only when the formula holds more than one
                // distribution; nDup chooses which one, so repeated entries for one cell get
                // different suffixes. Text longer than 32 characters is cut to 30 plus an
                // ellipsis.
                if (strFormula != null && SimModel.DistributionParser.FindDistPositions(strFormula).Count > 1)
                {
                    string strCall = SimModel.DistributionParser.DistCallText(strFormula, nDup);
                    if (strCall.Length > 32) strCall = strCall.Substring(0, 30) + "…";
                    if (strCall != "") strLabel = strLabel + ": " + strCall;
                }
            }
            catch { }
            return strLabel;
        }

        // Workbook names ending in _critical that refer to =1, with quotes
        // removed. IsCritical builds the expected name per item.
        private static HashSet<string> CriticalNames(Workbook wkb)
        {
            // Case-insensitive. Each name is tried on its own, so one unreadable name does not
            // drop the rest.
            HashSet<string> critical = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                foreach (Microsoft.Office.Interop.Excel.Name nm in wkb.Names)
                {
                    try
                    {
                        string strName = nm.Name;
                        if (!strName.EndsWith("_critical", StringComparison.OrdinalIgnoreCase)) continue;
                        object refers = nm.RefersTo;
                        // Only =1 flags a cell; any other value does not.
                        if (refers is string && ((string)refers).Trim() == "=1")
                        {
                            // Names created on a sheet carry the sheet
                            // qualifier.
                            critical.Add(strName.Replace("'", ""));
                        }
                    }
                    catch { }
                }
            }
            catch { }
            return critical;
        }

        /// <summary>
        /// Rebuilds the flag name from the sheet name and the cell's relative address; an output at
        /// Sheet1!$B$2 gives Sheet1!solvero_B2_critical. The sheet name is added unquoted to match
        /// the stored names, which had their quotes stripped. Every duplicate entry of one input
        /// cell builds the same name, so all of them are flagged together.
        /// </summary>
        private static bool IsCritical(HashSet<string> names, Item it)
        {
            string strAddr = it.Cell.get_Address(false, false, XlReferenceStyle.xlA1);
            string strName = it.Cell.Worksheet.Name + "!"
                + (it.Output ? "solvero_" : "solveri_") + strAddr + "_critical";
            return names.Contains(strName);
        }

        //! strJson is unused: the list depends only on the live model.
        public static string GetList(string strJson)
        {
            // A fresh problem per call, disposed in finally, so nothing is kept between requests.
            RSE.Problem prob = null;
            try
            {
                Workbook wkb = Global.Application.ActiveWorkbook;
                prob = new RSE.Problem();
                prob.RSInit(wkb, System.Type.Missing);

                // Labels are needed only here; the other entry points only match keys.
                List<Item> items = Items(prob, true);

                //! Workbook-wide critical markings, read once. Per-item lookup is
                //! a string build and a HashSet hit.
                HashSet<string> critical = CriticalNames(wkb);

                JArray outs = new JArray();
                JArray ins = new JArray();
                JArray sel = new JArray();
                foreach (Item it in items)
                {
                    (it.Output ? outs : ins).Add(new JObject(
                        new JProperty("id", it.Id), new JProperty("label", it.Label)));
                    if (IsCritical(critical, it)) sel.Add(it.Key);
                }
                //! The overlay opens with a selection, so default to the first
                //! output.
                if (sel.Count == 0 && outs.Count > 0) sel.Add("o:" + (string)outs[0]["id"]);

                int nSims = prob.Solver.NumSimulations;
                // Indices of the simulations already executed; nothing is asked for when the model
                // has no simulations.
                int[] iDone = nSims > 0 ? Global.ResourceLocator.ExecutedSims(prob) : new int[0];
                JObject o = new JObject(
                    new JProperty("outputs", outs),
                    new JProperty("inputs", ins),
                    new JProperty("selected", sel),
                    new JProperty("activeSheet", ((Worksheet)Global.Application.ActiveSheet).Name));
                o["statArgs"] = true;   // this engine accepts statistic arguments
                //! The flattened run: every parameter point of every executed
                //! simulation, indexed as simulation * points + point.
                using (Points pts = new Points(wkb))
                {
                    int nPoints = pts.Count;
                    JArray sims = new JArray();
                    // Executed simulations [0, 2] with 3 points give 0, 1, 2, 6, 7, 8.
                    foreach (int i in iDone)
                        for (int p = 0; p < nPoints; p++) sims.Add(i * nPoints + p);
                    o["numSimulations"] = nSims * nPoints;
                    o["sims"] = sims;
                    // The current simulation number less one, floored at 0, times the point count,
                    // plus the point the user's dimensions select. Current simulation 2, 3 points
                    // and selected point 1 give 4.
                    o["currentSim"] = Math.Max(0, Global.ResourceLocator.GetCurrentSim(wkb) - 1) * nPoints + pts.Current;
                    if (nPoints > 1) o["points"] = nPoints;
                    //! Parameter values per simulation, so the page can tag each
                    //! comparison series with the parameter settings it was run
                    //! under as well as its simulation number. The points are
                    //! then folded in as one more dimension.
                    JArray sp = new JArray();
                    // Simulation parameters are listed only with more than one simulation. Each
                    // per-simulation value is repeated once per point, and null fills slots beyond
                    // the parameter's values. With 2 simulations and 3 points, [a, b] becomes [a,
                    // a, a, b, b, b].
                    if (nSims > 1)
                    {
                        foreach (JToken d in SimParams(prob, nSims))
                        {
                            JArray dv = (JArray)d["values"];
                            JArray all = new JArray();
                            for (int i = 0; i < nSims * nPoints; i++)
                                all.Add(i / nPoints < dv.Count ? dv[i / nPoints] : JValue.CreateNull());
                            sp.Add(new JObject(new JProperty("name", d["name"]),
                                new JProperty("values", all)));
                        }
                    }
                    // With no simulations the point values are still produced for a single pass.
                    if (nPoints > 1) pts.AddParams(sp, Math.Max(1, nSims));
                    if (sp.Count > 0) o["simParams"] = sp;
                }
                return o.ToString(Newtonsoft.Json.Formatting.None);
            }
            catch (Exception e) { return Error(Global.ErrorMessage(e)); }
            finally { if (prob != null) prob.Dispose(); }
        }

        /// <summary>
        /// JSON has no NaN or infinity, so both become null.
        /// </summary>
        private static JToken Num(double d)
        {
            return double.IsNaN(d) || double.IsInfinity(d)
                ? (JToken)JValue.CreateNull() : new JValue(d);
        }

        // Value of every simulation parameter cell in simulation order.
        //  [{ name, values:[...] }]
        private static JArray SimParams(RSE.Problem prob, int nSims)
        {
            // A failure anywhere returns the entries gathered so far.
            JArray outs = new JArray();
            try
            {
                RSE.ParameterCollection coll = prob.Parameters;
                for (int p = 0; p < coll.Count; p++)
                {
                    RSE.Parameter par = coll[p];
                    if (par == null || par.ParameterType != RSE.Parameter_Type.Simulation) continue;
                    RSE.DoubleMatrix mat = par.AllValues;
                    Range rng = null;
                    try { rng = Global.Application.Range[par.Name]; } catch { }
                    // A name that does not resolve to a range counts as one element and is
                    // reported under the parameter's own name. Elements are capped by the matrix
                    // rows; row e is the element and column i the simulation.
                    int nCells = rng != null ? rng.Cells.Count : 1;
                    for (int e = 0; e < nCells && e < mat.Rows; e++)
                    {
                        //! One Range per element, so a multi-cell parameter keeps
                        //! its settings apart.
                        Range one = null;
                        // Cells is indexed from 1.
                        if (rng != null) one = (Range)rng.Cells[e + 1];
                        JArray vals = new JArray();
                        for (int i = 0; i < nSims; i++)
                            vals.Add(i < mat.Columns ? Num(mat[e, i]) : JValue.CreateNull());
                        outs.Add(new JObject(
                            new JProperty("name", one != null
                                ? ((string)DefinedName(one) ?? SheetAddress(one)) : par.Name),
                            new JProperty("values", vals)));
                    }
                }
            }
            catch { }
            return outs;
        }

        // Element e of a per-element result, NaN where it is missing.
        private static double Pick(double[] series, int e)
        {
            // Returns NaN when the statistic is null or too short for element e.
            return series == null || e >= series.Length ? double.NaN : series[e];
        }

        /// <summary>
        /// Maps a statistic key to the engine value for element e, with NaN for unknown keys. a1 is
        /// the level or argument for confidence, risk and percentile keys; semivariance and
        /// semideviation get -1 and -1e30 when a1 or a2 is absent. Range is computed here as
        /// maximum minus minimum.
        /// </summary>
        private static double Statistic(RSE.Statistics st, RSE.DoubleMatrix pct, string strKey,
            double a1, double a2, int e)
        {
            switch (strKey)
            {
                case "mean": return st.Mean[e];
                case "median": return st.Median[e];
                case "mode": return st.Mode[e];
                case "stdDev": return st.StdDev[e];
                case "variance": return st.Variance[e];
                case "skewness": return st.Skewness[e];
                case "kurtosis": return st.Kurtosis[e];
                case "min": return st.Minimum[e];
                case "max": return st.Maximum[e];
                case "range": return st.Maximum[e] - st.Minimum[e];
                case "meanabsdev": return st.MeanAbsDev[e];
                case "coeffvar": return st.CoeffVar[e];
                case "stderr": return st.StdErr[e];
                case "meanconf": return Pick(st.MeanCI(a1), e);
                case "stdevconf": return Pick(st.StdDevCI(a1), e);
                case "semivariance": return Pick(st.SemiVariance((int)(double.IsNaN(a1) ? -1 : a1), double.IsNaN(a2) ? -1e30 : a2), e);
                case "semideviation": return Pick(st.SemiDeviation((int)(double.IsNaN(a1) ? -1 : a1), double.IsNaN(a2) ? -1e30 : a2), e);
                case "valueatrisk": return Pick(st.ValueAtRisk(a1), e);
                case "condvalueatrisk": return Pick(st.CondValueAtRisk(a1), e);
                case "expectedloss": return st.ExpLoss[e];
                case "expectedlossratio": return st.ExpLossRatio[e];
                case "expectedgain": return st.ExpGain[e];
                case "expectedgainratio": return st.ExpGainRatio[e];
                case "expectedvaluemargin": return st.ExpValMargin[e];
                case "percentile":
                    //! Column = ROUND(a1 * 100) - 1, so 0.95 is column 94.
                    int nCol = (int)Math.Round(a1 * 100) - 1;
                    return pct == null || nCol < 0 || nCol >= pct.Columns ? double.NaN : pct[e, nCol];
                default: return double.NaN;
            }
        }

        //! strJson { id, sims:[flat index...], stats:[ {key,a1,a2} ], req }
        //! Pull side. One round trip returns one key for every requested
        //! simulation, so flipping a variable never recomputes.
        public static string GetStats(string strJson)
        {
            RSE.Problem prob = null;
            try
            {
                JObject args = JObject.Parse(strJson);
                // A missing id becomes an empty key, which matches no item and so yields the error
                // below.
                string strKey = (string)args["id"] ?? "";
                JArray sims = (JArray)args["sims"] ?? new JArray();
                JArray stats = (JArray)args["stats"] ?? new JArray();

                Workbook wkb = Global.Application.ActiveWorkbook;
                prob = new RSE.Problem();
                prob.RSInit(wkb, System.Type.Missing);
                List<Item> items = Items(prob, false);
                // The model is enumerated again and the key matched ignoring case, so it must be
                // built the same way GetList built it.
                Item it = items.Find(delegate (Item z)
                {
                    return string.Compare(z.Key, strKey, true) == 0;
                });
                if (it == null) return Error("The cell is no longer in the model.");

                JObject values = new JObject();
                // One array per statistic key, filled with one entry per requested index in
                // request order.
                foreach (JToken s in stats) values[(string)s["key"]] = new JArray();

                // Saved before any index is moved, so the user's view can be restored.
                int iSave = prob.Solver.SimulationIndex;
                Points pts = new Points(wkb);
                try
                {
                    //! Index points are flat over simulation and parameter point.
                    foreach (JToken idx in sims)
                    {
                        // The flat index is split back into simulation and point; with 3 points,
                        // index 7 is simulation 2, point 1. SimulationIndex is touched only when
                        // there is more than one simulation.
                        if (prob.Solver.NumSimulations > 1) prob.Solver.SimulationIndex = (int)idx / pts.Count;
                        if (pts.Count > 1) pts.Select((int)idx % pts.Count);
                        RSE.Statistics st = null;
                        RSE.DoubleMatrix pct = null;
                        try
                        {
                            if (it.Output)
                            {
                                RSE.Function f = prob.Model.IndexFunction[it.Index];
                                st = f.Statistics;
                                pct = f.Percentiles;
                            }
                            else
                            {
                                RSE.Variable v = prob.Model.IndexVariable[it.Index];
                                st = v.Statistics;
                                pct = v.Percentiles;
                            }
                        }
                        catch { }
                        foreach (JToken s in stats)
                        {
                            double d = double.NaN;
                            try
                            {
                                // An absent or null argument becomes NaN, which Statistic turns
                                // into its defaults.
                                double a1 = s["a1"] != null && s["a1"].Type != JTokenType.Null ? (double)s["a1"] : double.NaN;
                                double a2 = s["a2"] != null && s["a2"].Type != JTokenType.Null ? (double)s["a2"] : double.NaN;
                                if (st != null) d = Statistic(st, pct, (string)s["key"], a1, a2, it.Element);
                            }
                            catch { }
                            ((JArray)values[(string)s["key"]]).Add(Num(d));
                        }
                    }
                }
                finally
                {
                    // Both restores sit in finally, so a failure part-way through the loop still
                    // puts back the selections and the simulation index.
                    pts.Dispose();
                    //! The overlay's scan is not the user's results view.
                    if (prob.Solver.NumSimulations > 1) prob.Solver.SimulationIndex = iSave;
                }

                JObject o = new JObject(
                    new JProperty("req", args["req"]),
                    new JProperty("id", strKey),
                    new JProperty("sims", sims),
                    new JProperty("values", values));
                try
                {
                    object nf = it.Cell.NumberFormat;
                    // Only a string number format is passed on; anything else leaves the field
                    // out.
                    if (nf is string) o["numberFormat"] = (string)nf;
                }
                catch { }
                return o.ToString(Newtonsoft.Json.Formatting.None);
            }
            catch (Exception e) { return Error(Global.ErrorMessage(e)); }
            finally { if (prob != null) prob.Dispose(); }
        }

        // Row l of a matrix as a JSON array, non-finite entries dropped, read
        // in the matrix's storage order.
        private static JArray Row(RSE.DoubleMatrix m, int l)
        {
            // Reads row l from the flat storage in either order. In a 2 by 3 matrix, row 1 column
            // 0 sits at 1*3 + 0 = 3 when stored by row and at 0*2 + 1 = 1 when stored by column.
            // Non-finite trials are dropped, so the array can be shorter than the column count,
            // and a row past the end gives an empty array.
            JArray vals = new JArray();
            double[] all = m.InternalValues;
            int nRows = m.Rows, nCols = m.Columns;
            bool bByRow = m.ArrayOrder == RSE.Array_Order.ByRow;
            if (all == null || l >= nRows) return vals;
            for (int c = 0; c < nCols; c++)
            {
                double d = bByRow ? all[l * nCols + c] : all[c * nRows + l];
                if (!double.IsNaN(d) && !double.IsInfinity(d)) vals.Add(d);
            }
            return vals;
        }

        //! strJson { ids:[keys], sim:int }  sim < 0 = the current simulation
        //! Pull side. Only trial values are read; no statistics are computed.
        public static string GetData(string strJson)
        {
            RSE.Problem prob = null;
            try
            {
                JObject args = JObject.Parse(strJson);
                HashSet<string> want = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                JArray ids = (JArray)args["ids"] ?? new JArray();
                foreach (JToken t in ids) want.Add((string)t);
                // An absent or null sim means the current simulation.
                int nSim = (int?)args["sim"] ?? -1;

                Workbook wkb = Global.Application.ActiveWorkbook;
                prob = new RSE.Problem();
                prob.RSInit(wkb, System.Type.Missing);

                int iSave = prob.Solver.SimulationIndex;
                Points pts = new Points(wkb);
                // The default index points at the first parameter point of the current simulation,
                // not the point the user has selected; current simulation 2 with 3 points gives 3.
                if (nSim < 0) nSim = Math.Max(0, Global.ResourceLocator.GetCurrentSim(wkb) - 1) * pts.Count;
                JObject series = new JObject();
                try
                {
                    // Splits the flat index exactly as GetStats does.
                    if (prob.Solver.NumSimulations > 1) prob.Solver.SimulationIndex = nSim / pts.Count;
                    if (pts.Count > 1) pts.Select(nSim % pts.Count);
                    // Keyed by model entry, so the cells of one array range share a single trials
                    // matrix.
                    Dictionary<int, RSE.DoubleMatrix> outs = new Dictionary<int, RSE.DoubleMatrix>();
                    Dictionary<int, RSE.DoubleMatrix> inputs = new Dictionary<int, RSE.DoubleMatrix>();
                    foreach (Item it in Items(prob, false))
                    {
                        if (!want.Contains(it.Key)) continue;
                        JObject o = new JObject();
                        try
                        {
                            RSE.DoubleMatrix mat;
                            Dictionary<int, RSE.DoubleMatrix> cache = it.Output ? outs : inputs;
                            //! One AllTrials per model entry, not one per
                            //! element: the cells of an array range share it.
                            if (!cache.TryGetValue(it.Index, out mat))
                            {
                                mat = it.Output
                                    ? prob.Model.IndexFunction[it.Index].AllTrials
                                    : prob.Model.IndexVariable[it.Index].AllTrials;
                                cache[it.Index] = mat;
                            }
                            // Each cell takes the matrix row for its element.
                            o["trials"] = mat == null || mat.IsEmpty ? new JArray() : Row(mat, it.Element);
                        }
                        catch { o["trials"] = new JArray(); }
                        try
                        {
                            object nf = it.Cell.NumberFormat;
                            if (nf is string) o["numberFormat"] = (string)nf;
                        }
                        catch { }
                        series[it.Key] = o;
                    }
                }
                finally
                {
                    pts.Dispose();
                    //! The overlay's push is not the user's results view.
                    if (prob.Solver.NumSimulations > 1) prob.Solver.SimulationIndex = iSave;
                }
                // Echoes the resolved index, so a request with sim < 0 learns which index was
                // used.
                return new JObject(
                    new JProperty("sim", nSim),
                    new JProperty("series", series)).ToString(Newtonsoft.Json.Formatting.None);
            }
            catch (Exception e) { return Error(Global.ErrorMessage(e)); }
            finally { if (prob != null) prob.Dispose(); }
        }
    }
}
