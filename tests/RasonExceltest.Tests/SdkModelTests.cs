// The window's model jobs through SdkModel: load, edit inputs, solve and reset, on each kind of model.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using RasonExceltest;
using SolverPlatform;
using Xunit;

namespace RasonExceltest.Tests
{
    public class SdkModelTests
    {
        /// <summary>
        /// Internal, so FormMainTests copies the same model files from the Models folder beside the
        /// test assembly.
        /// </summary>
        internal static string ModelFile(string strName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Models", strName);
        }

        [Fact]
        public void OptimizationModelSolvesAndResets()
        {
            // The second argument is empty for RASON files; the workbook test passes a name there
            // instead.
            using (SdkModel model = new SdkModel(ModelFile("ProductMix.json"), ""))
            {
                Assert.Equal(ModelKind.Optimization, model.Kind);
                Assert.Equal(3, model.NumDecisions);
                Assert.Equal(Solver_Type.Maximize, model.Sense);
                model.Solve();
                Assert.True(model.Succeeded, model.StatusText);
                // The objective is compared to 6 decimal places.
                Assert.Equal(372, model.Objective.Value, 6);
                ResultRow labor = model.Results.Single(r => r.Cell == "labor");
                Assert.Equal("Constraint", labor.Role);
                Assert.Equal("<= 100", labor.Bound);

                ModelInput hours = model.Inputs.Single(i => i.Name == "hours");
                // Sets the first element (row 0, column 0) of hours to 80; after the next solve,
                // labor's value comes out at that new 80.
                model.SetInput(hours, 0, 0, 80.0);
                model.Solve();
                Assert.Equal(80, model.Results.Single(r => r.Cell == "labor").Value, 6);

                // ResetInputs restores the values read from the file, so hours is back to 100.
                model.ResetInputs();
                Assert.Equal(100.0, model.GetInput(hours, 0, 0));
            }
        }

        [Fact]
        public void SimulationModelGivesPercentiles()
        {
            using (SdkModel model = new SdkModel(ModelFile("Revenue.json"), ""))
            {
                Assert.Equal(ModelKind.Simulation, model.Kind);
                Assert.Equal(2, model.NumUncertainInputs);
                model.Solve();
                Assert.True(model.Succeeded, model.StatusText);
                // The simulation runs 2000 trials.
                Assert.Equal(2000, model.NumTrials);
                ResultRow profit = model.Results.Single();
                // The strict chain Minimum < P5 < P50 < P95 < Maximum also fails if every trial
                // gives the same profit.
                Assert.True(profit.Minimum < profit.P5 && profit.P5 < profit.P50 && profit.P50 < profit.P95 && profit.P95 < profit.Maximum);
            }
        }

        [Fact]
        public void CalculationModelTakesTypedInput()
        {
            using (SdkModel model = new SdkModel(ModelFile("Loan.json"), ""))
            {
                Assert.Equal(ModelKind.Calculation, model.Kind);
                ModelInput principal = model.Inputs.Single(i => i.Name == "principal");
                // The grid hands over the text the user typed.
                model.SetInput(principal, 0, 0, "30000");
                // The typed text "30000" is stored and read back as the double 30000.0.
                Assert.Equal(30000.0, model.GetInput(principal, 0, 0));
                model.Solve();
                Assert.True(model.Succeeded, model.StatusText);
                // CalcResults is JSON text, and the payment is checked to 2 decimal places.
                Assert.Equal(704.55, (double)JObject.Parse(model.CalcResults)["results"]["payment"], 2);
                model.ResetInputs();
                Assert.Equal(20000.0, model.GetInput(principal, 0, 0));
            }
        }

        [Fact]
        public void WorkbookModelGivesRasonFromTheEngine()
        {
            using (SdkModel model = new SdkModel(ModelFile("Sale.xlsx"), "Sale plan.xlsx"))
            {
                Assert.True(model.IsExcelFile);
                Assert.Equal(ModelKind.Simulation, model.Kind);
                JObject rason = JObject.Parse(model.GetRason());
                // The name passed to the constructor becomes modelName with a "!" in front.
                Assert.Equal("!Sale plan.xlsx", (string)rason["modelName"]);
                // Cell names in the generated RASON join the sheet and the address, as in Sale_B1
                // and Sale_B4.
                Assert.Equal("=PsiNormal(Sale_B4,10)", (string)rason["uncertainVariables"]["Sale_B1"]["formula"]);
                model.Solve();
                // The simulated result is checked against a range rather than an exact value.
                Assert.InRange(model.Results.Single().Value, 780, 820);
            }
        }

        [Fact]
        public void FileThatIsNoModelIsRefused()
        {
            // A file that isn't a model throws InvalidDataException, whose message names the file.
            InvalidDataException e = Assert.Throws<InvalidDataException>(() => new SdkModel(ModelFile("Notes.txt"), ""));
            Assert.Contains("Notes.txt is not a RASON model", e.Message);
        }
    }
}
