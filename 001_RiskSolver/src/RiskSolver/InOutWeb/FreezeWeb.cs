/*
 * The rules Freeze and Thaw share for frozen cells. Freezing keeps a cell's formula in its note:
 * the first line is the formula ("=..."), an array formula ("Array:<range>=<formula>") or a
 * spilled formula ("Spill:<spill range><formula>"), and any note the cell had before follows on
 * the next lines. A dynamic array that spills is frozen from its anchor cell: its values go back
 * into the whole spill range and the other cells of the range are skipped. Error values cannot be
 * written back as values, so a frozen error cell gets the error as a formula (=#N/A), which Thaw
 * does not count as a live formula. Spill members are read late-bound, as Formula2 is in Thaw, so
 * a host without dynamic arrays just has no spills. State tells the page how many cells are
 * frozen and how many can be.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Excel = Microsoft.Office.Interop.Excel;

namespace RiskSolver.InOutWeb
{
    internal static class FreezeWeb
    {
        private const string ArrayPrefix = "Array:";
        private const string SpillPrefix = "Spill:";

        /// <summary>
        /// The error values a cell's Value2 gives (as Int32, 0x800A0000 plus the error number),
        /// with the text that writes them back.
        /// </summary>
        private static readonly Dictionary<int, string> Errors = new Dictionary<int, string>
        {
            { unchecked((int)0x800A07D0), "#NULL!" },   // 2000
            { unchecked((int)0x800A07D7), "#DIV/0!" },  // 2007
            { unchecked((int)0x800A07DF), "#VALUE!" },  // 2015
            { unchecked((int)0x800A07E7), "#REF!" },    // 2023
            { unchecked((int)0x800A07ED), "#NAME?" },   // 2029
            { unchecked((int)0x800A07F4), "#NUM!" },    // 2036
            { unchecked((int)0x800A07FA), "#N/A" },     // 2042
        };

        private static string Error(string strMessage)
        {
            return new JObject(new JProperty("error", strMessage)).ToString(Formatting.None);
        }

        /// <summary>
        /// {"frozen":n,"formulas":m}: n cells of the active workbook hold a frozen note, m cells
        /// hold a formula that mentions Psi and so would be frozen.
        /// </summary>
        internal static string State()
        {
            try
            {
                int nFrozen = 0, nFormulas = 0;
                Excel.Workbook wkb = Global.Application.ActiveWorkbook;
                if (wkb != null)
                    foreach (object o in wkb.Worksheets)
                    {
                        Excel.Worksheet wks = o as Excel.Worksheet;
                        if (wks == null) continue;
                        nFormulas += Count(wks, Excel.XlFindLookIn.xlFormulas, r => (bool)r.HasArray || (bool)r.HasFormula);
                        nFrozen += Count(wks, Excel.XlFindLookIn.xlComments, r =>
                        {
                            string formula, note;
                            return r.Comment != null && SplitFrozenNote(r.Comment.Text(Type.Missing, Type.Missing, Type.Missing), out formula, out note);
                        });
                        // Find keeps the last LookIn; set it back to formulas, as Thaw does.
                        wks.Cells.Find("", Type.Missing, Excel.XlFindLookIn.xlFormulas, Type.Missing, Type.Missing,
                            Excel.XlSearchDirection.xlNext, Type.Missing, Type.Missing, Type.Missing);
                    }
                return new JObject(new JProperty("frozen", nFrozen), new JProperty("formulas", nFormulas)).ToString(Formatting.None);
            }
            catch (Exception ex) { return Error(Global.ErrorMessage(ex)); }
        }

        // Counts the cells of the sheet that Find gives for *Psi* and that pass the test.
        private static int Count(Excel.Worksheet wks, Excel.XlFindLookIn lookIn, Func<Excel.Range, bool> test)
        {
            int n = 0;
            Excel.Range r = wks.Cells.Find("*Psi*", Type.Missing, lookIn, Type.Missing, Type.Missing,
                Excel.XlSearchDirection.xlNext, Type.Missing, Type.Missing, Type.Missing);
            string first = r == null ? "" : r.Address[true, true, Excel.XlReferenceStyle.xlA1, true, Type.Missing];
            while (r != null)
            {
                if (test(r)) n++;
                r = wks.Cells.FindNext(r);
                if (r != null && first == r.Address[true, true, Excel.XlReferenceStyle.xlA1, true, Type.Missing])
                    break;
            }
            return n;
        }

        /// <summary>
        /// Splits a cell note into the frozen formula (its first line) and the note the cell had
        /// before (the rest, or ""). A note is frozen when its first line is a formula, an Array:
        /// or a Spill: line, and mentions Psi. Example: "=PsiNormal(10,2)\nUnit cost" gives
        /// "=PsiNormal(10,2)" and "Unit cost"; "See the Psi manual" is not frozen.
        /// </summary>
        internal static bool SplitFrozenNote(string strNote, out string strFormula, out string strNote0)
        {
            strFormula = "";
            strNote0 = "";
            if (string.IsNullOrEmpty(strNote))
                return false;
            string text = strNote.Replace("\r\n", "\n").Replace('\r', '\n');
            int i = text.IndexOf('\n');
            string line = i < 0 ? text : text.Substring(0, i);
            if (!line.StartsWith("=") && !line.StartsWith(ArrayPrefix, StringComparison.OrdinalIgnoreCase)
                && !line.StartsWith(SpillPrefix, StringComparison.OrdinalIgnoreCase))
                return false;
            if (line.IndexOf("psi", StringComparison.OrdinalIgnoreCase) < 0)
                return false;
            strFormula = line;
            strNote0 = i < 0 ? "" : text.Substring(i + 1);
            return true;
        }

        /// <summary>
        /// Splits a saved spill, "Spill:$C$1:$C$5=SEQUENCE(5)", into the spill range "$C$1:$C$5"
        /// and its formula "=SEQUENCE(5)". Anything else gives false.
        /// </summary>
        internal static bool SplitSpill(string strSaved, out string strRange, out string strFormula)
        {
            strRange = "";
            strFormula = "";
            if (strSaved == null || !strSaved.StartsWith(SpillPrefix, StringComparison.OrdinalIgnoreCase))
                return false;
            string rest = strSaved.Substring(SpillPrefix.Length);
            int i = rest.IndexOf('=');
            if (i <= 0)
                return false;
            strRange = rest.Substring(0, i);
            strFormula = rest.Substring(i);
            return true;
        }

        /// <summary>
        /// 0 when the cell is not part of a spill, 1 when it is the anchor of one (rngSpilledInto is
        /// then the whole spill range), 2 when another cell spills into it.
        /// </summary>
        internal static int SpillOf(Excel.Range rng, out Excel.Range rngSpilledInto)
        {
            rngSpilledInto = null;
            try
            {
                if (!(Late(rng, "HasSpill") is bool b) || !b)
                    return 0;
                Excel.Range parent = Late(rng, "SpillParent") as Excel.Range;
                if (parent != null && Address(parent) != Address(rng))
                    return 2;
                rngSpilledInto = Late(rng, "SpillingToRange") as Excel.Range;
                return rngSpilledInto == null ? 0 : 1;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// The formula of a spill anchor as it spills (Formula2), or Formula where the host has
        /// no Formula2.
        /// </summary>
        internal static string SpillFormula(Excel.Range rng)
        {
            try
            {
                object f = Late(rng, "Formula2");
                if (f != null) return f.ToString();
            }
            catch { }
            return rng.Formula.ToString();
        }

        /// <summary>
        /// The values of a spill range ready to be written back: error values become their text,
        /// which the host turns back into errors.
        /// </summary>
        internal static object SpillValues(object values)
        {
            object[,] a = values as object[,];
            if (a == null)
                return values is int ? ErrorText((int)values) : values;
            object[,] b = (object[,])Array.CreateInstance(typeof(object), new[] { a.GetLength(0), a.GetLength(1) },
                new[] { a.GetLowerBound(0), a.GetLowerBound(1) });
            for (int i = a.GetLowerBound(0); i <= a.GetUpperBound(0); i++)
                for (int j = a.GetLowerBound(1); j <= a.GetUpperBound(1); j++)
                    b[i, j] = a[i, j] is int ? ErrorText((int)a[i, j]) : a[i, j];
            return b;
        }

        /// <summary>
        /// The formula that freezes an error value, e.g. "=#DIV/0!"; null for any other value,
        /// which is written as it is.
        /// </summary>
        internal static string FrozenErrorFormula(object value)
        {
            return value is int ? "=" + ErrorText((int)value) : null;
        }

        /// <summary>
        /// True when thawing the spill saved in strSaved would overwrite formulas: the cell's
        /// spill range now holds some. Notes that are not spills give false.
        /// </summary>
        internal static bool SpillEdited(Excel.Range r, string strSaved)
        {
            string strRange, strFormula;
            if (!SplitSpill(strSaved, out strRange, out strFormula))
                return false;
            object hasFormula = ((Excel.Worksheet)r.Worksheet).Range[strRange, Type.Missing].HasFormula;
            // True for all cells, false for none, null for some.
            return !(hasFormula is bool && !(bool)hasFormula);
        }

        // A Value2 Int32 is always an error; one without a literal of its own is frozen as #N/A.
        private static string ErrorText(int code)
        {
            string s;
            return Errors.TryGetValue(code, out s) ? s : "#N/A";
        }

        private static object Late(Excel.Range rng, string strProperty)
        {
            return rng.GetType().InvokeMember(strProperty, BindingFlags.GetProperty, null, rng, null);
        }

        private static string Address(Excel.Range rng)
        {
            return rng.Address[true, true, Excel.XlReferenceStyle.xlA1, true, Type.Missing];
        }
    }
}
