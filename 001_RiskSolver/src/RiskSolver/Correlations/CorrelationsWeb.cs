/*
 * Locates distribution calls (uns) in cell formulas and the correlation arguments inside them by
 * scanning brackets and quotes, and uses this to build, look up and remove correlation matrices.
 * Each variable is identified by its absolute sheet address, with a "(k+1)" suffix for later uns
 * in the same cell. Every public entry point takes JSON text and opens its own Problem, which it
 * disposes in a finally block. GetQuantiles and GetRange report failures as a JSON "error" member.
 * Save and Delete return an empty string on success and a message otherwise. Matrices are matched
 * across calls by the key MatrixKey builds.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RiskSolver.InOutWeb;
using RiskSolver.SimModel;

namespace RiskSolver.Correlations
{
    /// <summary>
    /// All members are static and keep no state between calls; every request reads the workbook
    /// afresh.
    /// </summary>
    internal static class CorrelationsWeb
    {
        /// <summary>
        /// Quantiles asks for probabilities (k+0.5)/200, so k=0 gives 0.0025 and k=199 gives
        /// 0.9975; the 0 and 1 tails, which may be infinite, are never requested.
        /// </summary>
        private const int NumQuantiles = 200;

        // ---- helpers ---------------------------------------------------------------

        // Identifier of the k-th un (PSI distribution call) of a cell: the cell's sheet
        // address, with "(k+1)" appended for every un after the first.
        private static string VarId(Range cell, int k)
        {
            // For example, with a cell at 'Sheet1'!$B$3, k=0 gives "'Sheet1'!$B$3" and k=2 gives
            // "'Sheet1'!$B$3(3)".
            return SheetAddress(cell) + (k > 0 ? "(" + (k + 1) + ")" : "");
        }

        /// <summary>
        /// Inverse of VarId: "'Sheet1'!$B$3(3)" yields the address "'Sheet1'!$B$3" and k=2, and an
        /// id with no suffix yields k=0; an explicit "(1)" also yields k=0.
        /// </summary>
        private static void ParseVarId(string strId, out string strAddress, out int k)
        {
            // The greedy (.*) leaves only the last bracketed number to the second group, and the $
            // anchor requires it to end the id.
            var m = Regex.Match(strId, @"^(.*)\((\d+)\)$");
            strAddress = m.Success ? m.Groups[1].Value : strId;
            k = m.Success ? int.Parse(m.Groups[2].Value) - 1 : 0;
        }

        // Index of the bracket that closes the first bracket opened at or after nStart.
        private static int CallEnd(string f, int nStart)
        {
            // Returns -1 when there is no '(' at or after nStart, or when the brackets never
            // balance before the end of the text.
            int i = f.IndexOf('(', nStart), nDepth = 0;
            bool bInQuote = false;
            if (i < 0)
                return -1;
            // Starting at the opening bracket makes it raise the depth to 1. Brackets inside
            // quoted text are ignored, and a doubled quote inside a string toggles the flag twice,
            // so the net state is unchanged.
            for (int k = i; k < f.Length; k++)
            {
                char ch = f[k];
                if (ch == '"')
                    bInQuote = !bInQuote;
                else if (bInQuote)
                    continue;
                else if (ch == '(')
                    nDepth++;
                else if (ch == ')' && --nDepth == 0)
                    return k;
            }
            return -1;
        }

        // Top-level correlation arguments (PsiCorrMatrix(...), PsiCopula..., PsiCorrIndep)
        // of the k-th un (PSI distribution call), as [comma position, closing bracket]
        // pairs in left to right order.
        private static List<int[]> CorrArgSpans(string f, int k)
        {
            // Returns an empty list when k is out of range or the un's brackets cannot be found,
            // so callers can use k = -1 without a check.
            var aSpans = new List<int[]>();
            var aCalls = DistributionParser.FindDistPositions(f ?? "");
            if (k < 0 || k >= aCalls.Count)
                return aSpans;
            // nOpen and nEnd bound the un's own argument list; nested calls inside it are tracked
            // by nDepth.
            int nOpen = f.IndexOf('(', aCalls[k]), nEnd = CallEnd(f, aCalls[k]), nDepth = 0;
            bool bInQuote = false;
            if (nOpen < 0 || nEnd < 0)
                return aSpans;
            // Only commas at depth 1 separate the un's own arguments; commas inside nested calls
            // or quoted text are skipped.
            for (int i = nOpen; i < nEnd; i++)
            {
                char ch = f[i];
                if (ch == '"') { bInQuote = !bInQuote; continue; }
                if (bInQuote) continue;
                if (ch == '(') nDepth++;
                else if (ch == ')') nDepth--;
                else if (ch == ',' && nDepth == 1)
                {
                    int nArg = i + 1;
                    while (nArg < nEnd && char.IsWhiteSpace(f[nArg])) nArg++;
                    // The remaining text is lower-cased so it can be matched against the
                    // lower-case CorrFuncs, each of which ends in "(", so "psicopula(" never
                    // matches "psicopulagauss(".
                    string strArg = f.Substring(nArg, nEnd - nArg).ToLower();
                    foreach (string strFunc in CorrFuncs)
                    {
                        if (!strArg.StartsWith(strFunc))
                            continue;
                        int nClose = CallEnd(f, nArg);
                        if (nClose > 0)
                        {
                            // The span starts at the comma, so removing it also removes the
                            // separator and leaves the preceding arguments well formed.
                            aSpans.Add(new[] { i, nClose });
                            // Jumping to the argument's closing bracket skips its inner commas.
                            // nDepth stays 1 because the skipped brackets are balanced.
                            i = nClose;
                        }
                        break;
                    }
                }
            }
            return aSpans;
        }

        // Formula with every correlation argument of the k-th un removed.
        internal static string StripCorrArgs(string f, int k)
        {
            // The spans are removed from right to left, so the earlier positions stay valid after
            // each Remove.
            var aSpans = CorrArgSpans(f, k);
            for (int i = aSpans.Count - 1; i >= 0; i--)
                f = f.Remove(aSpans[i][0], aSpans[i][1] - aSpans[i][0] + 1);
            return f;
        }

        // Formula with the correlation argument appended as the last argument of the
        // k-th un, or null if the formula has no such call.
        internal static string AddCorrArg(string f, int k, string strArg)
        {
            var aCalls = DistributionParser.FindDistPositions(f ?? "");
            if (k < 0 || k >= aCalls.Count)
                return null;
            // Inserting at the closing bracket makes the new argument the last one; for example
            // "=PsiNormal(0,1)" with strArg "X" becomes "=PsiNormal(0,1, X)".
            int nEnd = CallEnd(f, aCalls[k]);
            return nEnd < 0 ? null : f.Insert(nEnd, ", " + strArg);
        }

        // Index of the first un the cell's correlation arguments apply to.
        private static int DistIndexOf(Range cell, CorrelationMatrix cm)
        {
            // CorrDists lists the uns from last to first, so the entry taken here belongs to the
            // highest-numbered un whose arguments name the matrix. The result is -1 when none
            // does.
            var aCalls = CorrDists(cell, cm);
            return aCalls.Count > 0 ? aCalls[0][0] : -1;
        }

        // Index of the un the nTitle-th (0 based) copy of a variable in the matrix's name
        // block refers to: its nOccurrence-th (0 based) occurrence in the cell's formula,
        // or -1 if the cell does not refer to it.
        private static int TitleDistIndex(Range cell, CorrelationMatrix cm, int nTitle, int nOccurrence)
        {
            // A PsiCorrMatrix-style argument's second value is the 1-based position in the matrix,
            // so a Rows value of nTitle+1 identifies the un for that title directly.
            var aCalls = CorrDists(cell, cm);
            foreach (int[] aCall in aCalls)
                if (aCall[1] == nTitle + 1)
                    return aCall[0];
            // If no Rows value matches, the uns are ordered left to right and the nOccurrence-th
            // is taken, clamped to the last one. With matching uns 0 and 2, nOccurrence 1 gives 2,
            // and so does nOccurrence 5.
            aCalls.Sort(delegate (int[] a, int[] b) { return a[0].CompareTo(b[0]); });
            return aCalls.Count == 0 ? -1 : aCalls[Math.Min(nOccurrence, aCalls.Count - 1)][0];
        }

        // [un index, Rows argument] pairs of the correlation arguments of the cell's
        // formula that name this matrix.
        private static List<int[]> CorrDists(Range cell, CorrelationMatrix cm)
        {
            var aRes = new List<int[]>();
            string strFormula;
            // A cell whose formula cannot be read contributes no entries.
            try { strFormula = cell.Formula.ToString(); }
            catch { return aRes; }
            string strName = cm.InstanceName.Trim(new char[] { '"', ' ' });
            var aCalls = DistributionParser.FindDistPositions(strFormula);
            for (int k = aCalls.Count - 1; k >= 0; k--)
            {
                foreach (int[] aSpan in CorrArgSpans(strFormula, k))
                {
                    // The argument text runs from just after the comma through the closing
                    // bracket, e.g. "PsiCorrMatrix(A1:C3,2)".
                    string strArg = strFormula.Substring(aSpan[0] + 1, aSpan[1] - aSpan[0]).Trim();
                    string strLower = strArg.ToLower();
                    // An Archimedean copula has no cells, so it is recognised by a PsiCopula
                    // argument that contains its instance name. When the name is empty, every
                    // PsiCopula argument matches.
                    if (cm.CorrType == CorrelationType.ArchimedeanCopula)
                    {
                        if (strLower.StartsWith("psicopula(") && (strName == "" || strArg.Contains(strName)))
                            aRes.Add(new[] { k, 0 });
                        continue;
                    }
                    if (strLower.StartsWith("psicopula("))
                        continue;
                    // The first argument is the matrix range text and the second its Rows
                    // position; a missing or non-numeric second argument leaves nRow at 0.
                    var aArgs = CallArgs(strArg);
                    string strRows = aArgs.Count > 0 ? aArgs[0] : "";
                    int nRow = 0;
                    if (aArgs.Count > 1)
                        int.TryParse(aArgs[1], out nRow);
                    try
                    {
                        // A sheet-qualified reference is resolved across the application; an
                        // unqualified one is resolved on the sheet of the cell that holds the
                        // formula.
                        Range rngMat = strRows.Contains("!")
                            ? Global.Application.Range[strRows]
                            : ((Worksheet)cell.Worksheet).Range[strRows];
                        // Both sides are normalised with SheetAddress, so "K10:M12" and
                        // "$K$10:$M$12" on the same sheet compare equal.
                        if (cm.Range != null && SheetAddress(rngMat) == SheetAddress(cm.Range))
                            aRes.Add(new[] { k, nRow });
                    }
                    catch
                    {
                        // When the range text cannot be resolved as a range, the argument is
                        // matched by whether it contains the instance name.
                        if (strName != "" && strArg.Contains(strName))
                            aRes.Add(new[] { k, nRow });
                    }
                }
            }
            return aRes;
        }

        // Top-level arguments of a call (empty if strCall is not a call).
        private static List<string> CallArgs(string strCall)
        {
            // For example, "PsiCorrMatrix(A1:C3, 2)" gives ["A1:C3", "2"]. If the brackets never
            // close, the text after the last top-level comma is not returned.
            var aRes = new List<string>();
            int nOpen = strCall.IndexOf('('), nDepth = 0, nStart = nOpen + 1;
            bool bInQuote = false;
            if (nOpen < 0)
                return aRes;
            for (int i = nOpen; i < strCall.Length; i++)
            {
                char ch = strCall[i];
                if (ch == '"') { bInQuote = !bInQuote; continue; }
                if (bInQuote) continue;
                if (ch == '(') nDepth++;
                else if (ch == ')')
                {
                    if (--nDepth == 0) { aRes.Add(strCall.Substring(nStart, i - nStart).Trim()); break; }
                }
                else if (ch == ',' && nDepth == 1) { aRes.Add(strCall.Substring(nStart, i - nStart).Trim()); nStart = i + 1; }
            }
            return aRes;
        }

        // Removes the matrix's correlation arguments from the cells of its titles; if the
        // un of any title can't be found, all titles are deleted instead.
        private static void RemoveFromTitles(CorrelationMatrix cm)
        {
            // First pass: nothing is edited unless the un of every title can be located; otherwise
            // DeleteAllTitles handles the whole matrix.
            bool bOwnerKnown = true;
            foreach (Range rngTitle in cm.Titles)
                if (rngTitle != null && DistIndexOf(rngTitle, cm) < 0)
                    bOwnerKnown = false;
            if (!bOwnerKnown)
            {
                cm.DeleteAllTitles();
                return;
            }
            foreach (Range rngTitle in cm.Titles)
            {
                if (rngTitle == null)
                    continue;
                string strFormula = rngTitle.Formula.ToString();
                // Every correlation argument of that one un is stripped, whatever matrix it names;
                // other uns in the same cell are left as they are.
                string strNew = StripCorrArgs(strFormula, DistIndexOf(rngTitle, cm));
                // The formula is written back only when stripping changed it.
                if (strNew != strFormula)
                    Global.SetFormula(rngTitle, strNew);
            }
        }

        // "'Sheet Name'!A1" address of a range, suitable both for cells locations and for arguments of worksheet functions.
        private static string SheetAddress(Range r)
        {
            // Apostrophes in the sheet name are doubled, so the sheet Bob's gives "'Bob''s'!$A$1".
            // The address is absolute and contains no workbook part.
            return "'" + r.Worksheet.Name.Replace("'", "''") + "'!" + r.get_Address(true, true, XlReferenceStyle.xlA1,
                false, System.Type.Missing);
        }

        // External-style "[Book]Sheet!A1" address of a range.
        private static string ExternalAddress(Range r)
        {
            // The external flag adds the workbook and sheet to the absolute address.
            return r.get_Address(true, true, XlReferenceStyle.xlA1, true, System.Type.Missing);
        }

        // NumQuantiles midpoint quantiles of the distribution in the formula, or null if it
        // can't be parsed, has invalid arguments or a quantile is not finite.
        private static double[] Quantiles(Range cell, string strFormula)
        {
            RSE.Distribution dist = null;
            try
            {
                var parser = new DistributionParser(); parser.InternalExceptions = true;
                if (!parser.Parse(strFormula))
                    return null;
                // The distribution's arguments are evaluated against the worksheet of the cell, so
                // unqualified references resolve there.
                dist = parser.CreateDistribution((_Worksheet)cell.Worksheet);
                if (dist == null || dist.DistType == RSE.Distribution_Type.None || !dist.ArgsValid)
                    return null;
                var q = new double[NumQuantiles];
                for (int k = 0; k < NumQuantiles; k++)
                {
                    // Midpoint probabilities: with 200 quantiles, k=99 asks for the inverse CDF at
                    // 0.4975.
                    q[k] = dist.CDFInv((k + 0.5) / NumQuantiles);
                    // One non-finite quantile discards the whole set, so the caller gets either
                    // all 200 values or null.
                    if (double.IsNaN(q[k]) || double.IsInfinity(q[k]))
                        return null;
                }
                return q;
            }
            catch { return null; }
            finally { if (dist != null) dist.Dispose(); }
        }

        // Whether the matrix has a name block: the cell above and left of the matrix holds "Correlations".
        private static bool HasNameBlock(CorrelationMatrix cm)
        {
            try
            {
                // A matrix in row 1 or column 1 has no cell above and to the left of it, so it
                // cannot have a name block.
                if (cm.Range == null || cm.Range.Row < 2 || cm.Range.Column < 2) return false;
                var cTitle = (Range)(object)cm.Range.Worksheet.Cells[cm.Range.Row - 1, cm.Range.Column - 1];
                var value = cTitle.Value2;
                // The text must equal "Correlations" exactly, including case.
                return value != null && value.ToString() == "Correlations";
            }
            catch { return false; }
        }

        // Stable identifier for a matrix: sheet + cell of its range (empty for Archimedean copulas), and its instance name. The instance name distinguishes matrices stored at the same cell; the sheet/cell part distinguishes matrices that share an instance name.
        private static string MatrixKey(CorrelationMatrix cm)
        {
            // For example, a matrix at K10 on Sheet1 named Rho gives "'Sheet1'!$K$10|Rho"; an
            // Archimedean copula named Rho gives "|Rho".
            string strRange = "";
            try { if (cm.CorrType != CorrelationType.ArchimedeanCopula && cm.Range != null) strRange = SheetAddress(cm.Range); }
            catch { }
            return strRange + "|" + cm.InstanceName.Trim(new char[] { '"', ' ' });
        }

        /// <summary>
        /// Matches an exact key first; otherwise the edit key is split at its last '|' into a
        /// location and a name.
        /// </summary>
        private static bool IsEditKey(CorrelationMatrix cm, string strKey, string strEditKey)
        {
            if (strKey == strEditKey) return true;
            int nSep = strEditKey.LastIndexOf('|');
            string strLoc = nSep >= 0 ? strEditKey.Substring(0, nSep) : strEditKey;
            string strName = (nSep >= 0 ? strEditKey.Substring(nSep + 1) : "").Trim(new char[] { '"', ' ' });
            try
            {
                // When a location is given and the matrix has cells, the result depends only on
                // the addresses: a location that resolves to another cell returns false without
                // checking the name.
                if (cm.CorrType != CorrelationType.ArchimedeanCopula && cm.Range != null && strLoc != "")
                    return SheetAddress(Global.Application.Range[strLoc]) == SheetAddress(cm.Range);
            }
            catch { }
            // The name comparison is used only for Archimedean copulas, an empty location, or a
            // location that failed to resolve. An edit key such as "Sheet1!K10" has no name part,
            // so it can only match by location.
            return strName != "" && strName == cm.InstanceName.Trim(new char[] { '"', ' ' });
        }

        // All correlation matrices stored in the workbook.
        private static List<CorrelationMatrix> Matrices(RSE.Problem prob, Workbook wkb)
        {
            // The collection is copied into a list so callers can loop over it freely; each call
            // builds a new collection from the current workbook.
            var aRes = new List<CorrelationMatrix>();
            var collection = new CorrelationCollection(prob, (_Workbook)wkb);
            foreach (CorrelationMatrix cm in collection)
                aRes.Add(cm);
            return aRes;
        }

        private static RSE.Problem OpenProblem(Workbook wkb)
        {
            // The caller owns the returned Problem and disposes it in its finally block.
            var prob = new RSE.Problem();
            prob.RSInit(wkb, System.Type.Missing);
            return prob;
        }

        // ---- public API ------------------------------------------------------------

        // Result = { quantiles: { varId: [200 numbers] or null } }; a distribution with a missing or invalid argument gets null.
        public static string GetQuantiles(string strJson)
        {
            var quantiles = new JObject();
            try
            {
                // Expects {"ids": [varId, ...]}; if the ids member is missing, an empty result is
                // returned.
                var ids = (JArray)JObject.Parse(strJson)["ids"] ?? new JArray();
                foreach (JToken idToken in ids)
                {
                    string strId = (string)idToken;
                    double[] aQ = null;
                    ParseVarId(strId, out string strAddress, out int k);
                    try
                    {
                        // Only the top-left cell of the address is used.
                        Range rngCell = (Range)Global.Application.Range[strAddress].Cells[1, 1];
                        string strFormula = rngCell.Formula as string ?? "";
                        // With exactly one un, the whole formula is parsed and k is ignored. With
                        // several, only the k-th call's text is parsed, prefixed with "=". With
                        // none, the result is null.
                        int nDists = DistributionParser.FindDistPositions(strFormula).Count;
                        string strCall = nDists > 1 ? DistributionParser.DistCallText(strFormula, k) : "";
                        aQ = nDists == 1
                            ? Quantiles(rngCell, strFormula)
                            : (strCall != "" ? Quantiles(rngCell, "=" + strCall) : null);
                    }
                    catch { /* deterministic or unparseable: null quantiles */ }
                    // Every requested id appears in the result, with null where no quantiles were
                    // obtained.
                    quantiles[strId] = aQ != null ? new JArray(aQ) : null;
                }
            }
            catch (Exception ex)
            {
                // This outer handler covers malformed JSON, such as ids that is not an array.
                return new JObject(new JProperty("error", Global.ErrorMessage(ex))).ToString(Formatting.None);
            }
            return new JObject(new JProperty("quantiles", quantiles)).ToString(Formatting.None);
        }

        // Name of the data-driven function (PsiSip, PsiSlurp, PsiResample) a distribution call starts with, or "" if it can be correlated.
        private static string UncorrelatableCall(string strCall)
        {
            // Leading spaces are ignored and the name must be followed directly by "(" in any
            // letter case, so "psisip(" matches but "PsiSipX(" does not.
            strCall = (strCall ?? "").TrimStart();
            foreach (string strFunc in new[] { "PsiSip", "PsiSlurp", "PsiResample" })
                if (strCall.StartsWith(strFunc + "(", StringComparison.OrdinalIgnoreCase))
                    return strFunc;
            return "";
        }

        private static string UncorrelatableFunction(Range cell, int k)
        {
            // A negative k is treated as the first un, and any failure to read the call counts as
            // correlatable.
            try { return UncorrelatableCall(DistributionParser.DistCallText(cell.Formula as string ?? "", Math.Max(0, k))); }
            catch { return ""; }
        }

        /// <summary>
        /// Returns the candidate variables, the count skipped as uncorrelatable, every matrix, the
        /// index in matrices of the one matching strEditKey (or -1), and the top-left cell of the
        /// selection.
        /// </summary>
        public static string GetData(Workbook wkb, string strEditKey)
        {
            RSE.Problem prob = null;
            try
            {
                prob = OpenProblem(wkb);

                var variables = new JArray();
                int nUncorrelatable = 0;
                foreach (ItemSearch.Item it in ItemSearch.Inputs(wkb, true))
                {
                    // Data-driven inputs are counted and left out, so the dialog never offers
                    // them.
                    if (UncorrelatableCall(it.Call != "" ? it.Call : DistributionParser.DistCallText(it.Formula, it.SdkIndex)) != "")
                        { nUncorrelatable++; continue; }
                    // Ids use the same "(k+1)" suffix rule as VarId, so ParseVarId can read them
                    // back. Quantiles are left null here; GetQuantiles computes them for a list of
                    // such ids.
                    variables.Add(new JObject(
                        new JProperty("id", it.SdkIndex > 0 ? it.Address + "(" + (it.SdkIndex + 1) + ")" : it.Address),
                        new JProperty("sheet", it.Sheet),
                        new JProperty("cell", it.Cell + (it.SdkIndex > 0 ? "(" + (it.SdkIndex + 1) + ")" : "")),
                        new JProperty("name", it.Name),
                        new JProperty("dist", it.Call != "" ? it.Call : it.Formula.TrimStart('=')),
                        new JProperty("quantiles", null)));
                }

                var aMats = new JArray();
                int nEdit = -1;
                foreach (CorrelationMatrix cm in Matrices(prob, wkb))
                {
                    var aTitles = new JArray();
                    // When one cell appears several times in the titles, each copy maps to the
                    // next un of that cell. For titles [B3, B3] whose uns 0 and 1 name the matrix
                    // without a matching Rows value, the ids are "…$B$3" and "…$B$3(2)".
                    var mapOccurrence = new Dictionary<string, int>();  // for each address, how many titles map onto its uns so far
                    for (int i = 0; i < cm.Titles.Count; i++)
                    {
                        Range rngTitle = cm.Titles[i];
                        if (rngTitle == null) { aTitles.Add(""); continue; }
                        string strCell = SheetAddress(rngTitle);
                        mapOccurrence.TryGetValue(strCell, out int nOccurrence);
                        mapOccurrence[strCell] = nOccurrence + 1;
                        // A title whose cell refers to no un of the matrix (index -1) is still
                        // shown as its plain address.
                        aTitles.Add(VarId(rngTitle, Math.Max(0, TitleDistIndex(rngTitle, cm, i, nOccurrence))));
                    }
                    bool bArch = cm.CorrType == CorrelationType.ArchimedeanCopula;
                    JArray aValues = null;
                    string strMatLink = "";
                    bool bNameBlock = false;
                    if (!bArch && cm.Range != null)
                    {
                        bNameBlock = HasNameBlock(cm);
                        Range rngCell = bNameBlock
                            ? (Range)cm.Range.Worksheet.Cells[cm.Range.Row - 1, cm.Range.Column - 1]
                            : (Range)cm.Range.Cells[1, 1];
                        // Where the matrix is stored: its name block, or else its first cell.
                        strMatLink = SheetAddress(rngCell);
                        aValues = new JArray();
                        // Value2 returns a scalar for a single cell and a 1-based two-dimensional
                        // array otherwise; both cases are handled below.
                        var vals = cm.Range.Value2;
                        object[,] aVals = vals as object[,];
                        int nS = cm.Size;
                        for (int rr = 1; rr <= nS; rr++)
                        {
                            var aRow = new JArray();
                            for (int cc = 1; cc <= nS; cc++)
                            {
                                object val = aVals != null ? aVals[rr, cc] : vals;
                                // Cells without a number fall back to the identity matrix: 1 on
                                // the diagonal, 0 elsewhere.
                                aRow.Add(val is double ? (double)val : (rr == cc ? 1.0 : 0.0));
                            }
                            aValues.Add(aRow);
                        }
                    }
                    string strCmKey = MatrixKey(cm);
                    // Only the first matrix that matches the edit key becomes the edited one.
                    if (strEditKey != "" && nEdit < 0 && IsEditKey(cm, strCmKey, strEditKey))
                        nEdit = aMats.Count;
                    aMats.Add(new JObject(
                        new JProperty("key", strCmKey),
                        new JProperty("name", cm.InstanceName.Trim(new char[] { '"', ' ' })),
                        new JProperty("address", !bArch && cm.Range != null ? SheetAddress(cm.Range) : ""),
                        new JProperty("location", strMatLink),
                        new JProperty("writeNames", bNameBlock),
                        new JProperty("type", (int)cm.CorrType),
                        new JProperty("param", cm.FreeDom),
                        new JProperty("archType", (int)cm.ArchType),
                        new JProperty("reflect", (int)cm.Reflex),
                        new JProperty("vars", aTitles),
                        new JProperty("values", aValues)));
                }

                string strSelection = "";
                try
                {
                    var selection = Global.Application.Selection as Range;
                    // When the selection is not a range, strSelection stays empty.
                    if (selection != null) strSelection = SheetAddress((Range)selection.Cells[1, 1]);
                }
                catch { }

                return new JObject(
                    new JProperty("variables", variables),
                    new JProperty("uncorrelatable", nUncorrelatable),
                    new JProperty("matrices", aMats),
                    new JProperty("edit", nEdit),
                    new JProperty("selection", strSelection),
                    new JProperty("host", "COM")).ToString(Formatting.None);
            }
            catch (Exception ex)
            {
                return new JObject(new JProperty("error", ex.Message)).ToString(Formatting.None);
            }
            finally
            {
                prob?.Dispose();
            }
        }

        // Clears the cells of the matrix, together with its name block if it has one.
        private static void ClearMatrixCells(CorrelationMatrix cm)
        {
            // Archimedean copulas have no cells to clear.
            if (cm.CorrType == CorrelationType.ArchimedeanCopula || cm.Range == null) return;
            Range rngClear = cm.Range;
            // The name block adds one row above and one column to the left, so a matrix at K10:M12
            // clears J9:M12.
            if (HasNameBlock(cm))
                rngClear = Global.Application.Range[(Range)cm.Range.Worksheet.Cells[cm.Range.Row - 1, cm.Range.Column - 1],
                    (Range)cm.Range.Worksheet.Cells[cm.Range.Row + cm.Range.Rows.Count - 1, cm.Range.Column + cm.Range.Columns.Count - 1]];
            rngClear.ClearContents();
        }

        private static CorrelationMatrix FindMatrix(RSE.Problem prob, Workbook wkb, string strKey)
        {
            // Returns the first matrix whose key matches exactly, or null when the workbook
            // changed after the key was listed.
            foreach (CorrelationMatrix cm in Matrices(prob, wkb))
                if (MatrixKey(cm) == strKey) return cm;
            return null;
        }

        // Create a new matrix (key "") or replace an existing one (key of the matrix as listed by GetData). strJson = { key, type, name, location, writeNames, archType, reflect, param, vars: [varId], values }; location is the first cell of the matrix (not needed for Archimedean copulas).
        public static string Save(Workbook wkb, string strJson)
        {
            RSE.Problem prob = null;
            try
            {
                JObject data = JObject.Parse(strJson);
                CorrelationType corrType = (CorrelationType)(int)data["type"];
                bool bArch = corrType == CorrelationType.ArchimedeanCopula;
                JArray aVars = (JArray)data["vars"];
                // All input is validated before the Problem is opened or any cell is written, so
                // every early return leaves the workbook as it was.
                int n = aVars.Count;
                if (n < 2)
                    return "Select at least two uncertain variables to correlate.";
                var rngs = new List<Range>();
                var freedoms = new List<int>();
                foreach (JToken idToken in aVars)
                {
                    string strAddress;
                    ParseVarId((string)idToken, out strAddress, out int k);
                    Range rngVar = Global.Application.Range[strAddress];
                    // Distributions drawing their trials from stored data can't be correlated.
                    string strBad = UncorrelatableFunction(rngVar, k);
                    if (strBad != "")
                        return SheetAddress(rngVar) + " uses " + strBad +
                               ", which can't be correlated: its trials come from stored data,"
                               + " which already carries its own dependence. Remove it from the matrix.";
                    rngs.Add(rngVar);
                    // The un index k of each variable is kept in freedoms, parallel to rngs, and
                    // passed to CreateNew.
                    freedoms.Add(k);
                }

                Range rngStart = null;
                if (!bArch)
                {
                    try { rngStart = (Range)Global.Application.Range[(string)data["location"]].Cells[1, 1]; }
                    catch { return "Enter a valid location for the matrix, for example Sheet1!K10."; }
                }
                // The parameter is read for every correlation type.
                double dblFreeDom = (double)data["param"];
                string name = (((string)data["name"]) ?? "").Trim().Trim(new char[] { '"' });
                // A name that refers to a range is qualified with its sheet; a name typed already qualified is kept as written.
                if (name != "" && name.IndexOf("!") < 0)
                {
                    try
                    {
                        var nameRes = Global.Application.Evaluate("=" + name);
                        if (!Global.IsOLEError(nameRes) && nameRes is Range)
                            name = "'" + ((Range)nameRes).Worksheet.Name.Replace("'", "''") + "'!" + name;
                    }
                    catch { /* kept as written */ }
                }

                // Only the upper triangle of values is read: for n=3, the pairs (0,1), (0,2) and
                // (1,2). The diagonal and the lower half are ignored. They are read before the old
                // matrix is removed, so a value that is not a number leaves it as it was.
                var mapCorr = new Dictionary<uint, double>();
                if (!bArch)
                {
                    var aValues = (JArray)data["values"];
                    for (int i = 0; i < n; i++)
                        for (int j = i + 1; j < n; j++)
                            mapCorr[CorrelationMatrix.MakeCacheKey(i, j)] = (double)aValues[i][j];
                }

                prob = OpenProblem(wkb);
                string strOldKey = (string)data["key"] ?? "";
                // When editing, the old matrix's arguments and cells are removed before the new
                // one is written, so a matrix moved to another location or given other variables
                // leaves nothing behind.
                if (strOldKey != "")
                {
                    CorrelationMatrix cmOld = FindMatrix(prob, wkb, strOldKey);
                    if (cmOld == null)
                        return "The matrix being edited was not found in the workbook any more. Close the dialog and open it again.";
                    RemoveFromTitles(cmOld);
                    ClearMatrixCells(cmOld);
                }

                // The matrix occupies n by n cells from its first cell, so n=3 at K10 gives
                // K10:M12.
                Range rngMat = bArch ? Global.Application.Range["A1"] :
                    rngStart.Worksheet.Range[rngStart, rngStart.Offset[n - 1, n - 1]];
                // The name block is written only for matrices with cells, and only when the dialog
                // asked for it.
                CorrelationMatrix.CreateNew(rngMat, rngs, mapCorr, null,
                    !bArch && (bool)data["writeNames"], name, corrType,
                    (ArchimedeanType)(int)data["archType"], dblFreeDom, (Reflex)(int)data["reflect"],
                    freedoms);
                // Tells the add-in that the model changed after formulas were edited.
                Global.ResourceLocator.ModelOrEnginePropertyChanged();
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            finally
            {
                prob?.Dispose();
            }
        }

        // The values of a range of cells for pasting into the dialog, cells with nothing in it as ""
        public static string GetRange(string strJson)
        {
            // Expects {"range": address}. Numbers are returned as numbers, other values as text,
            // and empty cells as "".
            try
            {
                Range rng = Global.Application.Range[(string)JObject.Parse(strJson)["range"]];
                var value = rng.Value2;
                object[,] aValues = value as object[,];
                var aRes = new JArray();
                for (int r = 1; r <= rng.Rows.Count; r++)
                {
                    var aRow = new JArray();
                    for (int c = 1; c <= rng.Columns.Count; c++)
                    {
                        // Value2 of a single cell is a scalar rather than an array, so that one
                        // value is used directly.
                        object val = aValues != null ? aValues[r, c] : value;
                        aRow.Add(val is double ? (object)(double)val : (val != null ? val.ToString() : ""));
                    }
                    aRes.Add(aRow);
                }
                return new JObject(new JProperty("values", aRes)).ToString(Formatting.None);
            }
            catch (Exception)
            {
                // Any failure, including an address that cannot be resolved, produces the same
                // prompt for a valid range.
                return new JObject(new JProperty("error", "Enter a valid data range, for example Data!A1:D500.")).ToString(Formatting.None);
            }
        }

        // Removes the matrix's correlation arguments from the cells of the uns it is attached to.
        public static string Delete(Workbook wkb, string strJson)
        {
            RSE.Problem prob = null;
            try
            {
                // Only the correlation arguments are removed; unlike Save, Delete does not clear
                // the matrix cells or the name block.
                prob = OpenProblem(wkb);
                string strKey = (string)JObject.Parse(strJson)["key"] ?? "";
                CorrelationMatrix cm = FindMatrix(prob, wkb, strKey);
                if (cm == null)
                    return "The matrix was not found in the workbook any more.";
                RemoveFromTitles(cm);
                Global.ResourceLocator.ModelOrEnginePropertyChanged();
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            finally
            {
                prob?.Dispose();
            }
        }

        /// <summary>
        /// Lower-case, each ending in "(", for the case-insensitive prefix test in CorrArgSpans;
        /// each entry matches only its exact function name.
        /// </summary>
        private static readonly string[] CorrFuncs = new string[] {
            "psicorrmatrix(", "psicopulagauss(", "psicopulastudent(", "psicopula(", "psicorrdepen(", "psicorrindep(" };
    }
}
