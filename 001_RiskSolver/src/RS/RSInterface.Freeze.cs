/*
 * Freezes the active workbook: every cell whose formula mentions Psi is replaced by a fixed value,
 * and its formula is kept in the cell comment. Each worksheet is handled in two passes. The first
 * pass walks Find/FindNext hits and fills lists with the address, the comment text to save, the
 * array flag, the value to write and any spill target. The second pass reads those lists by the
 * same index and writes comments, values or trimmed formulas. Application settings are saved first
 * and put back at the end, even after errors.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using RiskSolver;
using RiskSolver.InOutWeb;

namespace RS
{
	public partial class RSInterface
	{
        public void Freeze()
        {
			try
			{
				// If CloseAll returns false or throws, the method returns before any application
				// setting has been changed.
				if (!Global.CloseAll(false, Global.Application.ActiveWorkbook)) return;
			}
			catch (Exception ex)
			{
				Global.ShowError(ex);
				return;
			}
			// These three settings are put back one at a time at the end. Each restore has its own
			// try, so one failure does not skip the others.
			Microsoft.Office.Interop.Excel.XlMousePointer oldCursor = Global.Application.Cursor;
			bool oldScreenUpdating = Global.Application.ScreenUpdating;
			Microsoft.Office.Interop.Excel.XlCalculation oldCalculation = Global.Application.Calculation;
			object obj1 = null;
			try
			{
				Global.Application.ScreenUpdating = false;
				// With manual calculation, writing values does not recalculate the Psi formulas
				// that the loop has not read yet.
				Global.Application.Calculation = Microsoft.Office.Interop.Excel.XlCalculation.xlCalculationManual;
				Global.ResourceLocator.SimulationEnabled = false;
				Global.Application.Cursor = Microsoft.Office.Interop.Excel.XlMousePointer.xlWait;
				object obj = Global.Application.ActiveSheet;
				// The write pass reads these lists by index k, so the scan must append to them in
				// the same order.
				List<string> rs = new List<string>();
				List<string> comments = new List<string>();
				List<bool> rArray = new List<bool>();
				List<object> values = new List<object>();
				List<string> rComments = new List<string>();
				List<string> psiOutputs = new List<string>();
				// Used as a set of addresses already seen. It also holds whole array ranges.
				// Addresses include the sheet name, so the set is not cleared between sheets.
				Dictionary<string, string> arrayRanges = new Dictionary<string, string>();
				obj1 = Global.Application.ActiveSheet;
				foreach (object ws in Global.Application.ActiveWorkbook.Worksheets)
					if (ws is Microsoft.Office.Interop.Excel.Worksheet)
					{
						string sheetName = "";
						try
						{
							Microsoft.Office.Interop.Excel.Worksheet wsh = (Microsoft.Office.Interop.Excel.Worksheet)ws;
							// The wildcard matches any cell whose formula contains Psi anywhere.
							Microsoft.Office.Interop.Excel.Range rng = wsh.Cells.Find("*Psi*", System.Type.Missing, Microsoft.Office.Interop.Excel.XlFindLookIn.xlFormulas,
								System.Type.Missing, System.Type.Missing, Microsoft.Office.Interop.Excel.XlSearchDirection.xlNext, System.Type.Missing,
								 System.Type.Missing, System.Type.Missing);
							// FindNext wraps around to the first hit, so this address is what ends
							// the loop.
							string startAddress = (rng == null) ? "" : (string)rng.Address[true, true, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, true, System.Type.Missing];
							bool b = true;
							sheetName = wsh.Name;
							while (rng != null)
							{
								// The sheet is selected only once, before its first hit. If it
								// cannot be selected, its scan stops.
								if (b)
								{
									try
									{
										wsh.Select(System.Type.Missing);
									}
									catch (Exception)
									{
										break;
									}
									b = false;
								}
								Microsoft.Office.Interop.Excel.Range rngSpilledInto;
								// Cells for which SpillOf returns 2 are skipped. Otherwise
								// rngSpilledInto, when set, chooses the spill branch below.
								if (FreezeWeb.SpillOf(rng, out rngSpilledInto) != 2)
								{
									if ((bool)rng.HasArray || (bool)rng.HasFormula)
									{
										string adr = rng.Address[true, true, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, true, System.Type.Missing];
										string arr = "";
										string adrUpper = adr;
										rs.Add(adrUpper);
										if (!arrayRanges.ContainsKey(adrUpper))
										{
											arrayRanges[adrUpper] = adrUpper;
											if (rng.HasArray)
											{
												// For an array formula, adrUpper becomes the whole
												// array range and arr becomes its top-left cell.
												// Only that top-left cell gets the "Array:" comment.
												adrUpper = rng.CurrentArray.Address[true, true, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, true, System.Type.Missing];
												arr = ((Microsoft.Office.Interop.Excel.Range)rng.CurrentArray.Cells[1, 1]).Address[true, true, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, true, System.Type.Missing];
												arrayRanges[adrUpper] = adrUpper;
											}
											try
											{
												if (rng.Comment != null)
												{
													object obj2 = rng.Comment.Text(System.Type.Missing, System.Type.Missing, System.Type.Missing);
													if (obj2 != null)
														rComments.Add(obj2.ToString());
													else
														rComments.Add("");
												}
												else
												{
													rComments.Add("");
												}
											}
											catch
											{
												rComments.Add("");
											}
											// If the text "PsiBaseCase(" is found, the cell is
											// frozen to that base-case argument rather than its
											// current value.
											int i = rng.Formula.ToString().IndexOf("PsiBaseCase(");
											// The address is taken without the sheet name, because
											// the write pass resolves it on the cell's own
											// worksheet.
											string psiOutput = (rngSpilledInto == null) ? null : (string)rngSpilledInto.Address[true, true, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, false, System.Type.Missing];
											psiOutputs.Add(psiOutput);
											if (rngSpilledInto != null)
											{
												rArray.Add(false);
												comments.Add("Spill:" + psiOutput + FreezeWeb.SpillFormula(rng));
												values.Add(rngSpilledInto.Value2);
											}
											else
											{
												if (i < 0)
												{
													if ((bool)(rng.HasArray))
													{
														rArray.Add(true);
														if (adr == arr)
														{
															comments.Add("Array:" + Global.Application.Range[arrayRanges[adrUpper], System.Type.Missing].Address[System.Type.Missing, System.Type.Missing, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, System.Type.Missing, System.Type.Missing] + "=" + rng.Formula);
														}
														else
														{
															comments.Add("");
														}
														values.Add(rng.Value2);
													}
													else
													{
														rArray.Add(false);
														comments.Add("" + rng.Formula);
														values.Add(rng.Value2);
													}
												}
												else
												{
													// i + 12 skips the 12 characters of "PsiBaseCase(",
													// and the argument ends at the first ')'. For
													// example, "=PsiNormal(10,2,PsiBaseCase(B2*3))"
													// gives "B2*3". That text is not a number, so it is
													// evaluated.
													string s = rng.Formula.ToString().Substring(i + 12);
													int j = s.IndexOf(")");
													s = s.Substring(0, j);
													double d;
													if (!double.TryParse(s, out d))
														s = Global.EvaluateFormula(s);
													if ((bool)rng.HasArray)
													{
														rArray.Add(true);
														if (adr == arr)
														{
															comments.Add("Array:" + ((Microsoft.Office.Interop.Excel._Application)Global.Application).Range[arrayRanges[adrUpper], System.Type.Missing].Address[System.Type.Missing, System.Type.Missing, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, System.Type.Missing, System.Type.Missing] + "=" + rng.Formula);
														}
														else
														{
															comments.Add("");
														}
													}
													else
													{
														rArray.Add(false);
														comments.Add("" + rng.Formula);
													}
													values.Add(s);
												}
											}
										}
									}
								}
								rng = wsh.Cells.FindNext(rng);
								if (rng != null && startAddress == rng.Address[true, true, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, true, System.Type.Missing])
								{
									break;
								}
							}
							// Write pass. rs[k] includes the sheet, so it resolves without the
							// sheet being active.
							for (int k = 0; k < rs.Count; k++)
							{
								object obj2;
								Microsoft.Office.Interop.Excel.Range cel = Global.Application.Range[rs[k], System.Type.Missing];
								// An empty comment marks a non-top-left array cell, which just
								// receives its value.
								if (comments[k] != "")
								{
									if (rArray[k])
									{
										// The array formula must be cleared before single cells of
										// the array can be written.
										cel.CurrentArray.ClearContents();
									}
									try
									{
										if (cel.Comment != null)
											cel.Comment.Delete();
									}
									catch
									{
									}
									cel.Worksheet.Select(System.Type.Missing);
									try
									{
										// The saved formula comes first, followed by any comment
										// the cell had before.
										cel.AddComment((rComments[k] == "") ? comments[k] : (comments[k] + "\n" + rComments[k]));
									}
									catch
									{
										throw new Exception("Unable to add comment to cell " + rs[k]);
									}
								}
								// For a spill, the stored values are written into the spilled
								// range.
								if (psiOutputs[k] != null)
								{
									((Microsoft.Office.Interop.Excel._Worksheet)cel.Worksheet)[psiOutputs[k], System.Type.Missing].Value2 = FreezeWeb.SpillValues(values[k]);
								}
								else
								{
									// Get rid of PsiOutput() in formula if it is present
									string formula = comments[k];
									// Each PsiOutput() is removed along with its joining operator.
									// Take "=A1+PsiOutput()": the scan back stops at '+', and
									// [3,15) is removed, leaving "=A1". Take "=PsiOutput()+A1":
									// the scan back reaches '=', so the removal runs forward
									// through the next '+' instead, leaving "=A1".
									int index = formula.IndexOf("PsiOutput()");
									// A cell without PsiOutput() is always frozen to its value.
									if (index < 0) formula = "";
									while (index >= 0)
									{
										int endIndex = index + 11;
										index--;
										while (index > 0)
										{
											if (formula[index] == '+' || formula[index] == '-' || formula[index] == '=') break;
											if (formula[index] != ' ') break;
											index--;
										}
										if (formula[index] == '=')
										{
											while (endIndex < formula.Length)
											{
												if (formula[endIndex] == '+' || formula[endIndex] == '-')
												{
													endIndex++;
													break;
												}
												endIndex++;
											}
											index++;
										}
										formula = formula.Substring(0, index) + formula.Substring(endIndex);
										index = formula.IndexOf("PsiOutput()");
									}
									formula = formula.Trim();
									// If any other Psi call remains, the formula cannot be kept,
									// so the cell gets its value. PsiBaseCase cells therefore
									// receive the base-case text.
									index = formula.IndexOf("Psi");
									if (index >= 0) formula = "";
									if (formula == "=") formula = "";
									if (formula == "")
									{
										// Writing value...
										obj2 = values[k];
										// When FrozenErrorFormula returns a formula for the value,
										// that formula is written instead of the raw value.
										string frozenFormula = FreezeWeb.FrozenErrorFormula(obj2);
										if (frozenFormula != null)
										{
											cel.Formula = frozenFormula;
										}
										else
											cel.Value2 = obj2;
									}
									else
									{
										// Only formulas whose sole Psi use was PsiOutput() stay
										// live, with that part removed.
										cel.Formula = formula;
									}
								}
							}
							// The lists are cleared per sheet, so the next sheet's indices start
							// at zero.
							rs.Clear();
							rArray.Clear();
							comments.Clear();
							values.Clear();
							rComments.Clear();
							psiOutputs.Clear();

							// The originally active sheet is brought back after each sheet. A
							// non-worksheet, such as a chart sheet, is activated late-bound.
							if (obj is Microsoft.Office.Interop.Excel.Worksheet)
							{
								((Microsoft.Office.Interop.Excel.Worksheet)obj).Select(System.Type.Missing);
							}
							else
							{
								obj.GetType().InvokeMember("Activate",
									BindingFlags.InvokeMethod, null, obj, null);
							}
							rng = wsh.Cells.Find("", System.Type.Missing, Microsoft.Office.Interop.Excel.XlFindLookIn.xlFormulas, System.Type.Missing, System.Type.Missing,
								Microsoft.Office.Interop.Excel.XlSearchDirection.xlNext, System.Type.Missing, System.Type.Missing, System.Type.Missing);
						}
						catch (Exception e)
						{
							// A failure on one sheet is reported, and the loop goes on to the next
							// sheet.
							Global.ShowError("Error while processing the worksheet " + sheetName + "\r\n\r\n" + e.Message);
						}
					}
			}
			catch (Exception e)
			{
				Global.ShowError(e);
			}
			try
			{
				if (obj1 != null)
					obj1.GetType().InvokeMember("Activate",
								BindingFlags.InvokeMethod, null, obj1, null);
			}
			catch { }
			// This is set to true whatever its value was before the call.
			Global.ResourceLocator.SimulationEnabled = true;
			try
			{
				Global.Application.ScreenUpdating = oldScreenUpdating;
			}
			catch
			{
			}
			try
			{
				Global.Application.Calculation = oldCalculation;
			}
			catch
			{
			}
			try
			{
				Global.Application.Cursor = oldCursor;
			}
			catch
			{
			}
		}
	}
}
