/*
 * Fills a modal options form from the current model and then shows it over the Excel main window.
 * Cluster settings come from the environment object, and simulation settings come from a problem
 * initialized on the workbook. Optimization settings come from the same problem re-initialized on
 * the worksheet. Optimization values stored as workbook names are also read. Excel screen updating
 * stays off while the values are read and is always turned back on, even when loading fails.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Teldazo.UI;
using RiskSolver.RSE;

using Excel = Microsoft.Office.Interop.Excel;

namespace RiskSolver
{
	internal partial class ModelParams : UI.TeldazoForm
	{
		/// <summary>
		/// Returns false if any step of loading throws: the error is shown and the form is never
		/// displayed. Otherwise it returns true after the modal form closes, whatever button closed
		/// it.
		/// </summary>
		public bool ShowDlg ()
		{
			bool	bOptimizationSheet = false;
			int	i;

			try
			{
				// add the cluster control handling to the dialog if it is enabled...
				if (!Global.ResourceLocator.ClusterEnabled)
					tabCtlServers.TabPages.Remove (tbSolveOnCluster);
				else
				{
					// A zero unit minimum or maximum is shown as an empty box rather than "0".
					RiskSolver.RSE.Environment Env = new RiskSolver.RSE.Environment ();

					txtClusterHeadNode.Text = Env.ClusterHeadNode;
					txtClusterLogin.Text = Env.ClusterLoginName;
					txtClusterPassword.Text = Env.ClusterPassword;
					txtClusterShare.Text = Env.ClusterSharePath;
					// The stored unit kind is used directly as the combo index, so the combo's
					// item order must match that value's order.
					cboClusterUnits.SelectedIndex = (int)Env.ClusterUnits;
					txtClusterMin.Text = Env.ClusterUnitsMin == 0 ? "" : Env.ClusterUnitsMin.ToString ();
					txtClusterMax.Text = Env.ClusterUnitsMax == 0 ? "" : Env.ClusterUnitsMax.ToString ();
					rdClusterExcel.Checked = Env.ClusterUseExcel;
					txtClusterNodeGroup.Text = Env.ClusterNodeGroup;
				}

				// if we didn't get dimensions control, (probably) gotten from -
				//  an older solver DLL... so don't allow Dimension Measures!
				if (!Global.ResourceLocator.DimensionsPresent)
				{
					lblDimCalc.Visible = false;
					cmbDimCalc.Visible = false;
				}

				// gather information about the sheet..
				// see if this is an optimization worksheet...
				try
				{
					// If the active sheet is not a worksheet (a chart, for example), the cast
					// throws and is swallowed, leaving the flag false.
					bOptimizationSheet = ((Excel.Worksheet)Global.Application.ActiveSheet).Type == Excel.XlSheetType.xlWorksheet;
				}
				catch {}

				if (!bOptimizationSheet)
				{
					// IndexOf is checked first so that a page that is already gone is not removed
					// at a wrong position.
					if ((i = tabCtrl.Controls.IndexOf(tabPageOpt)) >= 0)
						tabCtrl.Controls.RemoveAt (i);
					if ((i = tabCtrl.Controls.IndexOf(tabTree)) >= 0)
						tabCtrl.Controls.RemoveAt (i);
					groupBox14.Enabled = false;
				}

				// turn off screen updating..
				_Workbook.Application.ScreenUpdating = false;

				// Both objects are disposed when loading finishes, including when an exception
				// escapes to the outer handler.
				using (RiskSolver.RSE.Problem p = new RiskSolver.RSE.Problem())
				{
					using (ProblemLimits l = new ProblemLimits())
					{
						string	sCaption;

						sCaption = "Analytic Solver";
						sCaption += " V2027 Q1 (27.0.0.0) Options";
						this.Text = sCaption;

						//Setup the simulation info..
						p.RSInit (_Workbook);

						// Maximum is raised before Value is set because a NumericUpDown rejects a
						// value above its current maximum. The clamp means a stored 200,000,000
						// trials displays as 100,000,000.
						nudTrials.Maximum = 100000000;
						nudTrials.Value = Math.Min(p.Solver.NumTrials,(int)nudTrials.Maximum);
						nudTrials.Increment = 100;

						nudSims.Value = Math.Min(p.Solver.NumSimulations,(int)nudSims.Maximum);

						// The stored index is zero-based, so 2 shows as "3". A stored -1 becomes
						// "0", which is shown as an empty box.
						this.txtSpecificSim.Text = (p.Model.Params["RunSpecificSim"].Value + 1D).ToString();
						if (txtSpecificSim.Text == "0")
							txtSpecificSim.Text = "";

						nudRandomSeed.Value = (decimal)p.Engine.Params["RandomSeed"].Value;

						txtCLT.Text = p.Model.Params["CLTThreshold"].Value.ToString();

						// The convergence step is capped at half the trial count but never below
						// 1. With 1000 trials, a stored 800 shows as 500; with 1 trial, the cap is
						// Max(1, 0.5) = 1.
						i = (int)p.Engine.Params["ConvStep"].Value;
						int formMax = (int)Math.Max(1, nudTrials.Value / 2);
						if (i > formMax)
							i = formMax;
						txtConvergenceStep.Text = i.ToString();

						txtTolerance.Text = p.Engine.Params["ConvTol"].Value.ToString();
						txtConfLevel.Text = p.Engine.Params["ConvLevel"].Value.ToString();
						txtAtPerc.Text = p.Engine.Params["ConvAtPerc"].Value.ToString();
						// Each test counts as on only when its stored value is exactly 1.
						chkConvMean.Checked = p.Engine.Params["ConvTestMean"].Value == 1D;
						chkConvPerc.Checked = p.Engine.Params["ConvTestPerc"].Value == 1D;
						chkConvStDev.Checked = p.Engine.Params["ConvTestStdev"].Value == 1D;

						// The RSB product always shows the CMRG generator regardless of the stored
						// value; other products map 0–4 to a button, and unknown values fall back
						// to CMRG.
						if (Global.ResourceLocator.SolverProduct == SOLVER_PRODUCT.RSB)
							rbCMRG.Checked = true;
						else
							switch ((int)p.Engine.Params["RandomGenerator"].Value)
							{
								case 0:	rbParkMiller.Checked = true; break;
								case 1:	rbCMRG.Checked = true; break;
								case 2:	rbWell.Checked = true; break;
								case 3:	rbMersenneTwister.Checked = true; break;
								case 4:	rbHDR.Checked = true; break;
								default:	rbCMRG.Checked = true; break;
							};

						// Value 3 selects Sobol RQMC only outside RSB; RSB and unknown values show
						// Monte Carlo.
						switch ((int)p.Engine.Params["SamplingMethod"].Value)
						{
							case 1:	rbMonteCarlo.Checked = true; break;
							case 2:	rbLatinHypercube.Checked = true; break;
							case 3:
								if (Global.ResourceLocator.SolverProduct == SOLVER_PRODUCT.RSB)
									rbMonteCarlo.Checked = true;
								else
									rbSobolRQMC.Checked = true; 
								break;
							default:	rbMonteCarlo.Checked = true; break;
						}

						// Any nonzero stored value turns correlations on.
						cbUseCorrelations.Checked = p.Engine.Params["UseCorrelation"].Value == 0D ? false : true;

						// Outside RSB, 0 means a single stream and every other value means
						// independent streams.
						if (Global.ResourceLocator.SolverProduct == SOLVER_PRODUCT.RSB)
							rbSingleStream.Checked = true;
						else
							switch ((int)p.Engine.Params["RandomStreams"].Value)
							{
								case 0: rbSingleStream.Checked = true; break;
								case 1: rbIndependentStream.Checked = true; break;
								default: rbIndependentStream.Checked = true; break;
							}

						if (Global.ResourceLocator.SolverProduct == SOLVER_PRODUCT.RSB)
							lstInterpreter.SelectedIndex = 0;
						else
							lstInterpreter.SelectedIndex = (int)p.Model.Params["Interpreter"].Value;

						// A trial index of 0 falls back to the last trial, so with 1000 trials the
						// spinner shows 1000. Its range then becomes 1 to the trial count.
						nudTrialShow.Value = p.Solver.TrialIndex > 0 ?
							p.Solver.TrialIndex : p.Solver.NumTrials;
						nudTrialShow.Maximum = p.Solver.NumTrials;
						nudTrialShow.Minimum = 1;

						// Error counts exist only after a simulation has run. The field collects
						// the sum of the per-function error counts of all uncertain functions.
						if (p.Solver.SimulateStatus != Simulate_Status.NotExecuted)
							for (i = 0; i < p.Functions.Count; ++i)
								if (p.Functions[i].FunctionType == Function_Type.Uncertain)
									_numErrorTrials += p.Functions[i].Statistics.NumErrors;

						// The RSB list has three entries, so all, normal and error trials share
						// index 0. The trial spinner is enabled only for displays that show a
						// single trial.
						if (Global.ResourceLocator.SolverProduct == SOLVER_PRODUCT.RSB)
							switch (p.Solver.TrialDisplay)
							{
								case Display_Type.AllTrial:
								case Display_Type.NormalTrial:
								case Display_Type.ErrorTrial:
									lstTrials.SelectedIndex = 0;
									nudTrialShow.Enabled = true;
									break;
								case Display_Type.Mean:
									lstTrials.SelectedIndex = 1;
									nudTrialShow.Enabled = false;
									break;
								case Display_Type.BaseCase:
									lstTrials.SelectedIndex = 2;
									nudTrialShow.Enabled = false;
									break;
							}
						else
							switch (p.Solver.TrialDisplay)
							{
								// This list has five entries, and error trials have their own
								// index.
								case Display_Type.AllTrial:
									lstTrials.SelectedIndex = 0;
									nudTrialShow.Enabled = true;
									break;
								case Display_Type.NormalTrial:
									lstTrials.SelectedIndex = 1;
									nudTrialShow.Enabled = true;
									break;
								case Display_Type.ErrorTrial:
									// With no error trials, the error view falls back to all
									// trials and also resets the problem's display setting to
									// AllTrial.
									if (_numErrorTrials == 0)
									{
										lstTrials.SelectedIndex = 0;
										p.Solver.TrialDisplay = Display_Type.AllTrial;
									}
									else
										lstTrials.SelectedIndex = 2;
									nudTrialShow.Enabled = true;
									break;
								case Display_Type.Mean:
									lstTrials.SelectedIndex = 3;
									nudTrialShow.Enabled = false;
									break;
								case Display_Type.BaseCase:
									lstTrials.SelectedIndex = 4;
									nudTrialShow.Enabled = false;
									break;
							}

						// Information on the simulate model
						this.txtSimCorrs.Text = p.Model.NumCorrelations.ToString();
						// Model size is shown beside the engine's limits for a correlated
						// simulation problem.
						this.txtSimFcns.Text = p.Model.NumFunctions[Function_Type.Uncertain].ToString();
						this.txtSimVars.Text = CountUncertainVariables(p).ToString();
						this.txtSimTrials.Text = p.Solver.NumTrials.ToString();
						this.txtSimSims.Text = p.Solver.NumSimulations.ToString();

						txtSimEngCorrs.Text = GetLimit(p.Engine.Limit[Problem_Type.SimCorrel].CorrelationLimit);
						txtSimEngFcns.Text = GetLimit(p.Engine.Limit[Problem_Type.SimCorrel].FcnUncertainLimit);
						txtSimEngVars.Text = GetLimit(p.Engine.Limit[Problem_Type.SimCorrel].VarUncertainLimit);
						txtSimEngTrials.Text = GetLimit(p.Engine.Limit[Problem_Type.SimCorrel].TrialLimit);
						txtSimEngSims.Text = GetLimit(p.Engine.Limit[Problem_Type.SimCorrel].SimulationLimit);

						//RSPLATFORM ONLY...
						this.cboValType2.SelectedIndex = (int)p.Model.Params["CensorType"].Value;
						// The censor and cutoff type combos use the stored type value directly as
						// their index.
						this.txtLowerCensor.Text = p.Model.Params["LowerCensor"].Value.ToString();
						this.txtUpperCensor.Text = p.Model.Params["UpperCensor"].Value.ToString();
						this.cboValType.SelectedIndex = (int)p.Model.Params["CutoffType"].Value;
						this.txtLowerCutoff.Text = p.Model.Params["LowerCutoff"].Value.ToString();
						this.txtUpperCutoff.Text = p.Model.Params["UpperCutoff"].Value.ToString();

						// The direction is read from a worksheet name whose formula "=1" means
						// maximize. Anything else means minimize. With no worksheet, both buttons
						// are disabled. Any failure, such as a missing name, checks maximize.
						try
						{
							//get the current optimization direction...
							if (_Worksheet != null)
								if (_Worksheet.Names.Item("solver_tree_dn", Missing.Value, Missing.Value).RefersTo.ToString () == "=1")
									rbMaximize.Checked = true;
								else
									rbMinimize.Checked = true;
							else
								rbMaximize.Enabled = rbMinimize.Enabled = false;
						}
						catch
						{
							rbMaximize.Checked = true;
						}

						// Same pattern for the mode: "=1" selects expected values, anything else
						// EUF, and a read failure selects expected values.
						try
						{
							//get the current optimization mode...
							if (_Worksheet != null)
								if (_Worksheet.Names.Item("solver_tree_ce", Missing.Value, Missing.Value).RefersTo.ToString () == "=1")
									rbExpectedValues.Checked = true;
								else
									rbEUF.Checked = true;
							else
								rbExpectedValues.Enabled = rbEUF.Enabled = false;
						}
						catch
						{
							rbExpectedValues.Checked = true;
						}

						// RefersTo begins with "=", which Substring(1) strips. A stored ="100"
						// becomes "100" after the quote trim below, while a cell reference stays
						// as an address.
						try
						{
							//get the current Risk Tolerance
							if (_Worksheet != null)
								txtRiskTolerance.Address = _Worksheet.Names.Item("solver_tree_rt", Missing.Value, Missing.Value).RefersTo.ToString().Substring(1);
							else
								txtRiskTolerance.Enabled = false;
						}
						catch
						{
							txtRiskTolerance.Address = "1E+12";
						}

						// Trim quotes in address
						txtRiskTolerance.Address = txtRiskTolerance.Address.Trim (new char[] { '"' });

						// A missing or unreadable name leaves the scalar at "1"; the same applies
						// to ScalarB below.
						try
						{
							//get the current ScalarA...
							if (_Worksheet != null)
								txtScalarA.Address = _Worksheet.Names.Item("solver_tree_a", Missing.Value, Missing.Value).RefersTo.ToString().Substring(1);
							else
								txtScalarA.Enabled = false;
						}
						catch
						{
							txtScalarA.Address = "1";
						}

						// Trim quotes in address
						txtScalarA.Address = txtScalarA.Address.Trim (new char[] { '"' });

						try
						{
							//get the current ScalarB...
							if (_Worksheet != null)
								txtScalarB.Address = _Worksheet.Names.Item("solver_tree_b", Missing.Value, Missing.Value).RefersTo.ToString().Substring(1);
							else
								txtScalarB.Enabled = false;
						}
						catch
						{
							txtScalarB.Address = "1";
						}

						// Trim quotes in address
						txtScalarB.Address = txtScalarB.Address.Trim (new char[] { '"' });

						// Re-initializing on the worksheet switches the parameters read below to
						// the worksheet's optimization model. The simulation values above had to
						// be read before this call.
						if (_Worksheet != null)
						{
							p.RSInit (_Worksheet);
							
							// UseOfUncertainty, ChanceConstraintNorm and CheckFor are stored
							// starting at 1, so each is shifted down by one to get a list index.
							this.lstUseofUnc.SelectedIndex = (int)p.Model.Params["UseOfUncertainty"].Value - 1;
							this.lstInterpretOpt.SelectedIndex = (int)p.Model.Params["OptInterpreter"].Value;
							this.lstMode.SelectedIndex = (int)p.Model.Params["SolveMode"].Value;
							this.lstStochastic.SelectedIndex = (int)p.Model.Params["TransformStochastic"].Value;
							// DesiredModel is shifted to zero-based and capped at 2. A stored 5
							// gives 2, and a stored 0 gives -1, which the next check also turns
							// into 2.
							this.lstExcept.SelectedIndex = Math.Min(2,(int)p.Model.Params["DesiredModel"].Value - 1);
							if (this.lstExcept.SelectedIndex < 0)
								this.lstExcept.SelectedIndex = 2;

							//RSPLATFORM
							if (p.Model.Params["Version"].Value < 9)
							{
								// fix up the "-1..0..1" value..
								switch ((int)p.Model.Params["TransformNonSmooth"].Value)
								{
									case 0:
									default:
										lstNonsmooth.SelectedIndex = 2; break;
									case 1:
										lstNonsmooth.SelectedIndex = 1; break;
								}
							}
							else
								this.lstNonsmooth.SelectedIndex = (int)p.Model.Params["TransformNonSmooth"].Value;

							this.lstUncertain.SelectedIndex = (int)p.Model.Params["SolveUncertain"].Value;
							this.txtBigM.Text = p.Model.Params["BigM"].Value.ToString();
							this.lstNorm.SelectedIndex = (int)p.Model.Params["ChanceConstraintNorm"].Value - 1;
							this.chkAdjust.Checked = (int)p.Model.Params["ChanceAutoAdjust"].Value == 1;

							nudOpts.Value = (int)p.Model.Params["NumOptimizations"].Value;
							// Shown one-based like the specific simulation. A stored -1 gives "0"
							// and is blanked.
							this.txtSpecificOpt.Text = (p.Model.Params["RunSpecificOpt"].Value + 1D).ToString();
							if (txtSpecificOpt.Text == "0")
								txtSpecificOpt.Text = "";

							this.chkInteractive.Checked = (int)p.Model.Params["InteractiveOptimization"].Value == 1;
							this.chkUsePsi.Checked = (int)p.Model.Params["PsiOptimizationFunctions"].Value == 1;
							this.lstStructure.SelectedIndex = (int)p.Model.Params["CheckFor"].Value - 1;
							this.chkIncremental.Checked = (int)p.Model.Params["IncrementalParsing"].Value == 1;
							this.chkScanBounds.Checked = (int)p.Model.Params["ScanForBounds"].Value == 1;
							this.chkSparse.Checked = (int)p.Model.Params["Sparse"].Value == 1;
							this.chkSparseCubes.Checked = (int)p.Model.Params["SparseCubes"].Value == 1;
							this.chkActiveSheet.Checked = (int)p.Model.Params["ActiveOnly"].Value == 1;
							this.txtLowerBound.Text = p.Model.Params["DefaultLowerBound"].Value.ToString();
							this.txtUpperBound.Text = p.Model.Params["DefaultUpperBound"].Value.ToString();

							//RSPLATFORM
							this.lstLogLevel.SelectedIndex = (int)p.Model.Params["LogLevel"].Value + 1;
							this.lstDialogStyle.SelectedIndex = (int)p.Model.Params["DlgStyle"].Value + 1;
							this.cmbDimCalc.SelectedIndex = (int)p.Model.Params["DimCalc"].Value;
							this.chkVBAMacros.Checked = (int)p.Model.Params["LoadMacros"].Value == 1;
							this.chkWrap.Checked = (int)p.Model.Params["WrapText"].Value == 1;

							// The list is in reverse order of the stored value: 0 selects index 2
							// and 2 selects index 0. SupportMode below uses the same mapping.
							this.lstOperatingMode.SelectedIndex = 2 - (int)p.Model.Params["OperatingMode"].Value;

							// When FixSup is set, support mode is forced to index 2 and locked.
							if (Global.ResourceLocator.FixSup)
							{
								lstSupportMode.SelectedIndex = 2;
								lstSupportMode.Enabled = false;
							}
							else
							{
								this.lstSupportMode.SelectedIndex = 2 - (int)p.Model.Params["SupportMode"].Value;
								lstSupportMode.Enabled = true;
							}

							// get size and limits display...
							this.txtOptVars.Text = Math.Max(0,(l.VarAll-l.VarUncertain)).ToString();
							this.txtOptRecourse.Text = l.VarRecourse.ToString();
							this.txtOptFcns.Text = Math.Max(0,(l.FcnAll-l.FcnUncertain)).ToString();
							this.txtOptBounds.Text = l.Bounds.ToString();
							this.txtOptInts.Text = l.Integers.ToString();

							txtOptEngVars.Text = GetLimit(p.Engine.Limit[Problem_Type.NA].VarDecisionLimit);
							txtOptEngRecourse.Text = GetLimit(p.Engine.Limit[Problem_Type.NA].VarDecisionLimit);
							txtOptEngFcns.Text = GetLimit(p.Engine.Limit[Problem_Type.NA].FcnConstraintLimit);
							txtOptEngBounds.Text = GetLimit(p.Engine.Limit[Problem_Type.NA].VarBoundLimit);
							txtOptEngInts.Text = GetLimit(p.Engine.Limit[Problem_Type.NA].VarIntegerLimit);
						}
						else
						{
							// Without a worksheet, every optimization control and size display is
							// disabled instead of filled.
							this.lstUseofUnc.Enabled = false;
							this.lstInterpretOpt.Enabled = false;
							this.lstMode.Enabled = false;
							this.lstStochastic.Enabled = false;
							this.lstExcept.Enabled = false;
							this.lstNonsmooth.Enabled = false;
							this.lstUncertain.Enabled = false;
							this.txtBigM.Enabled = false;
							this.lstNorm.Enabled = false;
							this.chkAdjust.Enabled = false;
							nudOpts.Enabled = false;
							this.txtSpecificOpt.Enabled = false;
							this.chkInteractive.Enabled = false;
							this.chkUsePsi.Enabled = false;
							this.lstStructure.Enabled = false;
							this.chkIncremental.Enabled = false;
							this.chkScanBounds.Enabled = false;
							this.chkSparse.Enabled = false;
							this.chkSparseCubes.Enabled = false;
							this.chkActiveSheet.Enabled = false;
							this.txtLowerBound.Enabled = false;
							this.txtUpperBound.Enabled = false;

							//RSPLATFORM
							this.lstLogLevel.Enabled = false;
							this.lstDialogStyle.Enabled = false;
							this.cmbDimCalc.Enabled = false;
							this.chkVBAMacros.Enabled = false;
							this.chkWrap.Enabled = false;

							this.txtOptVars.Enabled = false;
							this.txtOptRecourse.Enabled = false;
							this.txtOptFcns.Enabled = false;
							this.txtOptBounds.Enabled = false;
							this.txtOptInts.Enabled = false;

							txtOptEngVars.Enabled = false;
							txtOptEngRecourse.Enabled = false;
							txtOptEngFcns.Enabled = false;
							txtOptEngBounds.Enabled = false;
							txtOptEngInts.Enabled = false;
						}
					}
				}
			}
			catch (Exception e)
			{
				// Reported here so that the form is never shown half-filled; the finally block
				// still restores screen updating.
				Global.ShowError (e);
				return false;
			}
			finally
			{
				_Workbook.Application.ScreenUpdating = true;
			}

			// Shown modally with Excel's main window as owner, and only after all values loaded
			// without an exception.
			this.ShowDialog (Global.ExcelMainWindow);
			return true;
		}
	}
}
