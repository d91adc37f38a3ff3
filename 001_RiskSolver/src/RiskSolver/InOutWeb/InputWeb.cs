/*
 * Builds the JSON data for a page that shows and edits an input cell's probability distribution,
 * and writes an edited formula back to the workbook. GetData and the public Evaluate parse the
 * page's JSON request and pass a range and formula to the private Evaluate. The private Evaluate
 * builds a distribution object through DistributionParser and collects chart arrays, percentiles,
 * moments and bounds. When the formula has a PsiCompound argument, AddCompoundMoments adds the
 * moments of the aggregate sum. Save enters the formula in every cell of the range and stores
 * chart options and markers on its first cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using O = Newtonsoft.Json.Linq;
using M = RiskSolver.SimModel;
using XL = Microsoft.Office.Interop.Excel;
using WF = System.Windows.Forms;

namespace RiskSolver.InOutWeb
{
    // Support for the Input-distribution page: show the distribution of an input cell, let the user edit the
    // defining formula there, and save it back. The distribution's charts, percentiles and moments are computed
    // here, and Save enters the formula in the workbook.
    internal static class InputWeb
    {
        /// <summary>
        /// Sample count passed to InputDistCharts.GetDistChartData for the chart arrays.
        /// </summary>
        const int NumSamples = 101;

        // Full address of a range prefixed with the quoted sheet name.
        static string SheetAddress(XL.Range r)
        {
            // Quotes inside the sheet name are doubled for an A1 reference, so a sheet named Q1's
            // gives 'Q1''s'!$A$1.
            return "'" + r.Worksheet.Name.Replace("'", "''") + "'!" + r.get_Address(true, true, XL.XlReferenceStyle.xlA1, false);
        }

        // Sheet address of every area of the range, joined by commas.
        static string TargetAddress(XL.Range r)
        {
            // A single-area range keeps its full span, such as 'Sheet1'!$A$1:$B$2; only multi-area
            // ranges are split and joined.
            if (r.Areas.Count < 2) return SheetAddress(r);
            string s = "";
            foreach (XL.Range a in r.Areas) s += (s == "" ? "" : ",") + SheetAddress(a);
            return s;
        }

        /// <summary>
        /// JSON numbers cannot hold NaN or infinities, so such values are sent as null.
        /// </summary>
        static O.JToken Num(double d) { return double.IsNaN(d) || double.IsInfinity(d) ? null : (O.JToken)d; }

        /// <summary>
        /// Copies at most the first n elements, so the arrays sent to the page are cut to the
        /// usable point count.
        /// </summary>
        static O.JArray Arr(double[] a, int n)
        {
            O.JArray r = new O.JArray();
            for (int i = 0; i < a.Length && i < n; i++) r.Add(Num(a[i]));
            return r;
        }

        /// <summary>
        /// Any exception in a moment or bound becomes NaN, and Num then sends it as null, so one
        /// failed property does not lose the others.
        /// </summary>
        static double Safe(Func<double> f) { try { return f(); } catch { return double.NaN; } }

        // The formula summary, with the distribution charts and moments when the formula has a distribution.
        static O.JObject Evaluate(XL.Range rTarget, string strFormula, int nSdkIndex, int nDistIndex)
        {
            // Parsing and property lookups use only the top-left cell, while the address sent back
            // covers the whole target.
            XL.Range r = rTarget.Cells[1, 1];
            string strAddr = TargetAddress(rTarget);
            O.JObject oJson = new O.JObject();
            O.JObject oGrid = new O.JObject();
            oGrid["formula"] = strFormula;
            oGrid["address"] = strAddr;
            oGrid["distIndex"] = nDistIndex;
            oJson["gridData"] = oGrid;
            // distData stays null on both early error returns; the page gets the error text and
            // the grid data only.
            oJson["distData"] = null;
            using (M.DistributionParser p = new M.DistributionParser())
            {
                p.ActiveWorksheet = r.Worksheet;
                // A formula without a leading "=" gets one before parsing, and a negative
                // distribution index is treated as 0, the first distribution.
                if (!p.Parse(strFormula.StartsWith("=") ? strFormula : "=" + strFormula, Math.Max(0, nSdkIndex))) { oJson["error"] = "The formula has no distribution that can be shown."; return oJson; }
                using (RiskSolver.RSE.Distribution d = p.CreateDistribution((XL._Worksheet)r.Worksheet)) using (RiskSolver.RSE.DistributionProperty prop = p.CreateDistributionProperty())
                {
                    if (d == null || !d.ArgsValid) { oJson["error"] = "The parameters are not valid for this distribution."; return oJson; }
                    double[] cdfi, pdf, cdf, rcdf; int nPoints; bool bContinuous;
                    InputDistCharts.GetDistChartData(d, prop, NumSamples, out cdfi, out pdf, out cdf, out rcdf, out nPoints, out bContinuous);
                    // For a continuous distribution every cdfi point is charted; otherwise the
                    // count from GetDistChartData limits the arrays.
                    if (bContinuous) nPoints = cdfi.Length;
                    // Entry i holds the inverse CDF at i/100, so perc[50] is the median; the loop
                    // variable is copied so each lambda reads its own value.
                    double[] perc = new double[100]; for (int i = 1; i < 100; i++) { int _i = i; perc[i] = Safe(() => d.CDFInv(_i / 100.0)); }
                    O.JObject oDist = new O.JObject();
                    double dblVar = Safe(() => d.Variance);
                    oDist["formula"] = strFormula;
                    oDist["address"] = strAddr;
                    oDist["shift"] = Num(Safe(() => d.ControlParams[0]));
                    oDist["cdfi"] = Arr(cdfi, nPoints); oDist["pdf"] = Arr(pdf, nPoints); oDist["cdf"] = Arr(cdf, nPoints); oDist["rcdf"] = Arr(rcdf, nPoints);
                    oDist["perc"] = Arr(perc, 100);
                    oDist["continuous"] = bContinuous;
                    oDist["mean"] = Num(Safe(() => d.Mean));
                    // A failed variance is NaN, and its square root is NaN as well, so stdev is
                    // then sent as null too.
                    oDist["stdev"] = Num(Math.Sqrt(dblVar));
                    oDist["variance"] = Num(dblVar);
                    oDist["skewness"] = Num(Safe(() => d.Skewness));
                    oDist["kurtosis"] = Num(Safe(() => d.Kurtosis));
                    oDist["mode"] = Num(Safe(() => d.Mode));
                    oDist["median"] = Num(Safe(() => d.Median));
                    oDist["minimum"] = Num(Safe(() => d.LowerBound));
                    oDist["maximum"] = Num(Safe(() => d.UpperBound));
                    // Receives the same clamped index as Parse, so the same distribution call is
                    // examined for a PsiCompound argument.
                    AddCompoundMoments(oDist, d, r, strFormula, Math.Max(0, nSdkIndex));
                    oJson["distData"] = oDist;
                    // Shares the shift value with the grid block, so both parts of the reply carry
                    // the same value.
                    oGrid["shift"] = oDist["shift"];
                }
            }
            return oJson;
        }

        // The compound aggregate sum: when the formula is a compound sum (PsiCompound of a frequency and a
        // severity distribution) its moments, E = E[N] E[X], Var = E[N] Var[X] + Var[N] E[X]^2,
        // Skew = (E[N] Skew[X] Var[X]^1.5 + 3 Var[N] E[X] Var[X] + Skew[N] Var[N]^1.5 E[X]^3) / Var^1.5.
        static void AddCompoundMoments(O.JObject dist, RiskSolver.RSE.Distribution d, XL.Range r, string strFormula, int nSdkIndex)
        {
            // Returns early when the distribution call has no PsiCompound argument, leaving the
            // compound fields off the reply.
            string strN = CompoundArg(M.DistributionParser.DistCallText(strFormula, nSdkIndex));
            if (strN == null) return;
            double dblMean = Safe(() => d.Mean), dblVar = Safe(() => d.Variance), dblSkew = Safe(() => d.Skewness);
            double dblFreqMean, dblFreqVar, dblFreqSkew;
            bool bFixed;
            // When the frequency cannot be resolved its moments become NaN, so the compound values
            // below come out as NaN and are sent as null.
            if (!FrequencyMoments(strN, r, out bFixed, out dblFreqMean, out dblFreqVar, out dblFreqSkew)) dblFreqMean = dblFreqVar = dblFreqSkew = double.NaN;
            double dblMeanC, dblVarC, dblSkewC;
            if (bFixed)
            {
                dblMeanC = dblFreqMean * dblMean;
                dblVarC = dblFreqMean * dblVar;
                // A fixed count n sums n independent copies: with n = 4, mean 10, variance 9 and
                // skewness 1, the result has mean 40, variance 36 and skewness 1 / 2 = 0.5.
                dblSkewC = dblSkew / Math.Sqrt(dblFreqMean);
            }
            else
            {
                dblMeanC = dblFreqMean * dblMean;
                // With E[N] = 2, Var[N] = 2, E[X] = 3 and Var[X] = 4, the mean is 6 and the
                // variance is 2·4 + 2·9 = 26.
                dblVarC = dblFreqMean * dblVar + dblFreqVar * dblMean * dblMean;
                // A zero compound variance gives a zero divisor here, and the resulting NaN or
                // infinity is sent as null.
                dblSkewC = (dblFreqMean * dblSkew * Math.Pow(dblVar, 1.5) + 3 * dblFreqVar * dblMean * dblVar + dblFreqSkew * Math.Pow(dblFreqVar, 1.5) * Math.Pow(dblMean, 3)) / Math.Pow(dblVarC, 1.5);
            }
            dist["compound"] = strN;
            dist["compoundmean"] = Num(dblMeanC);
            dist["compoundvar"] = Num(dblVarC);
            dist["compoundstdev"] = Num(Math.Sqrt(dblVarC));
            dist["compoundskewness"] = Num(dblSkewC);
        }

        // The first argument (the frequency) of a PsiCompound argument of the distribution call, or null.
        static string CompoundArg(string strCall)
        {
            // Returns null for a null or empty call text, before any parsing.
            if (string.IsNullOrEmpty(strCall)) return null;
            M.Parser tmp = new M.Parser();
            string strFunction;
            List<string> plArgs = new List<string>();
            List<bool> pbTarget = new List<bool>();
            // The outer function's arguments are parsed first; a PsiCompound call is then found
            // among them as a nested argument.
            if (!tmp.ParseFunction(strCall, out strFunction, plArgs, pbTarget, new List<int>(), new List<int>())) return null;
            for (int i = 0; i < plArgs.Count; i++)
            {
                string strArg = plArgs[i].Trim();
                // Only the first argument that starts with PsiCompound( is used, matched without
                // regard to case.
                if (strArg.StartsWith("PsiCompound(", StringComparison.OrdinalIgnoreCase))
                {
                    List<string> plCompound = new List<string>();
                    if (!new M.Parser().ParseFunction(strArg, out strFunction, plCompound, new List<bool>(), new List<int>(), new List<int>())) return null;
                    // A PsiCompound call with no arguments or an empty first argument yields null,
                    // the same as having no compound.
                    return plCompound.Count > 0 && plCompound[0].Trim() != "" ? plCompound[0].Trim() : null;
                }
            }
            return null;
        }

        // The frequency's mean, variance and skewness: a distribution formula goes through its own distribution
        // object, a plain number is fixed (variance 0). A cell reference goes through the cell's distribution
        // formula or, if the cell holds none, its value.
        static bool FrequencyMoments(string strN, XL.Range r, out bool bFixed, out double Mf, out double Vf, out double Sf)
        {
            bFixed = false; Mf = Vf = Sf = double.NaN;
            string strFormula = null;
            XL.Worksheet sh = r.Worksheet;
            // Frequency text that contains a distribution call is used as a formula on the target
            // cell's sheet, without evaluating it in the worksheet.
            if (M.DistributionParser.FindDistPositions(strN).Count > 0) strFormula = strN;
            else
            {
                object o;
                // Anything else is evaluated on the target's sheet, so a name, a reference or an
                // arithmetic expression all resolve here; an evaluation error means no moments.
                try { o = r.Worksheet.Evaluate(strN); } catch { return false; }
                XL.Range f = o as XL.Range;
                if (f != null)
                {
                    // A multi-cell reference is reduced to its top-left cell.
                    f = f.Cells[1, 1];
                    string strCell = f.Formula as string ?? "";
                    // A referenced cell with a distribution formula is parsed on that cell's own
                    // sheet, which may differ from the target's.
                    if (M.DistributionParser.FindDistPositions(strCell).Count > 0) { strFormula = strCell; sh = f.Worksheet; }
                    else o = f.Value2;
                }
                if (strFormula == null)
                {
                    // Only a numeric result counts as a fixed frequency; text, booleans and error
                    // values make the lookup fail.
                    if (!(o is double)) return false;
                    // Values are truncated toward zero, so 3.7 becomes a count of 3; only the mean
                    // is set, and Vf and Sf stay NaN.
                    bFixed = true; Mf = Math.Truncate((double)o);
                    return true;
                }
            }
            using (M.DistributionParser p = new M.DistributionParser())
            {
                p.ActiveWorksheet = sh;
                // Index 0 selects the first distribution in the frequency formula.
                if (!p.Parse(strFormula.StartsWith("=") ? strFormula : "=" + strFormula, 0)) return false;
                using (RiskSolver.RSE.Distribution d = p.CreateDistribution((XL._Worksheet)sh))
                {
                    if (d == null || !d.ArgsValid) return false;
                    Mf = Safe(() => d.Mean); Vf = Safe(() => d.Variance); Sf = Safe(() => d.Skewness);
                }
            }
            return true;
        }

        static bool SameFormula(string a, string b)
        {
            // Comparison ignores all whitespace, leading "=" signs and case, so "=PsiNormal(0, 1)"
            // and "psinormal(0,1)" match.
            Func<string, string> n = s => System.Text.RegularExpressions.Regex.Replace(s ?? "", @"\s+", "").TrimStart('=').ToUpperInvariant();
            return n(a) == n(b);
        }

        static string Error(string strText)
        {
            return new O.JObject(new O.JProperty("error", strText)).ToString(Formatting.None);
        }

        // Initial page data: the distribution formula (the one passed in, else the cell's own formula when it has a
        // distribution, else PsiNormal(0,1)), the distribution data for it and the chart settings for the cell.
        public static string GetData(string strJson)
        {
            try
            {
                O.JObject oIn = O.JObject.Parse(strJson);
                // The request names the cell by an address string that the application resolves
                // into a range.
                XL.Range r = Global.Application.Range[(string)oIn["cell"]];
                string strFormula = (string)oIn["formula"];
                if (string.IsNullOrEmpty(strFormula)) strFormula = r.Cells[1, 1].Formula as string ?? "";
                // A requested formula without a distribution is replaced by the cell's own
                // formula, and PsiNormal(0,1) is used when that has none either.
                if (M.DistributionParser.FindDistPositions(strFormula).Count == 0) strFormula = r.Cells[1, 1].Formula as string ?? "";
                if (M.DistributionParser.FindDistPositions(strFormula).Count == 0) strFormula = "=PsiNormal(0,1)";
                O.JObject oRet = Evaluate(r, strFormula, (int?)oIn["sdkIndex"] ?? 0, (int?)oIn["distIndex"] ?? 0);
                string strExisting = r.Cells[1, 1].Formula as string ?? "";
                // The page is in edit mode only when the cell already holds a distribution and the
                // shown formula matches it under SameFormula.
                oRet["mode"] = M.DistributionParser.FindDistPositions(strExisting).Count > 0 && SameFormula(strExisting, strFormula) ? "edit" : "new";
                O.JObject oCharts = OutputWeb.ChartExtras(r.Cells[1, 1], true);
                oRet["definedNames"] = DefinedNames(r.Worksheet.Parent);
                oRet["cellName"] = OverlayWeb.DefinedName(r.Cells[1, 1]) ?? "";
                // A fitted formula pending for this cell, if any.
                string strFit = FitWeb.TakeInputFit(((XL.Range)r.Cells[1, 1]).get_Address(true, true, XL.XlReferenceStyle.xlA1, true));
                if (strFit != null) oRet["fitFormula"] = strFit;
                // Chart settings are copied in last, so a chart key with the same name as an
                // earlier key replaces it.
                foreach (O.JProperty p in oCharts.Properties()) oRet[p.Name] = p.Value;
                return oRet.ToString(Formatting.None);
            }
            catch (System.Exception ex) { return Error(Global.ErrorMessage(ex)); }
        }

        // The workbook's visible defined names, without any sheet prefix, max 2000.
        static O.JArray DefinedNames(XL.Workbook wkb)
        {
            O.JArray o = new O.JArray();
            try
            {
                foreach (XL.Name n in wkb.Names)
                {
                    // Collection stops once 2000 names have been added.
                    if (o.Count >= 2000) break;
                    try
                    {
                        // A name that fails while being read is skipped; a failure while
                        // enumerating ends the loop and keeps the names already gathered.
                        if (!n.Visible) continue;
                        string s = n.Name;
                        int nBang = s.LastIndexOf('!');
                        // A sheet-level name such as Sheet1!Rate is listed as Rate.
                        if (nBang >= 0) s = s.Substring(nBang + 1);
                        if (s.Length > 0) o.Add(s);
                    }
                    catch { }
                }
            }
            catch { }
            return o;
        }

        // Recomputed summary for a formula the user has edited on the page (not entered in the workbook yet): address is
        // the original cell or range, sdkIndex the index of the distribution in the formula.
        // Returns the moments, the distribution charts and the per-percentile inverse probabilities.
        public static string Evaluate(string strJson)
        {
            try
            {
                O.JObject oIn = O.JObject.Parse(strJson);
                // A missing formula becomes an empty string and missing indexes become 0; errors
                // come back as a JSON object with an error field.
                return Evaluate(Global.Application.Range[(string)oIn["address"]], (string)oIn["formula"] ?? "",
                    (int?)oIn["sdkIndex"] ?? 0, (int?)oIn["distIndex"] ?? 0).ToString(Formatting.None);
            }
            catch (System.Exception ex) { return Error(Global.ErrorMessage(ex)); }
        }

        // Writes the formula (with an "=" prefix if it has none) into every cell of the range, then saves the page's
        // chart options and markers on the range's first cell.
        public static string Save(string strJson)
        {
            try
            {
                O.JObject oIn = O.JObject.Parse(strJson);
                XL.Range r = Global.Application.Range[(string)oIn["address"]];
                string strFormula = (string)oIn["formula"] ?? "";
                // The "=" check lets the page send the formula with or without it.
                if (!strFormula.StartsWith("=")) strFormula = "=" + strFormula;
                // Every cell in every area receives the same formula text.
                foreach (XL.Range a in r.Areas) foreach (XL.Range c in a.Cells) Global.SetFormula(c, strFormula);
                // Options and markers are stored on the top-left cell only, the same cell GetData
                // reads them from.
                OutputWeb.SaveChartOptions(r.Cells[1, 1], oIn["chartOptions"] as O.JObject, true);
                OutputWeb.SaveMarkers(r.Cells[1, 1], oIn["markerList"] as O.JArray, true);
                // Success returns an empty string, and failure returns the plain message text
                // rather than a JSON error object.
                return "";
            }
            catch (System.Exception ex) { return Global.ErrorMessage(ex); }
        }
    }
}
