/*
 * Builds formulas for the Psi statistics functions and writes them into worksheet cells the user
 * chooses. Place reads the current selection and uses range prompts to get the target cell, a
 * second cell for correlation functions and the output location, then passes all three ranges to
 * Insert. The string overload of Insert parses addresses instead of prompting. Formula and Preview
 * assemble "=func(target[,corr],defaults)", and Reference shortens each address relative to the
 * output cell. Every write clears ResourceLocator.StopMenu for its duration and restores the
 * earlier value afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using System.Linq;

namespace RiskSolver.Selection
{
	static class SelectOutput
	{
		/// <summary>
		/// Gives the trailing arguments that go after the references; for example, PsiTargetCI gets
		/// "0" and "0.95", which yields =PsiTargetCI(B2,0,0.95). Any unlisted function gets an
		/// empty array, so its formula holds only the references.
		/// </summary>
		static string[] DefaultArgs(string func)
		{
			switch (func)
			{
				case "PsiMeanCI":
				case "PsiMeanCIB":
				case "PsiStdDevCI":
				case "PsiTheoPtoX": case "PsiTheoQtoX":
				case "PsiPercentile": case "PsiPercentileD":
				case "PsiTheoPercentile": case "PsiTheoPercentileD":
				case "PsiPtoX": case "PsiQtoX":
					return new[] { "0.95" };
				case "PsiCITrials":
					return new[] { "0.95", "0.5" };
				case "PsiCount":
					return new[] { "1" };
				case "PsiTarget": case "PsiTargetD":
				case "PsiTheoXtoY": case "PsiTheoXtoQ": case "PsiTheoXtoP":
				case "PsiTheoTarget": case "PsiTheoTargetD":
				case "PsiXtoP": case "PsiXtoQ":
					return new[] { "0" };
				case "PsiTargetCI":
					return new[] { "0", "0.95" };
				case "PsiPercentileCI":
					return new[] { "0.95", "0.95" };
				default:
					return new string[0];
			}
		}
		static internal bool IsCorrelation(string func)
		{
			return func == "PsiCorrelation" || func == "PsiKendallTau" || func == "PsiSpearmanRho";
		}

        public static void Place(string func, bool bCheckCell)
		{
            Excel.Range selection = null;
            // A selection that is not a range (a shape, for example) makes the cast yield null,
            // and any COM exception is swallowed, so both cases end in the warning below.
            try { selection = Global.Application.Selection as Excel.Range; } catch { }
            if (selection == null)
            {
				Global.ShowError("Select the cell for the statistics function.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// When bCheckCell is false the whole selection is the target, so the prompt below runs
			// only when the scan finds no value or formula.
			Excel.Range target = bCheckCell ? FirstUsedCell(selection) : selection;
			if (target == null)
			{
				// The preview keeps "{0}" where the chosen target will go; correlation functions
				// show "…" for the second reference.
				target = Global.InputBoxRange(
					"Select the output cell for which to compute a result.",
					SheetAddress(selection),
					Preview(func, "{0}", IsCorrelation(func) ? "…" : null));
				if (target == null)
					return;
			}
			
			Excel.Range corr = null;
			if (IsCorrelation(func))
			{
				// No location is known yet, so the target appears as a plain relative address with
				// no sheet prefix.
				corr = Global.InputBoxRange("Select the cell to correlate with.", "", Preview(func, Reference(target, null), "{0}"));
				if (corr == null)
					return;
			}

			var location = Global.InputBoxRange("Select the cell where this formula will be placed.", "", Formula(func, target, corr, null));
			if (location == null)
				return;

			Insert(func, target, corr, location);
		}

		public static void PlaceFormula(string strFormula)
		{
			Excel.Range location = Global.InputBoxRange("Select the cell where this formula will be placed.", "", strFormula);
			if (location == null)
				return;

			Write(location, strFormula);
		}

		public static void PlaceFunctionOfRange(string func)
		{
			Excel.Range selection = null;
			try { selection = Global.Application.Selection as Excel.Range; } catch { }
			if (selection == null)
			{
				Global.ShowError("Select the cell for the function.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// A merged area counts as a single cell even though Cells.Count is greater than one.
			if (selection.Cells.Count != 1 && !(selection.MergeCells is bool && (bool)selection.MergeCells))
				Global.Box("Select a single cell.", Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
			else
			{
				// PsiSlurp prompts and writes with an extra ", 1" argument; every other name gets
				// only the input reference.
				Excel.Range input = func == "Dist" ?
					Global.InputBoxRange("Select the cells to encrypt.", "", "") :
				Global.InputBoxRange("Select the data for this formula in " + SheetAddress(selection) + ".", "",
					"=" + func + "({0}" + (func == "PsiSlurp" ? ", 1)" : ")"));
				if (input != null)
				{
					if (func == "Dist")
						Write(selection, "=PsiSip(\"TestEncryptedString\")");
					else if (func == "PsiSlurp")
						Write(selection, "=PsiSlurp(" + Reference(input, selection) + ", 1)");
					else
						Write(selection, "=" + func + "(" + Reference(input, selection) + ")");
				}
			}
		}

		/// <summary>
		/// The parameter order is target, location, correlation, which differs from the private
		/// overload. The correlation string is read only for correlation functions, and any address
		/// that fails to parse ends the call without writing.
		/// </summary>
		public static void Insert(string func, string strTarget, string strLocation, string strCorrelation)
		{
			Excel.Range target = ParseRange(strTarget);
			if (target == null)
				return;
			Excel.Range corr = null;
			if (IsCorrelation(func))
			{
				corr = ParseRange(strCorrelation);
				if (corr == null)
					return;
			}
			Excel.Range location = ParseRange(strLocation);
			if (location == null)
				return;
			Insert(func, target, corr, location);
		}

		static void Insert(string func, Excel.Range target, Excel.Range corr, Excel.Range location)
		{
			// The saved flag is restored in finally even when building or writing the formula
			// throws; the exception is shown to the user and not rethrown.
			bool bStopMenu = Global.ResourceLocator.StopMenu;
			Global.ResourceLocator.StopMenu = false;
			try
			{
				string strFormula = Formula(func, target, corr, location);

				// This writes an array formula with ",0,n)" replacing the closing parenthesis,
				// where n is the cell count; =PsiFrequency(B2) into 5 cells becomes
				// =PsiFrequency(B2,0,5).
				if (func == "PsiFrequency")
					location.FormulaArray = strFormula.Substring(0, strFormula.Length - 1) + "," + "0" + "," + location.Cells.Count.ToString() + ")";
				else if (location.Cells.Count == 1 || (func == "PsiData") || (func == "PsiSimData") ||
					 (location.MergeCells is bool && ((bool)location.MergeCells)))
					Write(location, strFormula);
				else
				{
					// Each cell gets the formula with a 1-based index appended, numbered across
					// each row in turn; for a 2x2 range, =PsiMean(B2) becomes ",1)" and ",2)" in
					// the first row and ",3)" and ",4)" in the second.
					var cell = 1;
					for (var i = 1; i <= location.Rows.Count; i++)
						for (var j = 1; j <= location.Columns.Count; j++)
							Global.SetFormula((Excel.Range)location.Cells[i, j], strFormula.Substring(0, strFormula.Length - 1) + "," + (cell++).ToString() + ")");
				}
			}
			catch (Exception e)
			{
				Global.ShowError(e);
			}
			finally
			{
				Global.ResourceLocator.StopMenu = bStopMenu;
			}
		}

		static void Write(Excel.Range location, string strFormula)
		{
			bool bStopMenu = Global.ResourceLocator.StopMenu;
			Global.ResourceLocator.StopMenu = false;
			try
			{
				// The external absolute address includes the workbook and sheet, so the write does
				// not depend on which sheet is active.
				Global.ResourceLocator.SetLocalFormula(location.Address[true, true, Excel.XlReferenceStyle.xlA1, true], strFormula);
			}
			finally
			{
				Global.ResourceLocator.StopMenu = bStopMenu;
			}
		}

		static string Formula(string func, Excel.Range target, Excel.Range corr, Excel.Range location)
		{
			string strTarget = Reference(target, location);
			string strCorr = corr == null ? null : Reference(corr, location);
			return Preview(func, strTarget, strCorr);
		}

		static string Preview(string func, string strTarget, string strCorr)
		{
			var lArgs = new List<string>();
			lArgs.Add(strTarget);
			if (strCorr != null)
				lArgs.Add(strCorr);
			lArgs.AddRange(DefaultArgs(func));
			return "=" + func + "(" + string.Join(",", lArgs.ToArray()) + ")";
		}

		/// <summary>
		/// For target B2 on Sheet1: if the location is in the same workbook on Sheet2, the result
		/// is 'Sheet1'!B2. If the location is in another workbook, it is the full external address.
		/// If there is no location or it is on the same sheet, it is B2.
		/// </summary>
		static string Reference(Excel.Range r, Excel.Range location)
		{
			if (location != null)
			{
				var wks1 = (Excel.Worksheet)r.Worksheet;
				var wks2 = (Excel.Worksheet)location.Worksheet;
				var bk1 = ((Excel.Workbook)wks1.Parent).Name;
				var bk2 = ((Excel.Workbook)wks2.Parent).Name;
				if (bk1 != bk2)
					return r.Address[false, false, Excel.XlReferenceStyle.xlA1, true];
				if (wks1.Name != wks2.Name)
					return SheetName(wks1) + "!" + r.Address[false, false, Excel.XlReferenceStyle.xlA1, false];
			}
			return r.Address[false, false, Excel.XlReferenceStyle.xlA1, false];
		}

        internal static string SheetAddress(Excel.Range r)
        {
            try
            {
                return SheetName((Excel.Worksheet)r.Worksheet) + "!" + r.Address[true, true, Excel.XlReferenceStyle.xlA1, false];
            }
            catch
            {
                return "";
            }
        }

		static string SheetName(Excel.Worksheet wks)
		{
			// The name is always quoted, and embedded apostrophes are doubled, so O'Brien becomes
			// 'O''Brien'.
			return @"'" + wks.Name.Replace("'", "''") + @"'";
        }

        internal static Excel.Range FirstUsedCell(Excel.Range r)
        {
            // The scan stops at 100 rows by 100 columns to limit COM calls, and a cell that throws
            // while being read is skipped.
            var nr = Math.Min(r.Rows.Count, 100);
            var nc = Math.Min(r.Columns.Count, 100);
            for (var i = 1; i <= nr; i++)
                for (var j = 1; j <= nc; j++)
                    try
                    {
                        var c = (Excel.Range)r[i, j];
                        var v = c.Value2;
                        // A formula counts even when it shows an empty result, while a constant
                        // counts only if its text is not empty.
                        if ((bool)c.HasFormula || v != null && (v.ToString() != ""))
                            return c;
                    }
                    catch { }
            return null;
        }

        static Excel.Range ParseRange(string strAddress)
        {
            try
            {
                if (!string.IsNullOrEmpty(strAddress))
                {
                    // A leading "=" is stripped so that a formula-style reference such as
                    // "=Sheet1!A1" still resolves.
                    Excel.Range r = (Excel.Range)Global.Application.Range[strAddress.Trim().TrimStart('=')];
                    return r;
                }
            }
            catch { }
            // This runs both for empty input and for an address Excel rejects.
            Global.ShowError("'" + strAddress + "' is not a valid cell reference.");
            return null;
        }
	}
}
