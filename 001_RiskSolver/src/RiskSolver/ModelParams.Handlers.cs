/*
 * Validates the settings typed into the risk-simulation options dialog and writes them into a
 * Problem's model, engine and solver parameters when OK is clicked. btnOk_Click checks the inputs
 * in a fixed order. It stops at the first bad one by focusing that control, showing a warning and
 * setting DialogResult to None so the dialog stays open. Once the checks pass, it switches Excel
 * to manual calculation with screen updating off, initialises a Problem on the workbook and then
 * on the worksheet, writes each value, stores the decision-tree choices as worksheet names, and
 * then restores Excel's state. Chart popup preferences are held in _paramsVars and _paramsFcns:
 * they are loaded when the chart tab is first shown, applied on OK, reverted on Cancel and
 * disposed when the form closes.
 */
#pragma warning disable CA2101, CS0168, CS0219, CS0414, CS0649, CS0169
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Teldazo.Controls;
using Microsoft.Office.Interop.Excel;
using RSPClusterClient;
using System.Web.Script.Serialization;
using System.Web;
using _Excel = Microsoft.Office.Interop.Excel;
using System.Windows.Forms.VisualStyles;
using RiskSolver.UI;
using RiskSolver.RSE;

namespace RiskSolver
{
    partial class ModelParams : TeldazoForm
    {
        /// <summary>
        /// Formats a limit for display: int.MaxValue becomes "Unlimited" and any other value
        /// becomes its decimal text, so 1000 gives "1000".
        /// </summary>
        private static string GetLimit(int n) {
            if (n == int.MaxValue)
                return "Unlimited";
            else
                return n.ToString();
        }

        /// <summary>
        /// Runs the checks below in order and returns at the first failure with DialogResult set to
        /// None, which keeps the form open. The order decides which control gets focus when several
        /// inputs are bad. Excel and the Problem are touched only after every check up to the
        /// risk-tolerance scalars has passed.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            // The bound pair is checked only while both boxes are enabled and the lower one is
            // visible. Equal bounds pass, so 0 and 0 is accepted, while 5 and 2, or text that does
            // not parse, is rejected.
            if (txtLowerBound.Enabled && txtUpperBound.Enabled && txtLowerBound.Visible)
            {
                double lower, upper;

                if (!Global.ToDoubleTryParse(txtLowerBound.Text, out lower) ||
                    !Global.ToDoubleTryParse(txtUpperBound.Text, out upper) ||
                    upper < lower)
                {
                    txtLowerBound.Focus();
                    Global.Box("The lower bound must be less than or equal to the upper bound.",
                        Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1);
                    DialogResult = DialogResult.None;
                    return;
                }
            }

            // check valid cutoffs
            double dLower, dUpper;
            // Index 1 of cboValType means the cutoffs are percentiles. Both must parse and lie
            // strictly between 0 and 1, with lower not above upper, so 0.05 and 0.95 pass while 0
            // or 1 fail. The trailing clause lets the pair through whenever lower is at or below
            // -1E+30 and upper at or above 1E+30, the same values written for empty fields when
            // saving.
            if (cboValType.SelectedIndex == 1)
            {
                bool bLower = Global.ToDoubleTryParse(txtLowerCutoff.Text, out dLower);
                bool bUpper = Global.ToDoubleTryParse(txtUpperCutoff.Text, out dUpper);
                if ((!bLower ||
                  dLower <= 0 || dLower >= 1 ||
                  !bUpper ||
                  dUpper <= 0 || dUpper >= 1 ||
                  dLower > dUpper)
                  && (!(dLower <= -1E+30 && dUpper >= 1E+30)))
                {
                    txtLowerCutoff.Focus();
                    Global.Box("Percentiles must be between 0 and 1, and the lower cutoff must be less than the upper cutoff.",
                        Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1);
                    DialogResult = DialogResult.None;
                    return;
                }
            }
            else if (cboValType.SelectedIndex == 2)
            {
                // Index 2 means the cutoffs count standard deviations. Each must parse with a
                // magnitude of at most 100 and lower not above upper, so -3 and 3 pass while 150,
                // or 4 and -4, fail. The same ±1E+30 pair bypasses the check.
                bool bLower = Global.ToDoubleTryParse(txtLowerCutoff.Text, out dLower);
                bool bUpper = Global.ToDoubleTryParse(txtUpperCutoff.Text, out dUpper);
                if ((!bLower ||
                    Math.Abs(dLower) > 100 ||
                    !bUpper ||
                    Math.Abs(dUpper) > 100 ||
                    dLower > dUpper)
                    && (!(dLower <= -1E+30 && dUpper >= 1E+30)))
                {
                    txtLowerCutoff.Focus();
                    Global.Box("The number of standard deviations must be 100 or less, and the lower cutoff must be less than the upper cutoff.",
                        Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1);
                    DialogResult = DialogResult.None;
                    return;
                }
            }

            // check valid censors
            if (cboValType2.SelectedIndex == 1)
            {
                // Censors follow the same percentile rules as the cutoffs, driven by cboValType2
                // instead of cboValType, with their own message and focus on txtLowerCensor.
                bool bLower = Global.ToDoubleTryParse(txtLowerCensor.Text, out dLower);
                bool bUpper = Global.ToDoubleTryParse(txtUpperCensor.Text, out dUpper);
                if ((!bLower ||
                  dLower <= 0 || dLower >= 1 ||
                  !bUpper ||
                  dUpper <= 0 || dUpper >= 1 ||
                  dLower > dUpper)
                  && (!(dLower <= -1E+30 && dUpper >= 1E+30)))
                {
                    txtLowerCensor.Focus();
                    Global.Box("Percentiles must be between 0 and 1, and the lower censor must be less than the upper censor.",
                        Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1);
                    DialogResult = DialogResult.None;
                    return;
                }
            }
            else if (cboValType2.SelectedIndex == 2)
            {
                // Standard-deviation censors use the same limit of 100 and the same ±1E+30 bypass
                // as the cutoffs.
                bool bLower = Global.ToDoubleTryParse(txtLowerCensor.Text, out dLower);
                bool bUpper = Global.ToDoubleTryParse(txtUpperCensor.Text, out dUpper);
                if ((!bLower ||
                    Math.Abs(dLower) > 100 ||
                    !bUpper ||
                    Math.Abs(dUpper) > 100 ||
                    dLower > dUpper)
                    && (!(dLower <= -1E+30 && dUpper >= 1E+30)))
                {
                    txtLowerCensor.Focus();
                    Global.Box("The number of standard deviations must be 100 or less, and the lower censor must be less than the upper censor.",
                        Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1);
                    DialogResult = DialogResult.None;
                    return;
                }
            }

            // A blank specific-simulation box is turned into "0" so it parses; 0 means no specific
            // simulation and is later stored as -1.
            if (txtSpecificSim.Text == "")
                txtSpecificSim.Text = "0";
            // Accepts 0 through the number of simulations, so with 5 simulations "0" to "5" pass
            // and "6" or "-1" fail.
            if (!int.TryParse(txtSpecificSim.Text, out int i) || i < 0 || i > nudSims.Value)
            {
                txtSpecificSim.Focus();
                Global.Box("Enter a simulation number from 1 to the number of simulations.\n\nOr leave it blank.",
                    Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1);
                DialogResult = DialogResult.None;
                return;
            }

            // The CLT threshold must be a whole number from 1 to 1000 inclusive, so "1000" passes
            // and "0" or "2.5" fail.
            if (!int.TryParse(txtCLT.Text, out i) || i < 1 || i > 1000)
            {
                txtCLT.Focus();
                Global.Box("The CLT threshold must be a whole number from 1 to 1000.",
                    Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1);
                DialogResult = DialogResult.None;
                return;
            }

            // Keeps the trial to show within the trial count, so the prob.Solver.TrialIndex
            // written later never exceeds it.
            if (nudTrials.Value < nudTrialShow.Value)
            {
                nudTrialShow.Focus();
                Global.Box("The trial to display must be no more than the number of trials.",
                    Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1);
                DialogResult = DialogResult.None;
                return;
            }

            // This check only warns and corrects; it does not stop the save. A step other than 1
            // must fit twice into the trial count, otherwise it is replaced by half the trials,
            // and at least 1. With 100 trials a step of 60 fails because 100 < 120 and becomes 50;
            // with 1 trial the step becomes 1.
            int nStep = int.Parse(txtConvergenceStep.Text);
            if (nStep != 1 && nudTrials.Value < 2 * nStep)
            {
                Global.Box("The convergence step will be adjusted too.\n\nIt must be at least 1 and no more than half the number of trials.",
                    Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Information,
                    MessageBoxDefaultButton.Button1);
                txtConvergenceStep.Text = Math.Max(1, (int)nudTrials.Value / 2).ToString();
            }

            // Confidence level, convergence percentile and tolerance are checked as inclusive
            // ranges, so 0.05 and 0.95 pass for the confidence level while 0.04 fails.
            double dVal = double.Parse(txtConfLevel.Text);
            if (dVal < 0.05 || dVal > 0.95)
            {
                txtConfLevel.Focus();
                Global.Box("The confidence level must be between 0.05 and 0.95.",
                    Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1);
                DialogResult = DialogResult.None;
                return;
            }

            dVal = double.Parse(txtAtPerc.Text);
            if (dVal < 0.01 || dVal > 0.99)
            {
                txtAtPerc.Focus();
                Global.Box("The convergence percentile must be between 0.01 and 0.99.",
                    Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1);
                DialogResult = DialogResult.None;
                return;
            }

            // Tolerance uses the same 0.01 to 0.99 range as the percentile, so 0.5 passes and 1
            // fails.
            dVal = double.Parse(txtTolerance.Text);
            if (dVal < 0.01 || dVal > 0.99)
            {
                txtTolerance.Focus();
                Global.Box("The convergence tolerance must be between 0.01 and 0.99.",
                    Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1);
                DialogResult = DialogResult.None;
                return;
            }

            double value;

            // A risk tolerance that is not a plain number is handed to Excel's Evaluate, so a
            // formula or cell reference can pass; only an exception from that call counts as
            // invalid. The check is skipped while the box is disabled.
            if (txtRiskTolerance.Enabled && !double.TryParse(txtRiskTolerance.Address, out value))
            {
                try
                {
                    var dummy = Global.Application.Evaluate(txtRiskTolerance.Address);
                }
                catch
                {
                    txtRiskTolerance.Focus();
                    Global.Box("The risk tolerance is not a valid number.",
                        Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1);
                    DialogResult = DialogResult.None;
                    return;
                }
            }

            // Scalar A uses the same number-or-evaluate rule as the risk tolerance.
            if (txtScalarA.Enabled && !double.TryParse(txtScalarA.Address, out value))
            {
                try
                {
                    var dummy = Global.Application.Evaluate(txtScalarA.Address);
                }
                catch
                {
                    txtScalarA.Focus();
                    Global.Box("Scalar A is not a valid number.",
                        Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1);
                    DialogResult = DialogResult.None;
                    return;
                }
            }

            // Scalar B is checked last, so when several of these three boxes are bad, the risk
            // tolerance is reported first.
            if (txtScalarB.Enabled && !double.TryParse(txtScalarB.Address, out value))
            {
                try
                {
                    var dummy = Global.Application.Evaluate(txtScalarB.Address);
                }
                catch
                {
                    txtScalarB.Focus();
                    Global.Box("Scalar B is not a valid number.",
                        Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1);
                    DialogResult = DialogResult.None;
                    return;
                }
            }

            // prob is declared outside the try so the finally block can dispose whatever instance
            // was created, including one left part-initialised by an exception.
            Problem prob = null;

            // The current calculation mode is captured before it is switched to manual. It is
            // restored after the try block and also on every early return inside it, so any new
            // return added inside the try must restore both calculation and screen updating
            // itself.
            XlCalculation oldCalc = _Workbook.Application.Calculation;

            try
            {
                // Manual calculation and no screen updating keep Excel from recalculating and
                // redrawing after each of the many parameter writes that follow.
                _Workbook.Application.Calculation = XlCalculation.xlCalculationManual;
                _Workbook.Application.ScreenUpdating = false;
                // Save cluster param values.
                if (tabCtlServers.TabPages.Count > 1)
                {
                    // Filled only when the server tab control shows more than one page. Blank
                    // minimum and maximum unit counts become 0, and cboClusterUnits' index is cast
                    // straight to Cluster_Units, so the list order must match that enum.
                    RiskSolver.RSE.Environment clsEnv = new RiskSolver.RSE.Environment();
                    clsEnv.ClusterHeadNode = txtClusterHeadNode.Text;
                    clsEnv.ClusterLoginName = txtClusterLogin.Text;
                    clsEnv.ClusterPassword = txtClusterPassword.Text;
                    clsEnv.ClusterSharePath = txtClusterShare.Text;
                    clsEnv.ClusterUnits = (RiskSolver.RSE.Cluster_Units)cboClusterUnits.SelectedIndex;
                    clsEnv.ClusterUnitsMin = txtClusterMin.Text == "" ? 0 : int.Parse(txtClusterMin.Text);
                    clsEnv.ClusterUnitsMax = txtClusterMax.Text == "" ? 0 : int.Parse(txtClusterMax.Text);
                    clsEnv.ClusterUseExcel = rdClusterExcel.Checked;
                    clsEnv.ClusterNodeGroup = txtClusterNodeGroup.Text;
                }

                // Get problem instance.
                prob = new Problem();
                // The Problem is first initialised on the workbook for the simulation settings; it
                // is initialised again on the worksheet further down, before the worksheet-level
                // optimization settings are written.
                prob.RSInit(_Workbook);

                // Save trial param values
                if (prob.Solver.NumTrials != (int)nudTrials.Value)
                    prob.Solver.NumTrials = (int)nudTrials.Value;
                // Most writes compare with the current value first and assign only on a
                // difference, so unchanged settings are left as they are.
                if (prob.Solver.NumSimulations != (int)nudSims.Value)
                    prob.Solver.NumSimulations = (int)nudSims.Value;
                if (txtSpecificSim.Text == "")
                    txtSpecificSim.Text = "0";
                // The stored index is one less than the entered number: a blank box becomes "0"
                // and is saved as -1, while "3" is saved as 2.
                prob.Model.Params["RunSpecificSim"].Value = int.Parse(txtSpecificSim.Text) - 1;
                if (prob.Engine.Params["RandomSeed"].Value != (double)nudRandomSeed.Value)
                    prob.Engine.Params["RandomSeed"].Value = (double)nudRandomSeed.Value;
                prob.Model.Params["CLTThreshold"].Value = int.Parse(txtCLT.Text);
                int conStep = int.Parse(txtConvergenceStep.Text);
                if (prob.Engine.Params["ConvStep"].Value != conStep)
                    prob.Engine.Params["ConvStep"].Value = conStep;
                double conTol = double.Parse(txtTolerance.Text);
                if (prob.Engine.Params["ConvTol"].Value != conTol)
                    prob.Engine.Params["ConvTol"].Value = conTol;
                conTol = double.Parse(txtConfLevel.Text);
                if (prob.Engine.Params["ConvLevel"].Value != conTol)
                    prob.Engine.Params["ConvLevel"].Value = conTol;
                conTol = double.Parse(txtAtPerc.Text);
                if (prob.Engine.Params["ConvAtPerc"].Value != conTol)
                    prob.Engine.Params["ConvAtPerc"].Value = conTol;
                // Each convergence test check box is stored as 1 when checked and 0 when not.
                int i1 = chkConvMean.Checked ? 1 : 0;
                if (prob.Engine.Params["ConvTestMean"].Value != i1)
                    prob.Engine.Params["ConvTestMean"].Value = i1;
                i1 = chkConvStDev.Checked ? 1 : 0;
                if (prob.Engine.Params["ConvTestStdev"].Value != i1)
                    prob.Engine.Params["ConvTestStdev"].Value = i1;
                i1 = chkConvPerc.Checked ? 1 : 0;
                if (prob.Engine.Params["ConvTestPerc"].Value != i1)
                    prob.Engine.Params["ConvTestPerc"].Value = i1;
                // Generator codes follow the radio order, 0 to 4. -1 marks that no button is
                // checked, in which case the stored generator is left untouched.
                i1 = -1;
                if (rbParkMiller.Checked)
                    i1 = 0;
                else if (rbCMRG.Checked)
                    i1 = 1;
                else if (rbWell.Checked)
                    i1 = 2;
                else if (rbMersenneTwister.Checked)
                    i1 = 3;
                else if (rbHDR.Checked)
                    i1 = 4;
                if (i1 != -1 && prob.Engine.Params["RandomGenerator"].Value != i1)
                    prob.Engine.Params["RandomGenerator"].Value = i1;
                // Sampling codes start at 1, not 0: Monte Carlo is 1, Latin Hypercube 2 and Sobol
                // RQMC 3. The -1 marker again leaves the setting alone.
                i1 = -1;
                if (rbMonteCarlo.Checked)
                    i1 = 1;
                else if (rbLatinHypercube.Checked)
                    i1 = 2;
                else if (rbSobolRQMC.Checked)
                    i1 = 3;
                if (i1 != -1 && prob.Engine.Params["SamplingMethod"].Value != i1)
                    prob.Engine.Params["SamplingMethod"].Value = i1;
                int iUseCor = cbUseCorrelations.Checked ? 1 : 0;
                if (prob.Engine.Params["UseCorrelation"].Value != iUseCor)
                    prob.Engine.Params["UseCorrelation"].Value = iUseCor;
                // Single stream is 0 and independent streams is 1; with neither checked, the
                // stored value stays as it was.
                i1 = -1;
                if (rbSingleStream.Checked)
                    i1 = 0;
                else if (rbIndependentStream.Checked)
                    i1 = 1;
                if (i1 != -1 && prob.Engine.Params["RandomStreams"].Value != i1)
                    prob.Engine.Params["RandomStreams"].Value = i1;
                // For the RSB product the interpreter is fixed at 2, whatever lstInterpreter
                // shows; other products store the list index.
                if (Global.ResourceLocator.SolverProduct == SOLVER_PRODUCT.RSB)
                    prob.Model.Params["Interpreter"].Value = 2;
                else
                    prob.Model.Params["Interpreter"].Value = lstInterpreter.SelectedIndex;

                // The trial list has different entries per product. For RSB, indexes 0, 1 and 2
                // map to AllTrial, Mean and BaseCase; for others, index 1 is NormalTrial, 2
                // ErrorTrial, 3 Mean and 4 BaseCase. Changing the list items means changing these
                // mappings and lstTrials_SelectedIndexChanged together.
                if (Global.ResourceLocator.SolverProduct == SOLVER_PRODUCT.RSB)
                {
                    if (lstTrials.SelectedIndex == 0 && prob.Solver.TrialDisplay != RiskSolver.RSE.Display_Type.AllTrial)
                        prob.Solver.TrialDisplay = RiskSolver.RSE.Display_Type.AllTrial;
                    else if (lstTrials.SelectedIndex == 1 && prob.Solver.TrialDisplay != RiskSolver.RSE.Display_Type.Mean)
                        prob.Solver.TrialDisplay = RiskSolver.RSE.Display_Type.Mean;
                    else if (lstTrials.SelectedIndex == 2 && prob.Solver.TrialDisplay != RiskSolver.RSE.Display_Type.BaseCase)
                        prob.Solver.TrialDisplay = RiskSolver.RSE.Display_Type.BaseCase;
                }
                else
                {
                    if (lstTrials.SelectedIndex == 0 && prob.Solver.TrialDisplay != RiskSolver.RSE.Display_Type.AllTrial)
                        prob.Solver.TrialDisplay = RiskSolver.RSE.Display_Type.AllTrial;
                    else if (lstTrials.SelectedIndex == 1 && prob.Solver.TrialDisplay != RiskSolver.RSE.Display_Type.NormalTrial)
                        prob.Solver.TrialDisplay = RiskSolver.RSE.Display_Type.NormalTrial;
                    else if (lstTrials.SelectedIndex == 2 && prob.Solver.TrialDisplay != RiskSolver.RSE.Display_Type.ErrorTrial)
                        prob.Solver.TrialDisplay = RiskSolver.RSE.Display_Type.ErrorTrial;
                    else if (lstTrials.SelectedIndex == 3 && prob.Solver.TrialDisplay != RiskSolver.RSE.Display_Type.Mean)
                        prob.Solver.TrialDisplay = RiskSolver.RSE.Display_Type.Mean;
                    else if (lstTrials.SelectedIndex == 4 && prob.Solver.TrialDisplay != RiskSolver.RSE.Display_Type.BaseCase)
                        prob.Solver.TrialDisplay = RiskSolver.RSE.Display_Type.BaseCase;
                }
                // TrialIndex is written as entered; the earlier check keeps it within the trial
                // count.
                prob.Solver.TrialIndex = (int)nudTrialShow.Value;

                // Cutoff and censor types store the combo index directly: 1 for percentiles and 2
                // for standard deviations, matching the checks above.
                prob.Model.Params["CutoffType"].Value = cboValType.SelectedIndex;
                prob.Model.Params["CensorType"].Value = cboValType2.SelectedIndex;
                // An empty box is saved as -1E+30 for a lower value and 1E+30 for an upper value,
                // the pair the validation treats as no limit.
                prob.Model.Params["LowerCensor"].Value = txtLowerCensor.Text == "" ? -1E+30 : Global.ToDouble(txtLowerCensor.Text);
                prob.Model.Params["UpperCensor"].Value = txtUpperCensor.Text == "" ? 1E+30 : Global.ToDouble(txtUpperCensor.Text);
                prob.Model.Params["LowerCutoff"].Value = txtLowerCutoff.Text == "" ? -1E+30 : Global.ToDouble(txtLowerCutoff.Text);
                prob.Model.Params["UpperCutoff"].Value = txtUpperCutoff.Text == "" ? 1E+30 : Global.ToDouble(txtUpperCutoff.Text);

                // Commits the chart preferences held by _paramsFcns and _paramsVars at workbook
                // level; Cancel reverts them instead.
                _paramsFcns.Apply(ParamsLevel.Workbook);
                _paramsVars.Apply(ParamsLevel.Workbook);

                // Optimization settings are checked and saved only for products other than RSB.
                // These checks run after the simulation values above are written, so each failure
                // restores calculation and screen updating before returning.
                if (Global.ResourceLocator.SolverProduct != SOLVER_PRODUCT.RSB)
                {
                    if (txtSpecificOpt.Text == "")
                        txtSpecificOpt.Text = "0";
                    int n;
                    // Same rule as the simulation number: 0 up to nudOpts, with a blank box read
                    // as 0.
                    if (!int.TryParse(txtSpecificOpt.Text, out n) || n < 0 || n > nudOpts.Value)
                    {
                        txtSpecificOpt.Focus();
                        Global.Box("Enter an optimization number from 1 to the number of optimizations.\n\nOr leave it blank.",
                            Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning,
                            MessageBoxDefaultButton.Button1);
                        DialogResult = DialogResult.None;
                        _Workbook.Application.Calculation = oldCalc;
                        _Workbook.Application.ScreenUpdating = true;
                        return;
                    }

                    // Rechecks the step after the earlier adjustment. A step above 1 whose double
                    // exceeds the trial count is replaced by half the trials, and the dialog stays
                    // open. With 100 trials a step of 50 passes, since 100 is not greater than
                    // 100.
                    int nOptStep = int.Parse(txtConvergenceStep.Text);
                    if (nOptStep > 1 && nOptStep * 2 > nudTrials.Value)
                    {
                        txtConvergenceStep.Focus();
                        Global.Box("The convergence step must be at least 1 and no more than half the number of trials.", Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                        txtConvergenceStep.Text = Math.Max(1, (int)nudTrials.Value / 2).ToString();
                        DialogResult = DialogResult.None;
                        _Workbook.Application.Calculation = oldCalc;
                        _Workbook.Application.ScreenUpdating = true;
                        return;
                    }

                    // All remaining optimization settings need a worksheet; without one they are
                    // skipped.
                    if (_Worksheet != null)
                    {
                        // Big M must parse and fall within 1 to 1E+30 inclusive, so 1000 passes
                        // while 0.5 or 1E+31 fail, each with its own message.
                        double bigM = 0;
                        if (!double.TryParse(txtBigM.Text, out bigM))
                        {
                            txtBigM.Focus();
                            Global.Box("Big M must be a number.", Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                            DialogResult = DialogResult.None;
                            _Workbook.Application.Calculation = oldCalc;
                            _Workbook.Application.ScreenUpdating = true;
                            return;
                        }
                        else if (bigM < 1)
                        {
                            txtBigM.Focus();
                            Global.Box("Big M must be at least 1.", Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                            DialogResult = DialogResult.None;
                            _Workbook.Application.Calculation = oldCalc;
                            _Workbook.Application.ScreenUpdating = true;
                            return;
                        }
                        else if (bigM > 1E+30)
                        {
                            txtBigM.Focus();
                            Global.Box("Big M must be less than 1E+30.", Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                            DialogResult = DialogResult.None;
                            _Workbook.Application.Calculation = oldCalc;
                            _Workbook.Application.ScreenUpdating = true;
                            return;
                        }

                        // Get problem instance.
                        prob.RSInit(_Worksheet);

                        // Save optimization param values
                        prob.Model.Params["UseOfUncertainty"].Value = lstUseofUnc.SelectedIndex + 1;
                        prob.Model.Params["OptInterpreter"].Value = lstInterpretOpt.SelectedIndex;
                        prob.Model.Params["OptInterpreter"].Value = lstInterpretOpt.SelectedIndex;
                        prob.Model.Params["TransformStochastic"].Value = lstStochastic.SelectedIndex;
                        // Several list indexes are stored one higher, so index 0 of lstExcept is
                        // saved as 1. The same offset applies to use of uncertainty,
                        // chance-constraint norm and structure check.
                        prob.Model.Params["DesiredModel"].Value = lstExcept.SelectedIndex + 1;
                        prob.Model.Params["TransformNonSmooth"].Value = lstNonsmooth.SelectedIndex;
                        prob.Model.Params["SolveUncertain"].Value = lstUncertain.SelectedIndex;
                        prob.Model.Params["BigM"].Value = bigM;
                        prob.Model.Params["ChanceConstraintNorm"].Value = lstNorm.SelectedIndex + 1;
                        prob.Model.Params["ChanceAutoAdjust"].Value = chkAdjust.Checked ? 1 : 0;
                        prob.Model.Params["CheckFor"].Value = lstStructure.SelectedIndex + 1;
                        prob.Model.Params["IncrementalParsing"].Value = chkIncremental.Checked ? 1 : 0;
                        prob.Model.Params["ScanForBounds"].Value = chkScanBounds.Checked ? 1 : 0;
                        prob.Model.Params["Sparse"].Value = chkSparse.Checked ? 1 : 0;
                        prob.Model.Params["SparseCubes"].Value = chkSparseCubes.Checked ? 1 : 0;
                        prob.Model.Params["ActiveOnly"].Value = chkActiveSheet.Checked ? 1 : 0;
                        prob.Model.Params["SolveMode"].Value = lstMode.SelectedIndex;
                        prob.Model.Params["NumOptimizations"].Value = (int)nudOpts.Value;
                        if (txtSpecificOpt.Text == "")
                            txtSpecificOpt.Text = "0";
                        // The specific optimization uses the same minus-one rule as the
                        // simulation: a blank box saves -1 and "2" saves 1.
                        prob.Model.Params["RunSpecificOpt"].Value = int.Parse(txtSpecificOpt.Text) - 1;
                        prob.Model.Params["InteractiveOptimization"].Value = chkInteractive.Checked ? 1 : 0;
                        prob.Model.Params["PsiOptimizationFunctions"].Value = chkUsePsi.Checked ? 1 : 0;
                        // Precondition: both bound boxes hold text that double.Parse accepts; a
                        // parse exception here is caught by the handler below.
                        prob.Model.Params["DefaultLowerBound"].Value = double.Parse(txtLowerBound.Text);
                        prob.Model.Params["DefaultUpperBound"].Value = double.Parse(txtUpperBound.Text);
                        // The log level is the list index minus one, so index 0 is saved as -1 and
                        // index 2 as 1.
                        prob.Model.Params["LogLevel"].Value = lstLogLevel.SelectedIndex - 1;
                        // The old dialog style is compared before it is overwritten, so the
                        // restart notice appears only when the style actually changes.
                        if (lstDialogStyle.SelectedIndex - 1 != prob.Model.Params["DlgStyle"].Value)
                            Global.Box("Restart Excel to apply this change.\n\nThe change is saved. It takes effect the next time Excel starts.",
                                Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Information,
                                MessageBoxDefaultButton.Button1);
                        prob.Model.Params["DlgStyle"].Value = lstDialogStyle.SelectedIndex - 1;
                        prob.Model.Params["DimCalc"].Value = cmbDimCalc.SelectedIndex;
                        prob.Model.Params["LoadMacros"].Value = chkVBAMacros.Checked ? 1 : 0;
                        prob.Model.Params["WrapText"].Value = chkWrap.Checked ? 1 : 0;
                        // Operating and support modes are stored in reverse list order: index 0
                        // becomes 2 and index 2 becomes 0.
                        prob.Model.Params["OperatingMode"].Value = 2 - lstOperatingMode.SelectedIndex;
                        prob.Model.Params["SupportMode"].Value = 2 - lstSupportMode.SelectedIndex;
                    }
                }
                else
                {
                    // RSB products save only the general settings, with the same offsets as the
                    // branch above and without the dialog-style change notice.
                    if (_Worksheet != null)
                    {
                        // Get problem instance.
                        prob.RSInit(_Worksheet);

                        // Save optimization param values
                        prob.Model.Params["LogLevel"].Value = lstLogLevel.SelectedIndex - 1;
                        prob.Model.Params["DlgStyle"].Value = lstDialogStyle.SelectedIndex - 1;
                        prob.Model.Params["DimCalc"].Value = cmbDimCalc.SelectedIndex;
                        prob.Model.Params["LoadMacros"].Value = chkVBAMacros.Checked ? 1 : 0;
                        prob.Model.Params["WrapText"].Value = chkWrap.Checked ? 1 : 0;
                        prob.Model.Params["OperatingMode"].Value = 2 - lstOperatingMode.SelectedIndex;
                        prob.Model.Params["SupportMode"].Value = 2 - lstSupportMode.SelectedIndex;
                    }
                }

                // The decision-tree choices are kept as worksheet-level names whose values are
                // formulas: solver_tree_dn is "=1" when Maximize is checked and "=2" otherwise.
                // Missing.Value fills each optional COM argument so Excel uses its defaults.
                if (_Worksheet != null)
                {
                    // Store risk analysis option
                    if (rbMaximize.Checked)
                        _Worksheet.Names.Add("solver_tree_dn", "=1", false,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value);
                    else
                        _Worksheet.Names.Add("solver_tree_dn", "=2", false,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value);

                    // solver_tree_ce is "=1" when expected values is checked and "=2" otherwise.
                    if (rbExpectedValues.Checked)
                        _Worksheet.Names.Add("solver_tree_ce", "=1", false,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value);
                    else
                        _Worksheet.Names.Add("solver_tree_ce", "=2", false,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value);

                    // The risk tolerance and the two scalars are saved as the raw text of each
                    // box, so each name refers to whatever number, formula or reference was typed;
                    // these writes happen even while the boxes are disabled.
                    _Worksheet.Names.Add("solver_tree_rt", txtRiskTolerance.Address, false,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value,
                                            System.Reflection.Missing.Value);
                    _Worksheet.Names.Add("solver_tree_a", txtScalarA.Address, false,
                                             System.Reflection.Missing.Value,
                                             System.Reflection.Missing.Value,
                                             System.Reflection.Missing.Value,
                                             System.Reflection.Missing.Value,
                                             System.Reflection.Missing.Value,
                                             System.Reflection.Missing.Value,
                                             System.Reflection.Missing.Value,
                                             System.Reflection.Missing.Value);
                    _Worksheet.Names.Add("solver_tree_b", txtScalarB.Address, false,
                                             System.Reflection.Missing.Value,
                                             System.Reflection.Missing.Value,
                                             System.Reflection.Missing.Value,
                                             System.Reflection.Missing.Value,
                                             System.Reflection.Missing.Value,
                                             System.Reflection.Missing.Value,
                                             System.Reflection.Missing.Value,
                                             System.Reflection.Missing.Value);
                }

            }
            catch (Exception except)
            {
                // Errors while saving are shown to the user and not rethrown, so control still
                // reaches the notification and restore steps after the finally block; DialogResult
                // is not reset here.
                Global.ShowError(except);
            }
            finally
            {
                // Disposes prob whether the writes finished or an exception was caught.
                if (prob != null)
                    prob.Dispose();
                prob = null;
            }

            // The change notification is sent once, after all writes, and is also sent after a
            // caught exception.
            Global.ResourceLocator.ModelOrEnginePropertyChanged();
            _Workbook.Application.Calculation = oldCalc;
            _Workbook.Application.ScreenUpdating = true;
        }

        private void tabChartOptions_HandleCreated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Cancel discards preference changes made on the chart tab; it does not touch the Problem
        /// parameters, which only OK writes.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Reverted preferences from dialog saved to application.
            _paramsVars.Revert();
            _paramsFcns.Revert();
        }

        /// <summary>
        /// Runs for OK and Cancel alike. It disposes both preference holders and puts back the
        /// calculation mode held in _xlOld, which is separate from the oldCalc restored by the OK
        /// handler.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            _paramsVars.Dispose();
            _paramsFcns.Dispose();
            Global.Application.Calculation = _xlOld;
        }

        #region Parameter Event Handlers for Chart Styles

        /// <summary>
        /// Fires when user switches tabs.
        /// </summary>
        private void tabCtrl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Chart preferences are read only the first time the chart tab is selected.
            // _bParamsInited is set after the check boxes are filled, so the CheckedChanged
            // handlers fired by these assignments see it as false and do not write the values
            // back.
            if (!_bParamsInited &&
                tabCtrl.SelectedTab == tabChartOptions)
            {
                // Delay init Show Pop Up Dialogs until tab page is displayed.
                System.Windows.Forms.Cursor cur = this.Cursor;
                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

                cbShowPopVar.Checked = (bool)_paramsVars.GetParam("CPop");
                cbVarClick.Checked = (bool)_paramsVars.GetParam("CClick");
                cbShowPopFcn.Checked = (bool)_paramsFcns.GetParam("CPop");
                cbFcnClick.Checked = (bool)_paramsFcns.GetParam("CClick");
                cbShowCharts.Checked = (bool)_paramsFcns.GetParam("ChGlobalShow");
                _bParamsInited = true;

                this.Cursor = cur;
            }
        }

        /// <summary>
        /// Fires when user sets show window popups property on/off.
        /// </summary>
        private void cbShowPopVar_CheckedChanged(object sender, EventArgs e)
        {
            // Writes reach the preference holder only after the chart tab has been loaded; before
            // that, the check box state is ignored.
            if (_bParamsInited)
                _paramsVars.SetParam("CPop", cbShowPopVar.Checked);
        }

        /// <summary>
        /// Fires when user sets show window popups property on/off.
        /// </summary>
        private void cbShowPopFcn_CheckedChanged(object sender, EventArgs e)
        {
            // The function popup flag uses the same guard as the variable one, so both stay
            // unwritten until the tab has loaded.
            if (_bParamsInited)
                _paramsFcns.SetParam("CPop", cbShowPopFcn.Checked);
        }

        /// <summary>
        /// Fires when user sets show window popups property on/off.
        /// </summary>
        private void cbFcnClick_CheckedChanged(object sender, EventArgs e)
        {
            if (_bParamsInited)
                _paramsFcns.SetParam("CClick", cbFcnClick.Checked);
        }

        /// <summary>
        /// Fires when user sets chart shown option.
        /// </summary>
        private void cbShowCharts_CheckedChanged(object sender, EventArgs e)
        {
            if (_bParamsInited)
                _paramsFcns.SetParam("ChGlobalShow", cbShowCharts.Checked);
        }

        /// <summary>
        /// Fires when user sets show value cells option.
        /// </summary>
        private void cbVarClick_CheckedChanged(object sender, EventArgs e)
        {
            if (_bParamsInited)
                _paramsVars.SetParam("CClick", cbVarClick.Checked);
        }

        /// <summary>
        /// Fires when user selects a different trial to display.
        /// </summary>
        private void lstTrials_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 2 is the error-trial entry. If the last simulation had no error trials, the
            // user is told so and the choice falls back to index 0.
            if (_numErrorTrials == 0 && lstTrials.SelectedIndex == 2)
            {
                Global.ShowError("There are no error trials.\n\nNo trial of the last simulation resulted in an error value.",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                lstTrials.SelectedIndex = 0;
            }
            // The trial number box is enabled only for indexes 0 to 2; any later entry in the
            // longer list disables it.
            nudTrialShow.Enabled = lstTrials.SelectedIndex <= 2;
        }

        #endregion

        private void ModelParams_Load(object sender, EventArgs e)
        {
        }

        private void lstOperatingMode_Validating(object sender, CancelEventArgs e)
        {
        }

        private void nudTrials_Validating(object sender, CancelEventArgs e)
        {
            // A simulation needs at least one trial; e.Cancel keeps focus on the box until a count
            // of 1 or more is entered.
            if (nudTrials.Value < 1)
            {
                Global.Box("The number of trials must be at least 1.", Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                e.Cancel = true;
            }
        }

        private void lstSupportMode_Validating(object sender, CancelEventArgs e)
        {
            // Choosing index 2 of the support mode list is refused while TrialPeriod(true) returns
            // less than 30. Setting e.Cancel keeps focus on the list until another mode is picked.
            if (Global.RiskUtils.TrialPeriod(true) < 30 && lstSupportMode.SelectedIndex == 2)
            {
                Global.Box("Basic Support Mode is not available with a trial license.\n\nBasic Support Mode stops Analytic Solver from sending usage information to Northwind Labs. It is available with a purchased license.", Global.AppData.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                e.Cancel = true;
                return;
            }
        }
    }
}
