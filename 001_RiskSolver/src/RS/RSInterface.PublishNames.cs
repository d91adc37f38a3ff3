/*
 * Builds a RiskSolver problem from the active workbook, walks its variables and functions, and
 * adds a workbook name for each uncertain one, plus one count name per kind. Names are numbered
 * from 1 in model index order (rsadist1, rsadist2, … and rsaout1, …), so a reader can loop from 1
 * up to the count value. Any exception is swallowed, which leaves in place whatever names were
 * added before the failure. The problem object is disposed in finally whenever it was created.
 */
using System;
using System.Windows.Forms;

namespace RS
{
    public partial class RSInterface
    {
        #region AddPublishNames
        private void AddPublishNames()
        {
            // Add names for Publish Model to Excel
            RiskSolver.RSE.Problem problem = null;
            try
            {
                problem = new RiskSolver.RSE.Problem();
                Microsoft.Office.Interop.Excel.Workbook workbook = RiskSolver.Global.Application.ActiveWorkbook;
                // The problem is initialised from the workbook here, before its Model is read
                // below.
                problem.RSInit(workbook);

                int i;
                int uncountVariable = 0;
                // Write out distribution definitions for uncertain variables
                for (i = 0; i < problem.Model.NumVariables[RiskSolver.RSE.Variable_Type.All]; i++)
                {
                    RiskSolver.RSE.Variable variable = problem.Model.IndexVariable[i];
                    // Count and write out uncertain variables;
                    if (variable.VariableType == RiskSolver.RSE.Variable_Type.Uncertain)
                    {
                        string name = variable.Name;
                        // The bracketed workbook part is removed only when the name contains '!'
                        // and both brackets; otherwise the name is kept as it is. For example,
                        // "[Book1.xlsx]Sheet1!A1" has ncLeft 0, so the prefix is empty and the
                        // result is "Sheet1!A1".
                        if (name.IndexOf('!') >= 0)
                        {
                            int ncLeft = name.IndexOf('[');
                            int ncRight = name.IndexOf(']');
                            if (ncLeft >= 0 && ncRight >= 0)
                            {
                                // Cut out the external workbook name
                                name = ((ncLeft > 0) ? name.Substring(0, ncLeft) : "") + name.Substring(ncRight + 1);
                            }
                        }
                        // The value is the stripped cell name, a colon, then the cell's formula
                        // without its first character. The cell is looked up by the unstripped
                        // variable.Name. An empty formula makes Substring(1) throw, which ends the
                        // method through the catch.
                        workbook.Names.Add("rsadist" + (uncountVariable + 1).ToString(),
                                name + ":" +
                                RiskSolver.Global.Application.Range[variable.Name, System.Type.Missing].Formula.ToString().
                                                Substring(1), false,
                                        System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing,
                                        System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
                           
                        // Only uncertain variables advance the counter, so numbering stays
                        // consecutive even when other variables are skipped.
                        uncountVariable++;
                    }
                }
                // Written even when zero. For example, 3 uncertain variables among 10 give
                // rsadist1 to rsadist3 and rsadistcount 3.
                workbook.Names.Add("rsadistcount", uncountVariable, false,
                        System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing,
                        System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
                // Write out distribution definitions for uncertain functions
                int uncountFunction = 0;
                for (i = 0; i < problem.Model.NumFunctions[RiskSolver.RSE.Function_Type.All]; i++)
                {
                    RiskSolver.RSE.Function function = problem.Model.IndexFunction[i];
                    // Count and write out uncertain functions;
                    if (function.FunctionType == RiskSolver.RSE.Function_Type.Uncertain)
                    {
                        string functionCell = function.Name;
                        if (functionCell.IndexOf('!') >= 0)
                        {
                            int ncLeft = functionCell.IndexOf('[');
                            int ncRight = functionCell.IndexOf(']');
                            if (ncLeft >= 0 && ncRight >= 0)
                            {
                                // Cut out the external workbook name
                                functionCell = ((ncLeft > 0) ? functionCell.Substring(0, ncLeft) : "") + functionCell.Substring(ncRight + 1);
                            }
                        }
                        // Unlike the inputs, an output name stores only the stripped cell
                        // reference, with no formula.
                        workbook.Names.Add("rsaout" + (uncountFunction + 1).ToString(),
                                functionCell, false,
                                System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing,
                                System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
                        uncountFunction++;
                    }
                }
                // Holds the number of rsaout names just written, using the same rule as
                // rsadistcount.
                workbook.Names.Add("rsaoutcount", uncountFunction, false,
                        System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing,
                        System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
            }
            catch
            {
            }
            finally
            {
                if (problem != null)
                {
                    // Runs on both success and failure, so the problem is released even after a
                    // swallowed exception.
                    problem.Dispose();
                }
                problem = null;
            }
        }
        #endregion AddPublishNames
    }
}
