// Loads small RASON models through Problem and checks what the 006 window reads from them.
using System;
using System.IO;
using SolverPlatform;
using Xunit;

namespace SolverPlatform.Tests
{
    /// <summary>
    /// Each test creates its own Problem inside a using block, so Dispose runs at the end of the
    /// block even when an assertion throws, and no loaded model carries over into another test.
    /// </summary>
    public class ProblemTests
    {
        /// <summary>
        /// The path is built from the test assembly's base directory rather than the current
        /// directory, so the model files must be copied into a Models folder next to the test
        /// binaries.
        /// </summary>
        static string ModelFile(string strName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Models", strName);
        }

        [Fact]
        public void OptimizationModelSolvesToItsOptimum()
        {
            using (Problem prob = new Problem())
            {
                // The caller passes rsFF_MODEL, yet the next checks expect the FileFormat
                // parameter to report JSON, so the test requires Load to record the concrete
                // format it found.
                prob.Load(ModelFile("ProductMix.json"), File_Format.rsFF_MODEL);
                // The model-kind flags are stored as doubles, so they are compared with 1.0 and
                // 0.0.
                Assert.Equal(1.0, prob.Model.Params["OptModel"].Value);
                Assert.Equal(0.0, prob.Model.Params["SimModel"].Value);
                Assert.Equal(File_Format.JSON, (File_Format)prob.Model.Params["FileFormat"].Value);
                // The counts are looked up by type, so this model must have exactly three result
                // variables and two constraints.
                Assert.Equal(3, prob.Model.NumVariables[Variable_Type.Variable_Result_Var]);
                Assert.Equal(2, prob.Model.NumFunctions[Function_Type.Function_Constraint]);
                Assert.Equal(Solver_Type.Maximize, prob.Solver.SolverType);
                Assert.Equal("Simplex LP", prob.Engine.Name);

                prob.Solver.Optimize();

                Assert.Equal(Optimize_Status.Optimize_Status_Optimal, prob.Solver.OptimizeStatus);
                // The third argument to Assert.Equal rounds both values to 6 decimal places before
                // comparing, which absorbs solver rounding.
                Assert.Equal(372, prob.Functions["profit"].FinalValue[0], 6);
                Variable make = prob.Variables["make"];
                // FinalValue is indexed per element, so make is a vector with at least two
                // entries: here 24 and 22.
                Assert.Equal(24, make.FinalValue[0], 6);
                Assert.Equal(22, make.FinalValue[1], 6);
                Variable extra = prob.Variables["extra"];
                // Only the bounds are checked for extra, because any value inside them is
                // accepted.
                Assert.InRange(extra.FinalValue[0], extra.LowerBound[0], extra.UpperBound[0]);
                Function labor = prob.Functions["labor"];
                Assert.Equal(100, labor.UpperBound[0]);
                // The 1e-9 slack lets a constraint that is binding pass even when the solver
                // returns a value slightly above 100.
                Assert.True(labor.FinalValue[0] <= labor.UpperBound[0] + 1e-9);
            }
        }

        [Fact]
        public void InputEditReachesTheSolve()
        {
            using (Problem prob = new Problem())
            {
                prob.Load(ModelFile("ProductMix.json"), File_Format.rsFF_MODEL);
                // The edit is made after Load and before Optimize, and the next assertion expects
                // it to show up as labor's upper bound. This means the constraint's bound is
                // derived from the hours input when the solve runs.
                prob.InputData["hours"].Value[0, 0] = 80;
                prob.Solver.Optimize();
                Function labor = prob.Functions["labor"];
                Assert.Equal(80, labor.UpperBound[0]);
                Assert.True(labor.FinalValue[0] <= 80 + 1e-9);
            }
        }

        [Fact]
        public void InfeasibleBoundsAreReported()
        {
            using (Problem prob = new Problem())
            {
                prob.Load(ModelFile("ProductMix.json"), File_Format.rsFF_MODEL);
                // A lower bound of 200 on labor is above its upper bound of 100, so no point can
                // satisfy it. Optimize is expected to report Infeasible instead of throwing.
                prob.Functions["labor"].LowerBound[0] = 200;
                prob.Solver.Optimize();
                Assert.Equal(Optimize_Status.Optimize_Status_Infeasible, prob.Solver.OptimizeStatus);
            }
        }

        [Fact]
        public void AnInfiniteBoundIsNoBound()
        {
            using (Problem prob = new Problem())
            {
                prob.Load(ModelFile("ProductMix.json"), File_Format.rsFF_MODEL);
                // PINF is expected to be read as the absence of a bound rather than as a very
                // large number.
                prob.Functions["material"].UpperBound[0] = Constants.PINF;
                prob.Solver.Optimize();
                // Without the material limit, all 100 hours make the second product: 6 * 100.
                Assert.Equal(Optimize_Status.Optimize_Status_Optimal, prob.Solver.OptimizeStatus);
                Assert.Equal(600, prob.Functions["profit"].FinalValue[0], 6);
            }
        }

        [Fact]
        public void SimulationModelGivesTrialStatistics()
        {
            using (Problem prob = new Problem())
            {
                prob.Load(ModelFile("Revenue.json"), File_Format.rsFF_MODEL);
                Assert.Equal(0.0, prob.Model.Params["OptModel"].Value);
                Assert.Equal(1.0, prob.Model.Params["SimModel"].Value);
                Assert.Equal(2, prob.Model.NumVariables[Variable_Type.Variable_Uncertain_Var]);
                Assert.Equal(1, prob.Model.NumFunctions[Function_Type.Function_Uncertain]);

                // Unlike the optimization tests, this model is run with Simulate, and its results
                // are read from Statistics rather than FinalValue.
                prob.Solver.Simulate();

                Assert.Equal(Simulate_Status.Simulate_Status_Exact, prob.Solver.SimulateStatus);
                // The trial count comes from the loaded model, not from the test.
                Assert.Equal(2000, prob.Solver.NumTrials);
                Function profit = prob.Functions["profit"];
                // E[demand * price] - cost = 100 * 10 - 200; sd about 153.
                Assert.InRange(profit.Statistics.Mean[0], 780, 820);
                // The bands are wide, about a quarter of a standard deviation around the mean, so
                // sampling noise in 2000 trials should not fail the test.
                Assert.InRange(profit.Statistics.StdDev[0], 140, 170);
                DoubleMatrix pct = profit.Percentiles;
                Assert.Equal(99, pct.Columns);
                // The inequalities are strict, so the check needs the trial values to be spread
                // out. A sample with tied values at the compared positions would fail.
                Assert.True(profit.Statistics.Minimum[0] < pct[0, 4] && pct[0, 4] < pct[0, 49]
                    && pct[0, 49] < pct[0, 94] && pct[0, 94] < profit.Statistics.Maximum[0]);
            }
        }

        [Fact]
        public void FileThatIsNoModelThrows()
        {
            using (Problem prob = new Problem())
            {
                // A file that is not a model is expected to produce a SolverException with the
                // Load_Invalid type, not a generic I/O or parse exception.
                SolverException e = Assert.Throws<SolverException>(() => prob.Load(ModelFile("Notes.txt"), File_Format.rsFF_MODEL));
                Assert.Equal(APIerr.Load_Invalid, e.ExceptionType);
            }
        }

        [Fact]
        public void ResultsBeforeASolveThrow()
        {
            using (Problem prob = new Problem())
            {
                prob.Load(ModelFile("Revenue.json"), File_Format.rsFF_MODEL);
                // The lambda reads a statistic before any Simulate call, and that read must throw
                // rather than return zero.
                Assert.Throws<SolverException>(() => prob.Functions["profit"].Statistics.Mean[0]);
            }
        }
        [Fact]
        public void WorkbookOptimizationModelSolves()
        {
            using (Problem prob = new Problem())
            {
                prob.Load(ModelFile("Plan.xlsx"), File_Format.rsFF_MODEL);
                // Loading the workbook with the same rsFF_MODEL argument is expected to record
                // rsFF_XL as the format.
                Assert.Equal(File_Format.rsFF_XL, (File_Format)prob.Model.Params["FileFormat"].Value);
                Assert.Equal(2, prob.InputData.Count);
                prob.Solver.Optimize();
                Assert.Equal(Optimize_Status.Optimize_Status_Optimal, prob.Solver.OptimizeStatus);
                // 15 x + 25 y with 2 x + 5 y <= 40 and x <= 6: x = 6, y = 5.6.
                Assert.Equal(230, prob.Functions["Plan!B7"].FinalValue[0], 6);
                // The variable is named by the range B2:C2. Index 1 is its second cell, C2, which
                // holds y = 5.6.
                Assert.Equal(5.6, prob.Variables["Plan!B2:C2"].FinalValue[1], 6);
            }
        }

        [Fact]
        public void WorkbookModelSavedAsRasonSolvesTheSame()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each run writes to its own
            // temporary file.
            string strFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json");
            try
            {
                using (Problem prob = new Problem())
                {
                    prob.Load(ModelFile("Plan.xlsx"), File_Format.rsFF_MODEL);
                    // The first Problem is disposed before the saved file is reloaded, so the
                    // second solve sees only what Save wrote.
                    prob.Save(strFile, File_Format.JSON);
                }
                using (Problem prob = new Problem())
                {
                    prob.Load(strFile, File_Format.rsFF_MODEL);
                    prob.Solver.Optimize();
                    Assert.Equal(Optimize_Status.Optimize_Status_Optimal, prob.Solver.OptimizeStatus);
                    // After the round trip through JSON, the names are expected to have "!" and
                    // ":" replaced by "_", for example Plan!B7 becomes Plan_B7.
                    Assert.Equal(230, prob.Functions["Plan_B7"].FinalValue[0], 6);
                    Assert.Equal(5.6, prob.Variables["Plan_B2_C2"].FinalValue[1], 6);
                }
            }
            finally { File.Delete(strFile); }
        }

        [Fact]
        public void WorkbookSimulationModelSimulates()
        {
            using (Problem prob = new Problem())
            {
                prob.Load(ModelFile("Sale.xlsx"), File_Format.rsFF_MODEL);
                Assert.Equal(1.0, prob.Model.Params["SimModel"].Value);
                // The input cell is changed before Simulate, and the mean range checked below
                // assumes this value of 300.
                prob.InputData["Sale!B5"].Value[0, 0] = 300;
                prob.Solver.Simulate();
                Assert.Equal(1000, prob.Solver.NumTrials);
                Assert.InRange(prob.Functions["Sale!B3"].Statistics.Mean[0], 680, 720);
            }
        }
    }
}
