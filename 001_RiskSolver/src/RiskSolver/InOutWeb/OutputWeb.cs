/*
 * Serves an output chart dialog as JSON and stores that dialog's settings in the workbook. GetData
 * resolves the requested cell, opens an RSE.Problem and moves the solver's simulation (or
 * optimization) index through every executed run. For each run it collects the cell's trials,
 * percentiles, statistics and, for simulations, its rank and moment sensitivities. It then
 * restores the original index in a finally block and appends the chart extras and axis bounds.
 * GetScatterInput returns one input's trials only after checking that its identifier still names
 * the same model variable, and Save writes the axis bounds, the chart options string and the
 * markers through ModelChartParams. Every public entry point catches all exceptions and returns an
 * error message instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Excel = Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using RiskSolver.SimModel;
using RiskSolver.UI.Charts;

namespace RiskSolver.InOutWeb
{
    static class OutputWeb
    {
        /// <summary>
        /// Upper bound on the inputs listed in each sensitivity kind (names, correlations and
        /// attached input trials).
        /// </summary>
        const int NumSensVars = 12;
        /// <summary>
        /// Upper bound on the ranked inputs requested from the engine when the scatter list is
        /// built.
        /// </summary>
        const int NumScatterVars = 100;
        /// <summary>
        /// Parameter name under which the chart options string is stored at the cell, sheet and
        /// workbook levels.
        /// </summary>
        const string ChartOptionsName = "ChOpts";

        /// <summary>
        /// Levels "1", "2" and "3" are the range, sheet and workbook levels, as LevelMarkers and
        /// SaveMarkers map them; they are also the "apply" value of every marker in the JSON.
        /// </summary>
        static readonly string[] MarkerLevels = { "1", "2", "3" };

        /// <summary>
        /// Output keys and input identifiers both use this form, so the dialog can match them
        /// across requests.
        /// </summary>
        static string SheetAddress(Excel.Range r)
        {
            // Single quotes in the sheet name are doubled, so sheet Q1's Data and cell B2 give
            // 'Q1''s Data'!$B$2.
            return "'" + r.Worksheet.Name.Replace("'", "''") + "'!" +
                r.get_Address(true, true, Excel.XlReferenceStyle.xlA1, false, Type.Missing);
        }

        /// <summary>
        /// Copies at most nMax values, so {1, NaN, 3} with nMax 2 gives [1, null]; JSON cannot hold
        /// NaN or infinities, so these become null, and a null array gives an empty array.
        /// </summary>
        static JArray ToJson(double[] values, int nMax)
        {
            JArray ar = new JArray();
            if (values != null)
            {
                for (int i = 0; i < values.Length && i < nMax; i++)
                    ar.Add(double.IsNaN(values[i]) || double.IsInfinity(values[i]) ? null : (JToken)values[i]);
            }
            return ar;
        }

        /// <summary>
        /// NaN for a null or empty array, which AddStat then leaves out.
        /// </summary>
        static double First(double[] values)
        {
            return values != null && values.Length > 0 ? values[0] : double.NaN;
        }

        /// <summary>Adds a statistic under the given name; statistics that throw
        /// or are not finite are left out.</summary>
        static void AddStat(JObject o, string strName, Func<double> get)
        {
            // Any exception from the engine is swallowed, so a statistic it cannot compute is
            // simply missing and the rest of the response still builds.
            try
            {
                double x = get();
                if (!double.IsNaN(x) && !double.IsInfinity(x)) o[strName] = x;
            }
            catch { }
        }

        /// <summary>
        /// Every statistic is read at element 0 of the engine's result; value at risk, conditional
        /// value at risk and both confidence intervals use level 0.95 and keep the first element.
        /// Because each entry may be dropped, the object can lack "mean", which OptResults checks
        /// before falling back to TrialStats.
        /// </summary>
        static JObject StatsJson(RSE.Statistics s)
        {
            JObject o = new JObject();
            AddStat(o, "mean", () => s.Mean[0]);
            AddStat(o, "stdDev", () => s.StdDev[0]);
            AddStat(o, "variance", () => s.Variance[0]);
            AddStat(o, "skewness", () => s.Skewness[0]);
            AddStat(o, "kurtosis", () => s.Kurtosis[0]);
            AddStat(o, "mode", () => s.Mode[0]);
            AddStat(o, "min", () => s.Minimum[0]);
            AddStat(o, "max", () => s.Maximum[0]);
            AddStat(o, "meanabsdev", () => s.MeanAbsDev[0]);
            AddStat(o, "semivariance", () => First(s.SemiVariance()));
            AddStat(o, "semideviation", () => First(s.SemiDeviation()));
            AddStat(o, "valueatrisk", () => First(s.ValueAtRisk(0.95)));
            AddStat(o, "condvalueatrisk", () => First(s.CondValueAtRisk(0.95)));
            AddStat(o, "meanconf", () => First(s.MeanCI(0.95)));
            AddStat(o, "stdevconf", () => First(s.StdDevCI(0.95)));
            AddStat(o, "coeffvar", () => s.CoeffVar[0]);
            AddStat(o, "stderr", () => s.StdErr[0]);
            AddStat(o, "expectedloss", () => s.ExpLoss[0]);
            AddStat(o, "expectedlossratio", () => s.ExpLossRatio[0]);
            AddStat(o, "expectedgain", () => s.ExpGain[0]);
            AddStat(o, "expectedgainratio", () => s.ExpGainRatio[0]);
            AddStat(o, "expectedvaluemargin", () => s.ExpValMargin[0]);
            return o;
        }

        /// <summary>Identifier of a variable (its sheet address, with "(n)" for later
        /// distributions of a multi-distribution cell) and its label.</summary>
        internal static void VarIdAndLabel(RSE.Problem prob, int vix, string strParent, out string strId, out string strLabel)
        {
            // The model variable's name is resolved as an Excel range, which gives both the cell
            // for the identifier and the formula for the label.
            string strExt = prob.Model.IndexVariable[vix].Name;
            Excel.Range rCell = (Excel.Range)Global.Application.Range[strExt, Type.Missing];
            bool bMulti = IsMultiDist(rCell);
            // The occurrence is the variable's place among the cell's model positions; an IndexOf
            // of -1 is clamped to 0, so an unmatched variable counts as the first occurrence.
            int iOcc = bMulti ? Math.Max(0, DistPositions(prob, rCell).IndexOf(vix)) : 0;
            // The third distribution in 'S'!$C$4 becomes 'S'!$C$4(3), while the first gets no
            // suffix; FindVariable parses this form back.
            strId = SheetAddress(rCell) + (iOcc > 0 ? "(" + (iOcc + 1) + ")" : "");

            // For multi-distribution cells the label gains ": " and the call text of that
            // occurrence; if the formula cannot be read, the base label stays.
            strLabel = Global.ResourceLocator.GetDistName2(strExt, strParent);
            try
            {
                string strFormula = rCell.Formula as string;
                if (bMulti)
                {
                    string strDist = DistributionParser.DistCallText(strFormula, iOcc);
                    if (strDist != "") strLabel += ": " + strDist;
                }
            }
            catch { }
        }

        /// <summary>A single cell whose formula holds more than one distribution.</summary>
        static bool IsMultiDist(Excel.Range r)
        {
            try
            {
                // Only a single cell counts, and a formula that is not a string gives null and so
                // false; at least two distribution calls must be found.
                string strFormula = r.Cells.Count == 1 ? r.Formula as string : null;
                return strFormula != null && DistributionParser.FindDistPositions(strFormula).Count > 1;
            }
            catch { return false; }
        }

        /// <summary>Model positions of the given cell in every variable whose range holds it.</summary>
        static List<int> DistPositions(RSE.Problem prob, Excel.Range rCell)
        {
            // Walks the problem's variables in order and keeps in iBase the sum of earlier sizes,
            // so a match gives the cell's model position: the variable's start plus its offset
            // inside the variable's areas.
            List<int> list = new List<int>();
            string strSheet = rCell.Worksheet.Name;
            string strAddr = rCell.get_Address(true, true, Excel.XlReferenceStyle.xlA1, false, Type.Missing);
            int iRow = rCell.Row, iCol = rCell.Column;
            int nVars = prob.Variables.Count;
            int iBase = 0;
            for (int i = 0; i < nVars; i++)
            {
                RSE.Variable v = prob.Variables[i];
                string strName = v.Name;
                string strRange = strName.Substring(strName.LastIndexOf('!') + 1);
                int nSize = v.Size;
                // Only variables whose range text is a block, a union, or the same address once
                // '$' is removed are resolved through Excel; any other variable cannot hold the
                // cell.
                if (strRange.IndexOf(':') >= 0 || strRange.IndexOf(',') >= 0 ||
                    strRange.Replace("$", "") == strAddr.Replace("$", ""))
                {
                    try
                    {
                        Excel.Range rVar = (Excel.Range)Global.Application.Range[strName, Type.Missing];
                        int iOffset = 0;
                        // The sheet must match as well, since row and column alone can match a
                        // block on another sheet.
                        if (rVar.Worksheet.Name == strSheet)
                        {
                            foreach (Excel.Range area in rVar.Areas)
                            {
                                int rr = area.Row, cc = area.Column, nr = area.Rows.Count, nc = area.Columns.Count;
                                if (iRow >= rr && iRow < rr + nr && iCol >= cc && iCol < cc + nc)
                                {
                                    // Row-major offset inside the area, after the cells of earlier
                                    // areas; for a variable B2:D3 (nc 3), cell C3 gives (3-2)*3 +
                                    // (3-2) = 4, plus iBase.
                                    list.Add(iBase + iOffset + (iRow - rr) * nc + (iCol - cc));
                                    break;
                                }
                                iOffset += nr * nc;
                            }
                        }
                    }
                    catch { }
                }
                // Advanced for every variable, matched or not, so later positions stay counted
                // from the start of the model.
                iBase += nSize;
            }
            return list;
        }

        /// <summary>
        /// Removes quotes and '$' and lowers case, so 'Sheet 1'!$A$1 becomes sheet 1!a1 and label
        /// lookups ignore those differences.
        /// </summary>
        static string LabelKey(string strName) { return strName.Replace("'", "").Replace("$", "").ToLowerInvariant(); }

        /// <summary>
        /// Requests the nObs inputs that the engine ranks highest for this function. The first nTop
        /// sampled ones go to names, correlations and input trials under keys built from strKind,
        /// while the scatter call keeps every sampled one for the scatter list.
        /// </summary>
        static void AddSensitivity(RSE.Problem prob, RSE.Function f, RSE.Sens_Type st, string strKind,
            string strParent, int nMaxIn, bool bScatter, JObject o, JObject inputs, JObject labels)
        {
            int nUncertain = prob.Model.NumVariables[RSE.Variable_Type.Uncertain];
            if (nUncertain <= 0) return;
            // With 30 uncertain variables, nTop is 12 and nObs is 30 for the scatter call; for the
            // other call nObs is 12.
            int nTop = Math.Min(NumSensVars, nUncertain);
            int nObs = bScatter ? Math.Min(NumScatterVars, nUncertain) : nTop;
            RSE.DoubleMatrix dmInd;
            RSE.DoubleMatrix dmVal = f.GetSensitivity(st, nObs, out dmInd);

            JArray names = new JArray(), correls = new JArray(), scNames = new JArray(), scIndex = new JArray();
            int nRecomputed = 0;
            // If the engine returns no matrices, nothing is written to o, not even empty arrays.
            if (dmVal == null || dmInd == null) return;
            for (int i = 0; i < nObs; i++)
            {
                // Row 0 of dmInd holds model variable indices in ranking order.
                int vix = (int)dmInd[0, i];
                double dCorr = dmVal[0, vix];

                // Unsampled inputs are left out of every list and counted, so scatterTotal
                // excludes them.
                if (Unsampled(prob, vix)) { nRecomputed++; continue; }

                string strId, strLabel;
                VarIdAndLabel(prob, vix, strParent, out strId, out strLabel);
                // The labels object is shared by both kinds and all simulations; an input seen
                // again writes the same key.
                labels[LabelKey(strId)] = strLabel;
                scNames.Add(strId); scIndex.Add(vix);
                // The test uses names.Count, not i, so skipped inputs do not use up the top slots.
                if (names.Count < nTop)
                {
                    names.Add(strId);
                    // A non-finite correlation is sent as 0.
                    correls.Add(double.IsNaN(dCorr) || double.IsInfinity(dCorr) ? 0.0 : dCorr);
                    // Trials are attached once per identifier in this simulation's inputs, so the
                    // rank and moment calls share them; a failure leaves that input without
                    // trials.
                    if (inputs[strId] == null)
                    {
                        try { inputs[strId] = ToJson(prob.Model.IndexVariable[vix].AllTrials.InternalValues, nMaxIn); }
                        catch { }
                    }
                }
            }
            // Produces keys such as "rankNames" and "rankcorrels", or "momentNames" and
            // "momentcorrels".
            o[strKind + "Names"] = names; o[strKind + "correls"] = correls;
            if (bScatter)
            {
                o["scatterNames"] = scNames; o["scatterIndices"] = scIndex;
                // Number of uncertain inputs that have kept trials, which can exceed the
                // scatterNames sent when more than 100 exist.
                o["scatterTotal"] = nUncertain - nRecomputed;
            }
        }

        /// <summary>Trial sample not kept (all NaN): no output depends on the variable.</summary>
        static bool Unsampled(RSE.Problem prob, int vix)
        {
            // A null array, an empty array or an array with no finite value counts as unsampled;
            // an exception counts as sampled.
            try
            {
                double[] values = prob.Model.IndexVariable[vix].AllTrials.InternalValues;
                if (values == null) return true;
                foreach (double d in values)
                    if (!double.IsNaN(d) && !double.IsInfinity(d)) return false;
                return true;
            }
            catch { return false; }
        }

        /// <summary>Number format, active sheet, input/output flags, the chart options
        /// of each level and the markers of a range.</summary>
        internal static JObject ChartExtras(Excel.Range r, bool bInput)
        {
            // Each piece is tried on its own, so a failing read only leaves out its key.
            JObject o = new JObject();
            JObject opts = new JObject();
            // Only a string number format is copied; any other value leaves the key out.
            try { object fmt = r.NumberFormat; if (fmt is string) o["numberFormat"] = (string)fmt; } catch { }
            try { o["activeSheet"] = ((Excel.Worksheet)Global.Application.ActiveSheet).Name; } catch { }
            try
            {
                Excel.Workbook wbBase = (Excel.Workbook)r.Worksheet.Parent;
                string s1;
                bool isIn, isOut;
                // The address is passed in external form, with the workbook, to the input/output
                // check.
                Global.DoesContainInputOutput(wbBase, r.get_Address(true, true, Excel.XlReferenceStyle.xlA1, true, Type.Missing), out isIn, out isOut, out s1, out s1);
                o["isInput"] = isIn; o["isOutput"] = isOut;
            }
            catch { }

            // Chart options of the cell, sheet and workbook levels.
            Excel.Workbook wb = (Excel.Workbook)r.Worksheet.Parent;
            // Options come from one ModelChartParams for the workbook, which the using block
            // disposes; empty or non-string values are left out of chartOptions.
            using (ModelChartParams p = new ModelChartParams(wb, bInput))
            {
                string s, sc;
                if ((s = p.GetParam(r, ChartOptionsName, "", true) as string) != null && s != "") opts["cell"] = s;
                if ((sc = p.GetParam(r.Worksheet, ChartOptionsName, "", true) as string) != null && sc != "") opts["sheet"] = sc;
                if ((s = p.GetParam(ChartOptionsName, "") as string) != null && s != "") opts["workbook"] = s;
            }
            o["chartOptions"] = opts;

            o["markerList"] = ReadMarkers(r, bInput);
            return o;
        }

        /// <summary>
        /// "1" reads the range, "2" its sheet and any other level the workbook; an exception or a
        /// value that is not Markers gives null.
        /// </summary>
        static Markers LevelMarkers(ModelChartParams p, Excel.Range r, string strLevel)
        {
            try
            {
                return strLevel == "1" ? p.GetParam(r, "ISpMarkers", null, true) as Markers
                    : strLevel == "2" ? p.GetParam(r.Worksheet, "ISpMarkers", null, true) as Markers
                    : p.GetParam("ISpMarkers", null) as Markers;
            }
            catch { return null; }
        }

        /// <summary>
        /// Markers of all three levels go into one flat array, in level order, each tagged with its
        /// level in "apply" so SaveMarkers can split them again. A failure part way returns the
        /// entries collected so far.
        /// </summary>
        static JArray ReadMarkers(Excel.Range r, bool bInput)
        {
            JArray ar = new JArray();
            try
            {
                Excel.Workbook wb = (Excel.Workbook)r.Worksheet.Parent;
                using (ModelChartParams p = new ModelChartParams(wb, bInput))
                {
                    foreach (string strLevel in MarkerLevels)
                    {
                        Markers markers = LevelMarkers(p, r, strLevel);
                        for (int i = 0; markers != null && i < markers.Count; i++)
                        {
                            // The colour is written as lowercase hex, so R 255, G 128, B 0 gives
                            // #ff8000, and a non-finite value is sent as 0.
                            Marker m = markers[i];
                            ar.Add(new JObject
                            {
                                { "apply", strLevel },
                                { "type", (int)m.MarkerType },
                                { "value", double.IsNaN(m.Value) || double.IsInfinity(m.Value) ? 0.0 : m.Value },
                                { "visible", m.Visible }, { "showDescription", m.ShowDescription },
                                { "color", "#" + m.Color.R.ToString("x2") + m.Color.G.ToString("x2") + m.Color.B.ToString("x2") },
                                { "name", m.Name ?? "" }, { "description", m.Label ?? "" }
                            });
                        }
                    }
                }
            }
            catch { }
            return ar;
        }

        /// <summary>Saves the markers of each level; an empty list only replaces
        /// a level that already had markers.</summary>
        internal static void SaveMarkers(Excel.Range r, JArray markers, bool bInput)
        {
            // A null list leaves every level as it is.
            if (markers == null) return;
            Excel.Workbook wb = (Excel.Workbook)r.Worksheet.Parent;
            foreach (string strLevel in MarkerLevels)
            {
                // Each level gets its own list and, below, its own ModelChartParams.
                Markers ms = new Markers();
                foreach (JToken jt in markers)
                {
                    JObject o = jt as JObject;
                    // A marker without "apply" belongs to level "1".
                    if (o == null || ((string)o["apply"] ?? "1") != strLevel) continue;
                    // The colour is parsed as hex without '#', so "#ff8000" gives 0xFF8000, split
                    // below into 255, 128 and 0; text that does not parse gives 0.
                    string strColor = ((string)o["color"] ?? "#000000").TrimStart('#');
                    int nColor = 0;
                    int.TryParse(strColor, NumberStyles.HexNumber, null, out nColor);
                    // A value that does not parse stays 0.
                    double value = 0; double.TryParse((string)o["value"] ?? "0", NumberStyles.Float, CultureInfo.InvariantCulture, out value);
                    // Builds the marker from semicolon-separated fields: a leading 100, type,
                    // value, visible and showDescription as 1 or 0 (default 1), red, green, blue,
                    // name and description. Semicolons in the name become commas so they cannot
                    // split its field.
                    Marker m = new Marker("100;" + ((int?)o["type"] ?? 0) + ";" + value + ";" +
                        ((bool?)o["visible"] ?? true ? 1 : 0) + ";" + ((bool?)o["showDescription"] ?? true ? 1 : 0) + ";" +
                        ((nColor >> 16) & 255) + ";" + ((nColor >> 8) & 255) + ";" + (nColor & 255) + ";" +
                        ((string)o["name"] ?? "").Replace(";", ",") + ";" + (string)o["description"]);
                    // The marker is linked to its list and then added to it.
                    m._Parent = ms; ms._Values.Add(m);
                }
                using (ModelChartParams p = new ModelChartParams(wb, bInput))
                {
                    Markers existing = LevelMarkers(p, r, strLevel);
                    // A level with no markers given and none stored is not written; continue still
                    // disposes p.
                    if (ms.Count == 0 && (existing == null || existing.Count == 0)) continue;
                    if (strLevel == "1") p.SetParam(r, "ISpMarkers", ms);
                    else if (strLevel == "2") p.SetParam(r.Worksheet, "ISpMarkers", ms);
                    else p.SetParam("ISpMarkers", ms);
                    // The new list is applied at the scope that matches its level.
                    p.Apply(strLevel == "3" ? ParamsLevel.Workbook
                        : strLevel == "2" ? ParamsLevel.Worksheet : ParamsLevel.Range);
                }
            }
        }

        /// <summary>Saves the chart options string of the range and applies it
        /// at the requested level.</summary>
        internal static void SaveChartOptions(Excel.Range r, JObject opts, bool bInput)
        {
            // Nothing is saved unless the options carry a "value".
            if (opts == null || opts["value"] == null) return;
            Excel.Workbook wb = (Excel.Workbook)r.Worksheet.Parent;
            using (ModelChartParams p = new ModelChartParams(wb, bInput))
            {
                // A missing or unknown level is treated as cell, and the parameter is always set
                // on the range, so the level only chooses the scope that Apply uses.
                string strLevel = (string)opts["level"] ?? "cell";
                p.SetParam(r, ChartOptionsName, (string)opts["value"]);
                p.Apply(strLevel == "workbook" ? ParamsLevel.Workbook
                    : strLevel == "sheet" ? ParamsLevel.Worksheet : ParamsLevel.Range);
            }
        }

        /// <summary>
        /// Drops NaN and infinities and sorts the rest in ascending order; values must not be null.
        /// </summary>
        static double[] SortedFinite(double[] values)
        {
            List<double> list = new List<double>();
            foreach (double x in values)
                if (!double.IsNaN(x) && !double.IsInfinity(x)) list.Add(x);
            list.Sort();
            return list.ToArray();
        }

        /// <summary>Percentiles 1..99 interpolated from the sorted finite trials.</summary>
        static JArray TrialPercentiles(double[] values)
        {
            // Each percentile interpolates linearly between order statistics at rank (n-1)*p/100.
            // For {10, 20, 30, 40, 50} and p 30, q is 1.2 and i is 1, which gives 20 + 0.2*10 =
            // 22.
            double[] s = SortedFinite(values);
            JArray ar = new JArray();
            // No finite trials gives an empty array.
            for (int p = 1; p <= 99 && s.Length != 0; p++)
            {
                double q = (s.Length - 1) * p / 100.0;
                int i = (int)Math.Floor(q);
                // The else branch only applies when a single value remains: then q is 0 and that
                // value is every percentile.
                ar.Add(i + 1 < s.Length ? s[i] + (q - i) * (s[i + 1] - s[i]) : s[s.Length - 1]);
            }
            return ar;
        }

        /// <summary>
        /// Fallback statistics from the finite trials: sample variance with n-1, and skewness and
        /// kurtosis from population moments (kurtosis not reduced by 3). For {1, 2, 3}, mean is 2,
        /// variance 1, stdDev 1, skewness 0, kurtosis (2/3)/(4/9) = 1.5 and stderr 1/√3.
        /// </summary>
        static JObject TrialStats(double[] values)
        {
            double[] s = SortedFinite(values);
            JObject o = new JObject();
            int n = s.Length;
            // No finite trials gives an empty object.
            if (n == 0) return o;
            double mean = 0, svar = 0, s3 = 0, s4 = 0;
            foreach (double x in s) mean += x;
            mean /= n;
            foreach (double x in s) { double u = x - mean; svar += u * u; s3 += u * u * u; s4 += u * u * u * u; }
            double var = n > 1 ? svar / (n - 1) : 0.0, sd = Math.Sqrt(var), vp = svar / n;
            o["mean"] = mean; o["variance"] = var; o["stdDev"] = sd;
            o["min"] = s[0]; o["max"] = s[n - 1];
            // Left out when all trials are equal, since the population variance is then 0.
            if (vp > 0) { o["skewness"] = (s3 / n) / Math.Pow(vp, 1.5); o["kurtosis"] = (s4 / n) / (vp * vp); }
            // Left out for a zero mean; the mean's absolute value keeps the ratio non-negative.
            if (mean != 0) o["coeffvar"] = sd / Math.Abs(mean);
            o["stderr"] = sd / Math.Sqrt(n);
            return o;
        }

        static void AddNames(JObject o, string strExt, string strKey)
        {
            // The range name is preferred for friendlyName, with the sheet-qualified key used when
            // there is none or it cannot be read.
            string friendly = ""; try { friendly = Global.ResourceLocator.GetRangeName(strExt); } catch { }
            o["friendlyName"] = string.IsNullOrEmpty(friendly) ? strKey : friendly;
            string psiName = Global.ResourceLocator.GetOutputName(strExt);
            // Without an output name, the distribution name is used, unless it only echoes the
            // address back.
            if (string.IsNullOrEmpty(psiName))
            {
                psiName = Global.ResourceLocator.GetDistName2(strExt, null);
                if (psiName == strExt) psiName = "";
            }
            if (!string.IsNullOrEmpty(psiName)) o["psiName"] = psiName;
        }

        /// <summary>Results of a variable or function for each executed optimization.</summary>
        static JObject OptResults(RSE.Problem prob, string strExt, string strKey)
        {
            // With no optimizations ar holds -1: one pass reads the current results, stores them
            // under "0", and the index is neither changed nor restored.
            int nOpts = prob.Solver.NumOptimizations;
            int[] ar = new int[] { -1 };
            int current = 0;
            if (nOpts > 0)
            {
                // The exception reaches GetData's handler, which returns it as an error object.
                if (Global.ResourceLocator.GetExecutedNumOpts(prob) == 0 || !Global.ResourceLocator.GetOptDataAvail(prob))
                    throw new InvalidOperationException("No optimization data is available yet.");
                ar = Global.ResourceLocator.ExecutedOpts(prob);
                current = prob.Solver.OptimizationIndex;
            }
            JObject result = new JObject();
            result["kind"] = "optimization"; result["numSimulations"] = Math.Max(nOpts, 1);
            result["currentSim"] = current; result["activeSheet"] = ((Excel.Worksheet)Global.Application.ActiveSheet).Name;
            try
            {
                foreach (int pos in ar)
                {
                    // The optimization index selects whose results the model reports; the finally
                    // block below restores it even after an exception.
                    if (pos >= 0) prob.Solver.OptimizationIndex = pos;
                    RSE.Variable v = null; RSE.Function f = null;
                    // Any exception from the variable lookup makes the name be tried as a
                    // function.
                    try { v = prob.Model.NameVariable[strExt]; } catch { f = prob.Model.NameFunction[strExt]; }
                    RSE.DoubleMatrix trials = v != null ? v.AllTrials : f.AllTrials;
                    if (trials == null || trials.IsEmpty) continue;
                    double[] values = trials.InternalValues;
                    JObject osim = new JObject(), inputs = new JObject();
                    AddNames(osim, strExt, strKey);
                    osim["trialValues"] = ToJson(values, int.MaxValue);
                    // Engine percentiles are used when available, otherwise 99 interpolated ones.
                    try { osim["percentiles"] = ToJson((v != null ? v.Percentiles : f.Percentiles).InternalValues, int.MaxValue); }
                    catch { osim["percentiles"] = TrialPercentiles(values); }
                    JObject sm = null;
                    try { sm = StatsJson(v != null ? v.Statistics : f.Statistics); } catch { }
                    // Engine statistics are used only if they include a mean; otherwise they come
                    // from the trials.
                    osim["statistics"] = sm != null && sm["mean"] != null ? sm : TrialStats(values);
                    inputs["outputs"] = new JObject(new JProperty(strKey, osim));
                    // Optimization entries carry no sensitivities, so inputs stays empty.
                    inputs["inputs"] = new JObject();
                    result[Math.Max(pos, 0).ToString()] = inputs;
                }
            }
            finally
            {
                if (nOpts > 0) prob.Solver.OptimizationIndex = current;
            }
            return result;
        }

        /// <summary>Trial values, percentiles, statistics and sensitivities of an output
        /// cell for every executed simulation, as the JSON the output charts load.</summary>
        public static string GetData(string strJson)
        {
            RSE.Problem prob = null;
            try
            {
                // Reads "cell", "maxInputTrials" (default 200) and "opt" from the request.
                JObject req = JObject.Parse(strJson);
                string strAddr = (string)req["cell"] ?? "";
                int nMaxIn = (int?)req["maxInputTrials"] ?? 200;
                Excel.Range r = (Excel.Range)Global.Application.Range[strAddr, Type.Missing];
                Excel.Workbook wb = (Excel.Workbook)r.Worksheet.Parent;
                // The external address names the function in the model, while strKey is the
                // sheet-qualified key used in the JSON.
                string strAddress = r.get_Address(true, true, Excel.XlReferenceStyle.xlA1, true, Type.Missing);
                string strKey = SheetAddress(r);

                prob = new RSE.Problem();
                // The optimization path initialises on the worksheet and returns early; the outer
                // finally still disposes prob.
                if ((bool?)req["opt"] == true)
                {
                    prob.RSInit(r.Worksheet);
                    JObject opt = new JObject();
                    opt["simResults"] = OptResults(prob, strAddress, strKey);
                    opt["distLabels"] = new JObject();
                    foreach (JProperty jp in ChartExtras(r, false).Properties()) opt[jp.Name] = jp.Value;
                    return opt.ToString(Formatting.None);
                }
                prob.RSInit(wb, Type.Missing);
                // The current simulation is shifted from 1-based to 0-based, and orig is kept so
                // the index can be restored.
                int nSims = prob.Solver.NumSimulations, current = Global.ResourceLocator.GetCurrentSim(wb) - 1, orig = prob.Solver.SimulationIndex;
                // Only executed simulations are visited; with none defined the loop is skipped.
                int[] ar = nSims > 0 ? Global.ResourceLocator.ExecutedSims(prob) : new int[0];

                JObject results = new JObject();
                JObject dictLabels = new JObject();
                results["numSimulations"] = nSims; results["currentSim"] = current;
                results["activeSheet"] = ((Excel.Worksheet)Global.Application.ActiveSheet).Name;
                try
                {
                    foreach (int s in ar)
                    {
                        prob.Solver.SimulationIndex = s;
                        RSE.Function f = prob.Model.NameFunction[strAddress];
                        JObject osim = new JObject(), inputs = new JObject(), entry = new JObject();
                        // A missing function or one without trials leaves that simulation out of
                        // results.
                        if (f == null || f.AllTrials.IsEmpty) continue;

                        AddNames(osim, strAddress, strKey);
                        osim["trialValues"] = ToJson(f.AllTrials.InternalValues, int.MaxValue);
                        osim["percentiles"] = ToJson(f.Percentiles.InternalValues, int.MaxValue);
                        osim["statistics"] = StatsJson(f.Statistics);

                        // The rank call also builds the scatter list; both calls fill the same
                        // inputs and labels, and a failure in either still keeps the output's own
                        // data.
                        try
                        {
                            AddSensitivity(prob, f, RSE.Sens_Type.RankCorr, "rank", strAddress, nMaxIn, true, osim, inputs, dictLabels);
                            AddSensitivity(prob, f, RSE.Sens_Type.MomentCorr, "moment", strAddress, nMaxIn, false, osim, inputs, dictLabels);
                        }
                        catch { }

                        entry["outputs"] = new JObject(new JProperty(strKey, osim));
                        entry["inputs"] = inputs;
                        // Each simulation's entry is keyed by its index as text.
                        results[s.ToString()] = entry;
                    }
                }
                finally
                {
                    if (nSims > 0) prob.Solver.SimulationIndex = orig;
                }

                JObject resp = new JObject();
                resp["simResults"] = results; resp["distLabels"] = dictLabels;
                // Fitted distributions are added only when FitWeb returns a list.
                JArray fitDists = FitWeb.TakeOutputFits(strAddress);
                if (fitDists != null) resp["fitDists"] = fitDists;
                // Number format, sheet, chart options and markers, then the axis bounds.
                foreach (JProperty jp in ChartExtras(r, false).Properties()) resp[jp.Name] = jp.Value;
                using (ModelChartParams p = new ModelChartParams(wb, false))
                {
                    // Missing bounds default to infinities, which mean no bound, so only finite
                    // bounds reach axisoptions; Save writes infinities back for cleared bounds.
                    double xmin = (double)p.GetParam(r, "CRMin", double.NegativeInfinity, true);
                    double xmax = (double)p.GetParam(r, "CRMax", double.PositiveInfinity, true);
                    JObject axis = new JObject();
                    if (!double.IsInfinity(xmin) && !double.IsNaN(xmin)) axis["min"] = xmin;
                    if (!double.IsInfinity(xmax) && !double.IsNaN(xmax)) axis["max"] = xmax;
                    resp["axisoptions"] = axis;
                }
                return resp.ToString(Formatting.None);
            }
            catch (Exception ex)
            {
                // Any failure becomes a JSON object with a single "error" member.
                return new JObject(new JProperty("error", Global.ErrorMessage(ex))).ToString(Formatting.None);
            }
            finally
            {
                // The problem is disposed on every path, including the early optimization return.
                if (prob != null) prob.Dispose();
            }
        }

        /// <summary>Model variable (or occurrence of a multi-distribution cell) for the scatter identifier.</summary>
        static int FindVariable(RSE.Problem prob, string strId)
        {
            // Splits a trailing "(n)" from the identifier, so 'S'!$C$4(3) gives address 'S'!$C$4
            // and occurrence 3; a suffix that is not a number leaves the whole identifier as the
            // address.
            int occ = 1;
            int iDot = strId.EndsWith(")") ? strId.LastIndexOf('(') : -1, iNum;
            string strExt = strId;
            if (iDot > 0 && int.TryParse(strId.Substring(iDot + 1, strId.Length - iDot - 2), out iNum))
            { strExt = strId.Substring(0, iDot); occ = iNum; }
            else occ = 1;

            try
            {
                Excel.Range rVar = (Excel.Range)Global.Application.Range[strExt, Type.Missing];
                // A cell with a single distribution only has occurrence 1, which is looked up by
                // name.
                if (!IsMultiDist(rVar))
                    return occ == 1 ? prob.Model.NameVariable[strExt].Position : -1;
                List<int> positions = DistPositions(prob, rVar);
                // The 1-based occurrence picks from the cell's model positions; anything out of
                // range or failing gives -1.
                if (occ >= 1 && occ <= positions.Count) return positions[occ - 1];
            }
            catch { }
            return -1;
        }

        /// <summary>Executed trials of one input variable or distribution occurrence.</summary>
        public static string GetScatterInput(string strJson)
        {
            RSE.Problem prob = null;
            try
            {
                // An "index" in the request is used as it stands; the identifier is resolved only
                // when the index is missing or negative.
                JObject req = JObject.Parse(strJson);
                string strAddr = (string)req["cell"] ?? "";
                string strId = (string)req["id"] ?? "";
                int sim = (int?)req["sim"] ?? 0;
                int vix = (int?)req["index"] ?? -1;
                int nLimit = (int?)req["limit"] ?? 200;
                Excel.Range r = (Excel.Range)Global.Application.Range[strAddr, Type.Missing];
                // The external address of the output cell is passed to VarIdAndLabel as the parent
                // of the label.
                string strKey = r.get_Address(true, true, Excel.XlReferenceStyle.xlA1, true, Type.Missing);
                JObject result = new JObject();
                result["sim"] = sim; result["id"] = strId;

                prob = new RSE.Problem();
                prob.RSInit(((Excel.Workbook)r.Worksheet.Parent), Type.Missing);
                int orig = prob.Solver.SimulationIndex;
                try
                {
                    // The requested simulation is selected before lookups so the trials read are
                    // that run's; the index is restored in the finally block.
                    if (prob.Solver.NumSimulations > 0) prob.Solver.SimulationIndex = sim;
                    if (vix < 0 && strId != "") vix = FindVariable(prob, strId);

                    string strCur;
                    if (vix >= 0 && vix < prob.Model.NumVariables[RSE.Variable_Type.All])
                    {
                        string strParent;
                        // Only the recomputed identifier is used; the label output is discarded.
                        VarIdAndLabel(prob, vix, strKey, out strCur, out strParent);
                    }
                    else strCur = null;

                    // A case-insensitive mismatch, including an index out of range where strCur is
                    // null, means the index no longer names the dialog's input.
                    if (!string.Equals(strCur, strId, StringComparison.OrdinalIgnoreCase))
                        result["error"] = "The model has changed since this dialog opened: run the simulation again.";
                    else if (Unsampled(prob, vix))
                        result["error"] = "No trials were kept for this input, as no output depends on it.";
                    else result["trials"] = ToJson(prob.Model.IndexVariable[vix].AllTrials.InternalValues, nLimit);
                }
                finally
                {
                    // Restored under the same condition used to change it.
                    if (prob.Solver.NumSimulations > 0) prob.Solver.SimulationIndex = orig;
                }
                return result.ToString(Formatting.None);
            }
            catch (Exception ex)
            {
                return new JObject(new JProperty("error", Global.ErrorMessage(ex))).ToString(Formatting.None);
            }
            finally
            {
                if (prob != null) prob.Dispose();
            }
        }

        /// <summary>Saves the axis range, chart options and markers of an output cell.</summary>
        public static string Save(string strJson)
        {
            // Reads "address", "axisoptions", "chartOptions" and "markerList" from the request.
            try
            {
                JObject req = JObject.Parse(strJson);
                JObject axis = req["axisoptions"] as JObject;
                Excel.Range r = (Excel.Range)Global.Application.Range[(string)req["address"], Type.Missing];
                Excel.Workbook wb = (Excel.Workbook)r.Worksheet.Parent;
                JObject cfg = req["chartOptions"] as JObject;
                if (axis != null)
                {
                    using (ModelChartParams p = new ModelChartParams(wb, false))
                    {
                        // A missing or null bound is stored as an infinity, which GetData reads
                        // back as no bound.
                        p.SetParam(r, "CRMin", axis["min"] != null && axis["min"].Type != JTokenType.Null ? (double)axis["min"] : double.NegativeInfinity);
                        p.SetParam(r, "CRMax", axis["max"] != null && axis["max"].Type != JTokenType.Null ? (double)axis["max"] : double.PositiveInfinity);
                        p.Apply(ParamsLevel.Range);
                    }
                }
                SaveChartOptions(r, cfg, false);
                SaveMarkers(r, req["markerList"] as JArray, false);
                // An empty string signals success; a failure returns the plain message text, not
                // JSON.
                return "";
            }
            catch (Exception ex) { return Global.ErrorMessage(ex); }
        }
    }
}
