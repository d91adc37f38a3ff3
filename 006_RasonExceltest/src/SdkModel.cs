/*
 * Wraps one solver model file behind a single object. The constructor first tries to load the file
 * as a Problem and keeps it only if it is an optimization or simulation model; otherwise it falls
 * back to a JSONCalculator, then snapshots every input's values into Inputs. Callers read or
 * change inputs with GetInput/SetInput, restore them with ResetInputs, and call Solve, which fills
 * Results, Objective, NumTrials or CalcResults according to Kind. Every member routes through
 * whichever of _prob and _calc is set, so exactly one is live between construction and Dispose.
 * Format.Number renders the doubles used in bound text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SolverPlatform;
using SolverPlatform.Data;
using SolverPlatform.DAG;

namespace RasonExceltest
{
    /// <summary>What the model file is: an optimization model, a simulation model, or a calculation model.</summary>
    public enum ModelKind { Optimization, Simulation, Calculation }

    /// <summary>
    /// The Solver SDK's Problem / JSONCalculator boilerplate: open a model file, enumerate its
    /// inputs, let the caller change them, solve, and collect the results.
    /// </summary>
    public class SdkModel : IDisposable
    {
        /// <summary>
        /// Exactly one of these is non-null once the constructor returns; Dispose nulls both, after
        /// which IsProblem and IsCalc report false and GetInput returns null.
        /// </summary>
        Problem         _prob;
        JSONCalculator  _calc;

        // -------- open --------------------------------------------------------

        /// <summary>The model file that was opened.</summary>
        public string FileName { get; private set; }
        /// <summary>Whether it's an optimization model, a simulation model, or a calculation model.</summary>
        public ModelKind Kind { get; private set; }
        /// <summary>Taken from the model's own FileFormat parameter.</summary>
        public File_Format FileFormat { get; private set; }

        // -------- the model ---------------------------------------------------

        /// <summary>Every input, in declaration order.</summary>
        public List<ModelInput> Inputs { get; private set; }
        /// <summary>Decision variables.</summary>
        public int NumDecisions { get; private set; }
        /// <summary>Constraints.</summary>
        public int NumConstraints { get; private set; }
        /// <summary>Uncertain inputs.</summary>
        public int NumUncertainInputs { get; private set; }
        /// <summary>Uncertain outputs.</summary>
        public int NumUncertainOutputs { get; private set; }
        /// <summary>The solver engine's name.</summary>
        public string EngineName { get; private set; }

        /// <summary>The solver type, straight off the solver object.</summary>
        public Solver_Type Sense { get; private set; }

        /// <summary>
        /// Solved turns true after the first Solve call even when that call fails; Succeeded and
        /// StatusText describe the latest call, and StatusText holds the exception message when the
        /// solver threw.
        /// </summary>
        public bool   Solved       { get; private set; }
        public bool   Succeeded    { get; private set; }
        public string StatusText   { get; private set; }

        /// <summary>The optimal solution, or the simulation's summary statistics.</summary>
        public List<ResultRow> Results { get; private set; }
        /// <summary>The optimization objective, null for a simulation model.</summary>
        public ResultRow Objective { get; private set; }
        /// <summary>How many trials were run (simulation only).</summary>
        public int NumTrials { get; private set; }

        /// <summary>The calculation model's full result (calculation only).</summary>
        public string CalcResults { get; private set; }
        /// <summary>Time taken by the last solve.</summary>
        public TimeSpan SolveTime { get; private set; }

        // ----------------------------------------------------------------------

        public bool IsProblem { get { return _prob != null; } }
        public bool IsCalc    { get { return _calc != null; } }

        /// <summary>Whether the model has any input data.</summary>
        public bool HasDataInputs
        {
            get
            {
                // A Problem is checked first; with neither object set (after Dispose) the answer
                // is false rather than an exception.
                if (_prob != null) return _prob.InputData.Count > 0;
                return _calc != null && _calc.InputData.Count > 0;
            }
        }

        /// <summary>
        /// A null from the constructor becomes empty, so WorkbookName and GetRason only need an
        /// emptiness test.
        /// </summary>
        string _strWorkbook = "";

        public SdkModel(string strFileName, string strWorkbook)
        {
            FileName = strFileName;
            _strWorkbook = strWorkbook ?? "";
            Inputs   = new List<ModelInput>();
            Results  = new List<ResultRow>();
            EngineName = "";
            StatusText = "";

            // Keeps the first error seen, so the Problem's message wins over the calculator's in
            // the final exception.
            string optErrors = "";
            try
            {
                _prob = new Problem();
                _prob.Load(strFileName, File_Format.rsFF_MODEL);
                // Each flag parameter is read as a double and any nonzero value selects that kind;
                // a file with neither flag set is released so the calculator gets a turn.
                if (Param("OptModel") != 0)       Kind = ModelKind.Optimization;
                else if (Param("SimModel") != 0)  Kind = ModelKind.Simulation;
                else { _prob.Dispose(); _prob = null; }
            }
            // Anything that can't be read as an optimization or simulation model is tried
            // as a calculation model next.
            catch (SolverException e) { optErrors = e.Message; if (_prob != null) _prob.Dispose(); _prob = null; }

            // Reached both when loading threw and when the file loaded but was neither kind.
            if (_prob == null)
            {
                try
                {
                    _calc = new JSONCalculator();
                    _calc.Open(strFileName);
                    Kind = ModelKind.Calculation;
                }
                catch (SolverException e) { if (_calc != null) _calc.Dispose(); _calc = null;
                                            if (optErrors == "") optErrors = e.Message; }
            }

            // Neither reader accepted the file; the message names just the file and, when one was
            // caught, the first solver error after a blank line.
            if (_prob == null && _calc == null)
                throw new InvalidDataException("Solver SDK could not find an optimization, simulation or calculation model in "
                    + Path.GetFileName(strFileName) + "."
                    + (optErrors != "" ? "\r\n\r\n" + optErrors : ""));

            // -- what did it read, exactly? ----------------------------------
            InputDataCollection inputData;
            if (_prob != null)
            {
                // Param returns a double, so the format code is cast to the enum.
                FileFormat = (File_Format)Param("FileFormat");

                inputData = _prob.InputData;

                // Counts come from the model's per-type tallies; a calculation model leaves all
                // four at zero.
                NumDecisions        = _prob.Model.NumVariables[Variable_Type.Variable_Result_Var];
                NumConstraints      = _prob.Model.NumFunctions[Function_Type.Function_Constraint];
                NumUncertainInputs  = _prob.Model.NumVariables[Variable_Type.Variable_Uncertain_Var];
                NumUncertainOutputs = _prob.Model.NumFunctions[Function_Type.Function_Uncertain];
                Sense               = _prob.Solver.SolverType;

                if (Kind == ModelKind.Optimization)
                {
                    // The engine lookup can raise a SolverException; EngineName then stays empty
                    // rather than failing the load.
                    try { EngineName = _prob.Engine.Name; }
                    catch (SolverException) { }
                }
            }
            else
            {
                // Param reads only through _prob, so the calculator's own ModelParams supplies the
                // format here.
                FileFormat = (File_Format)(double)_calc.ModelParams["FileFormat"].Value;
                inputData  = _calc.InputData;
            }

            // Inputs follows the collection's order, and each entry's Original is the snapshot
            // that ResetInputs later writes back.
            for (int pos = 0; pos < inputData.Count; pos++)
            {
                InputData idata = inputData[pos];

                // A calculation model on a workbook reads its input values through a data frame.
                if (_calc != null &&
                    (FileFormat == File_Format.rsFF_XL || FileFormat == File_Format.rsFF_X32))
                {
                    // A data frame is created per input and disposed right after AllValues is
                    // taken.
                    using (ExcelDataFrame df = new ExcelDataFrame(idata))
                        Inputs.Add(new ModelInput
                        {
                            Name     = idata.Name,
                            Rows     = idata.Rows,
                            Columns  = idata.Columns,
                            Original = (object[,])df.AllValues
                        });
                    // Skips the numeric copy below, which serves Problem inputs and calculation
                    // models not read from a workbook.
                    continue;
                }

                // Every double is boxed into an object array so both kinds of input share
                // ModelInput.Original; for example, a 2×3 input yields a 2×3 object[,] of boxed
                // doubles, which ResetInputs converts back.
                double[,] values = idata.Value.Array;
                object[,] copy = new object[values.GetLength(0), values.GetLength(1)];
                for (int rr = 0; rr < values.GetLength(0); rr++)
                    for (int cc = 0; cc < values.GetLength(1); cc++) copy[rr, cc] = values[rr, cc];

                Inputs.Add(new ModelInput
                {
                    Name     = idata.Name,
                    Rows     = idata.Rows,
                    Columns  = idata.Columns,
                    Original = copy
                });
            }
        }

        /// <summary>
        /// A second call finds both fields null and does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_prob  != null) _prob.Dispose();   _prob  = null;
            if (_calc  != null) _calc.Dispose();   _calc  = null;
        }

        /// <summary>Whether the model was read from a workbook.</summary>
        public bool IsExcelFile
        {
            // Both workbook formats count; GetRason treats any other format as a plain file on
            // disk.
            get { return FileFormat == File_Format.rsFF_XL || FileFormat == File_Format.rsFF_X32; }
        }

        /// <summary>The workbook name given to the constructor, or else the model file's name.</summary>
        public string WorkbookName
        {
            // For example, with no workbook given and FileName C:\m\plan.json, this yields
            // plan.json.
            get { return !String.IsNullOrEmpty(_strWorkbook) ? _strWorkbook : Path.GetFileName(FileName); }
        }

        /// <summary>
        /// Dereferences _prob without a check, so it is called only on the constructor's Problem
        /// path.
        /// </summary>
        double Param(string strName)
        {
            return _prob.Model.Params[strName].Value;
        }

        /// <summary>
        /// Looks the input up by name on every call, in whichever object is live.
        /// </summary>
        InputData GetInputData(string strName)
        {
            return _prob != null ? _prob.InputData[strName] : _calc.InputData[strName];
        }

        /// <summary>
        /// A Problem yields the cell's double boxed as object, and a calculator reads through a
        /// short-lived data frame; with neither loaded (after Dispose) it returns null.
        /// </summary>
        public object GetInput(ModelInput input, int nRow, int nCol)
        {
            if (_prob != null) return GetInputData(input.Name).Value[nRow, nCol];
            if (_calc != null) using (ExcelDataFrame df = new ExcelDataFrame(GetInputData(input.Name)))
                       return df.get_ValueAsObject(nRow, nCol);
            return null;
        }

        public void SetInput(ModelInput input, int nRow, int nCol, object Value)
        {
            if (_prob != null) { GetInputData(input.Name).Value[nRow, nCol] = Convert.ToDouble(Value); return; }
            if (_calc != null) using (ExcelDataFrame df = new ExcelDataFrame(GetInputData(input.Name)))
                       df.set_ValueAsObject(nRow, nCol, Value);
        }

        /// <summary>Put every input back exactly as the model read it.</summary>
        public void ResetInputs()
        {
            // Only inputs listed in Inputs are restored, each as a whole array rather than cell by
            // cell.
            foreach (ModelInput input in Inputs)
            {
                if (_prob != null)
                {
                    // Undoes the boxing done in the constructor: a 1×2 snapshot {4, 7} becomes a
                    // double[1,2] that is assigned back in one step.
                    double[,] original = new double[input.Original.GetLength(0), input.Original.GetLength(1)];
                    for (int rr = 0; rr < original.GetLength(0); rr++)
                        for (int cc = 0; cc < original.GetLength(1); cc++)
                            original[rr, cc] = Convert.ToDouble(input.Original[rr, cc]);
                    GetInputData(input.Name).Value.Array = original;
                }
                else if (_calc != null)
                {
                    // The calculator takes the object snapshot back through a fresh data frame.
                    using (ExcelDataFrame df = new ExcelDataFrame(GetInputData(input.Name)))
                        df.AllValues = input.Original;
                }
            }
        }

        // -------- solving -------------------------------------------------------

        public void Solve()
        {
            // Clears the previous run first, so a solver that throws leaves empty results rather
            // than stale ones.
            Results       = new List<ResultRow>();
            Objective     = null;
            CalcResults   = null;
            NumTrials     = 0;
            Succeeded     = false;

            // Wall-clock time from DateTime.Now, covering the solve, the result collection and,
            // for a calculation, the temp-file round trip.
            DateTime start = DateTime.Now;
            try
            {
                if (Kind == ModelKind.Optimization)
                {
                    _prob.Solver.Optimize();
                    Optimize_Status status = _prob.Solver.OptimizeStatus;
                    StatusText = _prob.Solver.OptimizeStatusText;
                    // Any of these statuses counts as success, but results are collected below
                    // whatever the status.
                    Succeeded  = status == Optimize_Status.Optimize_Status_Optimal
                              || status == Optimize_Status.Optimize_Status_OptimalInfeasible
                              || status == Optimize_Status.Optimize_Status_Feasible
                              || status == Optimize_Status.Optimize_Status_Iter_Limit
                              || status == Optimize_Status.Optimize_Status_LimitedSolution;
                    CollectOptimization();
                }
                else if (Kind == ModelKind.Simulation)
                {
                    _prob.Solver.Simulate();
                    Simulate_Status status = _prob.Solver.SimulateStatus;
                    StatusText = _prob.Solver.SimulateStatusText;
                    Succeeded  = status == Simulate_Status.Simulate_Status_Exact
                              || status == Simulate_Status.Simulate_Status_Truncated;
                    NumTrials  = _prob.Solver.NumTrials;
                    CollectSimulation();
                }
                else
                {
                    // Kind is Calculation here, the only case in which _calc is set.
                    _calc.Calculate();
                    StatusText = _calc.StatusText;
                    Succeeded  = _calc.Status == Calc_Status.Calc_Status_Ok;
                    // The full calculation result, for display only: saved to a temporary
                    // file, read back and deleted straight away.
                    string strTemp = Path.GetTempFileName();
                    // The finally removes the temp file even when saving or reading throws, and
                    // CalcResults then stays null.
                    try { _calc.SaveResults(strTemp); CalcResults = File.ReadAllText(strTemp); }
                    finally { File.Delete(strTemp); }
                }
            }
            catch (SolverException e)
            {
                // Only SolverException is caught; any other exception propagates and leaves Solved
                // unchanged.
                StatusText = e.Message;
                Succeeded  = false;
            }
            // Solved is set both after success and after a caught solver error.
            SolveTime = DateTime.Now - start;
            Solved    = true;
        }

        /// <summary>
        /// Fills Objective from the first objective function, then adds one Decision row per
        /// element of each result variable, then one Constraint row per constraint element, so
        /// Results lists decisions before constraints.
        /// </summary>
        void CollectOptimization()
        {
            for (int pos = 0; pos < _prob.Functions.Count; pos++)
            {
                Function func = _prob.Functions[pos];
                if (func.FunctionType == Function_Type.Function_Objective)
                {
                    // The objective is read as the single value FinalValue[0].
                    Objective = new ResultRow { Cell = CellNames.Display(func.Name), Role = "Objective", Value = func.FinalValue[0] };
                    break;
                }
            }
            for (int pos = 0; pos < _prob.Variables.Count; pos++)
            {
                Variable var = _prob.Variables[pos];
                // A variable of size 3 adds three rows for elements 0 to 2, each labelled by
                // CellNames.Element from the name, size and index.
                if (var.VariableType == Variable_Type.Variable_Result_Var)
                    for (int ss = 0; ss < var.Size; ss++)
                        Results.Add(new ResultRow { Cell = CellNames.Element(var.Name, var.Size, ss), Role = "Decision", Value = var.FinalValue[ss] });
            }
            for (int pos = 0; pos < _prob.Functions.Count; pos++)
            {
                Function func = _prob.Functions[pos];
                // Each constraint element carries its own lower and upper bound, which BoundText
                // turns into text.
                if (func.FunctionType == Function_Type.Function_Constraint)
                    for (int ss = 0; ss < func.Size; ss++)
                        Results.Add(new ResultRow { Cell = CellNames.Element(func.Name, func.Size, ss), Role = "Constraint", Value = func.FinalValue[ss],
                                                    Bound = BoundText(func.LowerBound[ss], func.UpperBound[ss]) });
            }
        }

        /// <summary>
        /// Adds one row per element of each uncertain function, with mean, standard deviation,
        /// minimum and maximum. The percentiles stay NaN, which Format.Number shows as blank,
        /// unless the percentile matrix is large enough.
        /// </summary>
        void CollectSimulation()
        {
            for (int pos = 0; pos < _prob.Functions.Count; pos++)
            {
                Function func = _prob.Functions[pos];
                if (func.FunctionType != Function_Type.Function_Uncertain) continue;

                Statistics stats       = func.Statistics;
                DoubleMatrix percentiles = func.Percentiles;
                for (int ss = 0; ss < func.Size; ss++)
                {
                    ResultRow row = new ResultRow
                    {
                        Cell    = CellNames.Element(func.Name, func.Size, ss),
                        Role    = "Uncertain output",
                        Value   = stats.Mean[ss],
                        StdDev  = stats.StdDev[ss],
                        Minimum = stats.Minimum[ss],
                        Maximum = stats.Maximum[ss],
                        P5 = double.NaN, P50 = double.NaN, P95 = double.NaN
                    };
                    // Rows > ss guards the element's row and Columns >= 95 guarantees that index
                    // 94 exists; indexes 4, 49 and 94 are the 5th, 50th and 95th columns.
                    if (percentiles != null && percentiles.Rows > ss && percentiles.Columns >= 95)
                    {   // 5th, 50th and 95th percentiles.
                        row.P5  = percentiles[ss, 4];
                        row.P50 = percentiles[ss, 49];
                        row.P95 = percentiles[ss, 94];
                    }
                    Results.Add(row);
                }
            }
        }

        /// <summary>
        /// Values at or beyond Constants.MINF and PINF count as no bound. For example, (0, 10)
        /// gives "0 to 10", (5, 5) gives "= 5", (MINF, 10) gives "&lt;= 10", and two infinite
        /// bounds give an empty string.
        /// </summary>
        static string BoundText(double fLower, double fUpper)
        {
            bool hasLower = fLower > Constants.MINF, hasUpper = fUpper < Constants.PINF;
            if (hasLower && hasUpper) return fLower != fUpper ? Format.Number(fLower) + " to " + Format.Number(fUpper)
                                                              : "= " + Format.Number(fLower);
            if (hasUpper) return "<= " + Format.Number(fUpper);
            if (hasLower) return ">= " + Format.Number(fLower);
            return "";
        }

        // -------- writing the model source back out ------------------------------

        /// <summary>The model as RASON source.</summary>
        /// <remarks>
        /// A plain file is simply read off disk. A model read from a workbook is saved
        /// through a temporary file first, its name stamped "!&lt;workbook&gt;" when a
        /// workbook name was given (for a simulation or a calculation model).
        /// </remarks>
        public string GetRason()
        {
            // A model not read from a workbook is returned verbatim from disk, not regenerated
            // through the SDK.
            if (!IsExcelFile) return File.ReadAllText(FileName);

            // The finally deletes the temp file whether the save succeeds or throws.
            string strTemp = Path.GetTempFileName();
            try
            {
                if (_prob != null)
                {
                    // The original name is kept so the finally can restore it; only a simulation
                    // model gets the workbook stamp, and an optimization model is saved under its
                    // own name.
                    string strName = _prob.Name;
                    if (Kind == ModelKind.Simulation && !String.IsNullOrEmpty(_strWorkbook))
                        _prob.Name = "!" + _strWorkbook;
                    try { _prob.Save(strTemp, File_Format.rsFF_RASONv2); }
                    finally { _prob.Name = strName; }
                }
                else
                {
                    // The calculator's name is replaced and not restored afterwards, so later
                    // saves keep the stamp.
                    if (!String.IsNullOrEmpty(_strWorkbook)) _calc.Name = "!" + _strWorkbook;
                    _calc.Save(strTemp, File_Format.rsFF_RASONv2);
                }
                return File.ReadAllText(strTemp);
            }
            finally { File.Delete(strTemp); }
        }

        /// <summary>The model's output ranges, as names with their sizes.</summary>
        /// <remarks>
        /// For an optimization these are the result (decision) variables; for a simulation
        /// the uncertain outputs. A calculation model returns no names at all.
        /// </remarks>
        public List<KeyValuePair<string, int>> OutputRanges()
        {
            // A calculation model gets an empty list, never null.
            var list = new List<KeyValuePair<string, int>>();
            if (_prob == null) return list;

            // With _prob set, Kind is Optimization or Simulation, so the else branch means a
            // simulation.
            if (Kind == ModelKind.Optimization)
            {
                for (int pos = 0; pos < _prob.Variables.Count; pos++)
                    if (_prob.Variables[pos].VariableType == Variable_Type.Variable_Result_Var)
                        list.Add(new KeyValuePair<string, int>(_prob.Variables[pos].Name, _prob.Variables[pos].Size));
            }
            else
            {
                for (int pos = 0; pos < _prob.Functions.Count; pos++)
                    if (_prob.Functions[pos].FunctionType == Function_Type.Function_Uncertain)
                        list.Add(new KeyValuePair<string, int>(_prob.Functions[pos].Name, _prob.Functions[pos].Size));
            }
            return list;
        }

        /// <summary>Name of the model's objective function, or "".</summary>
        public string ObjectiveName()
        {
            // Returns the first objective found, the same one CollectOptimization reports; a
            // calculation model gives an empty string.
            if (_prob != null) for (int pos = 0; pos < _prob.Functions.Count; pos++)
                if (_prob.Functions[pos].FunctionType == Function_Type.Function_Objective)
                    return _prob.Functions[pos].Name;
            return "";
        }
    }

    // -------- formatting ---------------------------------------------------------

    static class Format
    {
        public static string Number(double f)
        {
            // NaN renders as empty, which blanks missing percentiles.
            if (double.IsNaN(f)) return "";
            double af = Math.Abs(f);
            // Zero and magnitudes from 1e-4 up to below 1e15 use grouped fixed notation with at
            // most six decimals, so 1234.5 gives 1,234.5; anything else uses G6, so 0.00001 gives
            // 1E-05. Separators follow the current culture.
            if (f == 0 || (af >= 1e-4 && af < 1e15)) return f.ToString("#,##0.######");
            return f.ToString("G6");
        }
    }
}
