/*
 * Shows the model options dialog for one workbook and prepares it before display. The constructor
 * saves Excel's calculation mode and switches it to manual, keeps the workbook and its active
 * worksheet, and builds the controls. It then creates two chart-parameter objects, one for
 * variables and one for functions, and fills the trial, interpreter and mode lists. When the
 * product is RSB, the lists are shorter, the bounds are fixed and several options are disabled.
 * Holding Ctrl while turning the mouse wheel over the form scales its font, with the zoom never
 * allowed to drop below the starting size. ResizeFonts scales fonts control by control, walking
 * the control tree recursively.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Excel = Microsoft.Office.Interop.Excel;
using RiskSolver.RSE;
using RSPClusterClient;
 
 


namespace RiskSolver
{
	internal partial class ModelParams : RiskSolver.UI.TeldazoForm
	{
        /// <summary>
        /// Workbook whose options the dialog shows; both chart-parameter objects are built from it.
        /// </summary>
        private Excel.Workbook _Workbook;
        /// <summary>
        /// Active sheet of the workbook when the dialog was built, or null when that sheet could
        /// not be read as a worksheet.
        /// </summary>
        private Excel.Worksheet _Worksheet;
        /// <summary>
        /// Chart settings built with the flag true; _paramsFcns below is the same type built with
        /// false, giving separate settings for variables and functions.
        /// </summary>
        private ModelChartParams _paramsVars;
        private ModelChartParams _paramsFcns;
        private bool _bParamsInited = false;
        private int _numErrorTrials;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TabControl tabCtrl;
		private System.Windows.Forms.TabPage tabPageRSE;
		private System.Windows.Forms.TabPage tabTree;
		private System.Windows.Forms.TabPage tabChartOptions;
		private System.Windows.Forms.GroupBox gpbSimulations;
		private System.Windows.Forms.Label lbTrials;
		private System.Windows.Forms.Label lbNumSim;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown nudTrials;
		private System.Windows.Forms.NumericUpDown nudSims;
		private System.Windows.Forms.GroupBox gbRandNumGen;
		private System.Windows.Forms.RadioButton rbParkMiller;
		private System.Windows.Forms.RadioButton rbWell;
		private System.Windows.Forms.RadioButton rbCMRG;
		private System.Windows.Forms.RadioButton rbMersenneTwister;
		private System.Windows.Forms.GroupBox gbSamplingMethod;
		private System.Windows.Forms.RadioButton rbSobolRQMC;
		private System.Windows.Forms.RadioButton rbLatinHypercube;
		private System.Windows.Forms.RadioButton rbMonteCarlo;
		private System.Windows.Forms.CheckBox cbUseCorrelations;
		private System.Windows.Forms.GroupBox gbRandomStreams;
		private System.Windows.Forms.RadioButton rbSingleStream;
		private System.Windows.Forms.RadioButton rbIndependentStream;
		private System.Windows.Forms.NumericUpDown nudRandomSeed;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.GroupBox grbVariables;
		private System.Windows.Forms.GroupBox grbFunctions;
		private System.Windows.Forms.CheckBox cbShowPopVar;
		private System.Windows.Forms.CheckBox cbShowPopFcn;
		private System.Windows.Forms.CheckBox cbShowCharts;
		private System.Windows.Forms.CheckBox cbFcnClick;
		private System.Windows.Forms.CheckBox cbVarClick;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.NumericUpDown nudTrialShow;
		private System.Windows.Forms.ComboBox lstTrials;
		private System.Windows.Forms.GroupBox groupBox7;
		private System.Windows.Forms.TabPage tabLimits;
		private System.Windows.Forms.GroupBox groupBox8;
		private System.Windows.Forms.GroupBox groupBox9;
		private System.Windows.Forms.TextBox txtOptBounds;
		private System.Windows.Forms.TextBox txtOptFcns;
		private System.Windows.Forms.TextBox txtOptVars;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.TextBox txtOptEngBounds;
		private System.Windows.Forms.TextBox txtOptEngFcns;
		private System.Windows.Forms.TextBox txtOptEngVars;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.TextBox txtOptEngInts;
		private System.Windows.Forms.Label label19;
		private System.Windows.Forms.TextBox txtOptInts;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.TabPage tabDefaults;
		private System.Windows.Forms.GroupBox groupBox10;
		private System.Windows.Forms.Label label23;
		private System.Windows.Forms.Label label20;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.Label label22;
		private System.Windows.Forms.TextBox txtUpperCensor;
		private System.Windows.Forms.TextBox txtLowerCensor;
		private System.Windows.Forms.TextBox txtUpperCutoff;
		private System.Windows.Forms.TextBox txtLowerCutoff;
		private System.Windows.Forms.Label label24;
		private System.Windows.Forms.ComboBox cboValType;
		private System.Windows.Forms.Label label25;
		private System.Windows.Forms.ComboBox cboValType2;
		private System.Windows.Forms.ComboBox lstInterpreter;
		private System.Windows.Forms.Label label26;
		private System.Windows.Forms.TabPage tabPageOpt;
		private System.Windows.Forms.TabPage tabGeneral;
		private System.Windows.Forms.GroupBox groupBox11;
		private System.Windows.Forms.ComboBox lstInterpretOpt;
		private System.Windows.Forms.Label label27;
		private System.Windows.Forms.NumericUpDown nudOpts;
		private System.Windows.Forms.Label label28;
		private System.Windows.Forms.Label label29;
		private System.Windows.Forms.Label label30;
		private System.Windows.Forms.ComboBox lstExcept;
		private System.Windows.Forms.Label label31;
		private System.Windows.Forms.ComboBox lstUncertain;
		private System.Windows.Forms.ComboBox lstMode;
		private System.Windows.Forms.GroupBox groupBox12;
		private System.Windows.Forms.ComboBox lstNonsmooth;
		private System.Windows.Forms.Label label34;
		private System.Windows.Forms.Label label35;
		private System.Windows.Forms.Label label36;
		private System.Windows.Forms.Label label37;
		private System.Windows.Forms.CheckBox chkUsePsi;
		private System.Windows.Forms.CheckBox chkInteractive;
		private System.Windows.Forms.CheckBox chkAdjust;
		private System.Windows.Forms.ComboBox lstNorm;
		private System.Windows.Forms.Label label40;
		private System.Windows.Forms.Label label39;
		private System.Windows.Forms.ComboBox lstStochastic;
		private System.Windows.Forms.TextBox txtBigM;
		private System.Windows.Forms.Label label38;
		private System.Windows.Forms.GroupBox groupBox13;
		private System.Windows.Forms.CheckBox chkActiveSheet;
		private System.Windows.Forms.CheckBox chkSparse;
		private System.Windows.Forms.CheckBox chkIncremental;
		private System.Windows.Forms.ComboBox lstStructure;
		private System.Windows.Forms.Label label41;
		private System.Windows.Forms.GroupBox groupBox14;
		private System.Windows.Forms.TextBox txtUpperBound;
		private System.Windows.Forms.TextBox txtLowerBound;
		private System.Windows.Forms.Label label46;
		private System.Windows.Forms.Label label47;
		private System.Windows.Forms.GroupBox groupBox15;
		private System.Windows.Forms.CheckBox chkVBAMacros;
		private System.Windows.Forms.CheckBox chkWrap;
		private System.Windows.Forms.Label label42;
		private System.Windows.Forms.ComboBox lstLogLevel;
		private System.Windows.Forms.GroupBox groupBox17;
		private System.Windows.Forms.TextBox txtSimEngSims;
		private System.Windows.Forms.Label label51;
		private System.Windows.Forms.TextBox txtSimEngTrials;
		private System.Windows.Forms.TextBox txtSimEngCorrs;
		private System.Windows.Forms.TextBox txtSimEngFcns;
		private System.Windows.Forms.TextBox txtSimEngVars;
		private System.Windows.Forms.Label label52;
		private System.Windows.Forms.Label label53;
		private System.Windows.Forms.Label label54;
		private System.Windows.Forms.Label label55;
		private System.Windows.Forms.GroupBox groupBox16;
		private System.Windows.Forms.TextBox txtSimSims;
		private System.Windows.Forms.Label label44;
		private System.Windows.Forms.TextBox txtSimTrials;
		private System.Windows.Forms.TextBox txtSimCorrs;
		private System.Windows.Forms.TextBox txtSimFcns;
		private System.Windows.Forms.TextBox txtSimVars;
		private System.Windows.Forms.Label label45;
		private System.Windows.Forms.Label label48;
		private System.Windows.Forms.Label label49;
		private System.Windows.Forms.Label label50;
		private System.Windows.Forms.TextBox txtOptEngRecourse;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.TextBox txtOptRecourse;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label32;
		private System.Windows.Forms.ComboBox lstUseofUnc;
		private System.Windows.Forms.Label label33;
		private System.Windows.Forms.CheckBox chkScanBounds;
		private System.Windows.Forms.Label label43;
		private System.Windows.Forms.ComboBox lstDialogStyle;
		private System.Windows.Forms.GroupBox groupBox18;
		private System.Windows.Forms.RadioButton rbEUF;
		private System.Windows.Forms.RadioButton rbExpectedValues;
		private System.Windows.Forms.GroupBox groupBox19;
		private System.Windows.Forms.RadioButton rbMinimize;
		private System.Windows.Forms.RadioButton rbMaximize;
		private System.Windows.Forms.GroupBox groupBox20;
		private Teldazo.UI.RefEditControl txtRiskTolerance;
		private Teldazo.UI.RefEditControl txtScalarA;
		private Teldazo.UI.RefEditControl txtScalarB;
		private System.Windows.Forms.Label label58;
		private System.Windows.Forms.Label label57;
		private System.Windows.Forms.Label label56;
		private System.Windows.Forms.TextBox txtSpecificOpt;
		private System.Windows.Forms.Label label59;
		private System.Windows.Forms.TextBox txtSpecificSim;
		private System.Windows.Forms.Label label60;
		private System.Windows.Forms.GroupBox grpCluster;
        private System.Windows.Forms.Label lblClusterPassword;
        private System.Windows.Forms.Label lblClusterLogin;
        private System.Windows.Forms.Label lblClusterHeadNode;
        private System.Windows.Forms.ComboBox cboClusterUnits;
        private System.Windows.Forms.TextBox txtClusterMax;
        private System.Windows.Forms.TextBox txtClusterMin;
        private System.Windows.Forms.Label lblClusterMax;
        private System.Windows.Forms.Label lblClusterMin;
        private System.Windows.Forms.Label lblClusterUnits;
        private System.Windows.Forms.TextBox txtClusterShare;
        private System.Windows.Forms.TextBox txtClusterPassword;
        private System.Windows.Forms.TextBox txtClusterLogin;
        private System.Windows.Forms.TextBox txtClusterHeadNode;
        private System.Windows.Forms.Label lblClusterShare;
        private System.Windows.Forms.RadioButton rdClusterSDK;
        private System.Windows.Forms.RadioButton rdClusterExcel;
        private System.Windows.Forms.Label lblClusterUse;
        private System.Windows.Forms.TextBox txtClusterNodeGroup;
        private System.Windows.Forms.Label lblClusterNodegroup;
        private TabControl tabCtlServers;
        private TabPage tbSolveOnServer;
        private TabPage tbSolveOnCluster;
        private SolverServers.SolverServersControl cntSolverServers;
        private ComboBox lstSupportMode;
        private Label lblSupportMode;
		private ComboBox lstOperatingMode;
		private Label lblOperatingMode;
		private ComboBox cmbDimCalc;
		private Label lblDimCalc;
		private TextBox txtCLT;
		private Label label65;
		private CheckBox chkSparseCubes;
		private RadioButton rbHDR;
		private GroupBox grbConvergence;
		private TextBox txtAtPerc;
		private Label label69;
		private TextBox txtConfLevel;
		private Label label68;
		private TextBox txtTolerance;
		private Label label67;
		private TextBox txtConvergenceStep;
		private Label label66;
		private CheckBox chkConvPerc;
		private CheckBox chkConvStDev;
		private CheckBox chkConvMean;
		/// <summary>
		/// Reads the uncertain-variable count straight from the model's per-type NumVariables
		/// table, indexed by the Uncertain variable type.
		/// </summary>
		private static int CountUncertainVariables(RSE.Problem problem)
		{
			return problem.Model.NumVariables[RSE.Variable_Type.Uncertain];
		}
		/// <summary>
		/// Holds the calculation mode that was in effect before the dialog opened; the constructor
		/// overwrites the automatic default with the live value.
		/// </summary>
		private Excel.XlCalculation _xlOld = Excel.XlCalculation.xlCalculationAutomatic;
		/// <summary>
		/// Cumulative zoom relative to the starting font size; the wheel handler multiplies it on
		/// each step and keeps it at 1.0 or above.
		/// </summary>
		private double _zoomFactor = 1.0;
       	public ModelParams(Excel.Workbook workbook)
		{
			// The current mode must be read before it is set to manual; reversing these two lines
			// would store manual as the previous mode.
			this._xlOld = Global.Application.Calculation;
			Global.Application.Calculation = Excel.XlCalculation.xlCalculationManual;
			this._Workbook = workbook;
			try
			{
				// If the active sheet is not a worksheet, for example a chart sheet, the cast
				// throws and the catch below leaves the field null, so later code must allow for
				// no worksheet.
				this._Worksheet = (Excel.Worksheet)workbook.ActiveSheet;
			}
			catch
			{
				this._Worksheet = null;
			}
			// Creates every control, so it must run before any list, text box or button below is
			// touched.
			this.InitializeComponent();
			this._paramsVars = new ModelChartParams(this._Workbook, true);
			this._paramsFcns = new ModelChartParams(this._Workbook, false);
			// In the designer the product lookup and list filling are skipped, and the lists keep
			// whatever the designer defined.
			if (!base.DesignMode)
			{
				this.lstTrials.Items.Clear();
				// Item order depends on the product, so the same index means different things:
				// index 2 is "Base Case" for RSB but "Error Trials" otherwise, and code reading
				// SelectedIndex must account for this.
				if (Global.ResourceLocator.SolverProduct == SOLVER_PRODUCT.RSB)
				{
					this.lstTrials.Items.AddRange(new object[]
					{
						"All Trials",
						"Sample Mean",
						"Base Case"
					});
				}
				else
				{
					this.lstTrials.Items.AddRange(new object[]
					{
						"All Trials",
						"Normal Trials",
						"Error Trials",
						"Sample Mean",
						"Base Case"
					});
				}
				this.lstInterpreter.Items.Clear();
				// RSB has only the Excel interpreter, at index 0, while other products list it at
				// index 2 after Automatic and Psi.
				if (Global.ResourceLocator.SolverProduct == SOLVER_PRODUCT.RSB)
				{
					this.lstInterpreter.Items.AddRange(new object[]
					{
						"Excel Interpreter"
					});
				}
				else
				{
					this.lstInterpreter.Items.AddRange(new object[]
					{
						"Automatic",
						"Psi Interpreter",
						"Excel Interpreter"
					});
				}
				// The solve-mode list is the same for every product, so its indexes have one
				// meaning everywhere.
				this.lstMode.Items.Clear();
				this.lstMode.Items.AddRange(new object[]
				{
					"Solve Complete Problem",
					"Analyze Without Solving",
					"Solve Without Integer Constraints",
					"Solve for Recourse Variables"
				});
				if (Global.ResourceLocator.SolverProduct == SOLVER_PRODUCT.RSB)
				{
					// Each assignment returns the value it assigns, so one string fills all three
					// lower-bound boxes; the next line does the same for the upper bounds.
					this.txtLowerBound.Text = (this.txtLowerCutoff.Text = (this.txtLowerCensor.Text = "-1E+30"));
					this.txtUpperBound.Text = (this.txtUpperCutoff.Text = (this.txtUpperCensor.Text = "1E+30"));
					// The ±1E+30 values are set and then locked, so RSB users cannot change the
					// default bounds, cutoffs or censor limits.
					this.txtLowerBound.Enabled = (this.txtLowerCutoff.Enabled = (this.txtLowerCensor.Enabled = false));
					this.txtUpperBound.Enabled = (this.txtUpperCutoff.Enabled = (this.txtUpperCensor.Enabled = false));
					// Selects the first value type in both lists before disabling them, so neither
					// is left with no selection.
					this.cboValType.SelectedIndex = (this.cboValType2.SelectedIndex = 0);
					this.cboValType.Enabled = (this.cboValType2.Enabled = false);
					this.lstDialogStyle.Enabled = false;
					this.cmbDimCalc.Enabled = false;
					this.chkVBAMacros.Enabled = false;
					this.rbSobolRQMC.Enabled = false;
					this.rbIndependentStream.Enabled = false;
					this.rbParkMiller.Enabled = false;
					this.rbWell.Enabled = false;
					this.rbMersenneTwister.Enabled = false;
					this.rbHDR.Enabled = false;
				}
				// The server list is set up only at run time, inside the design-mode guard.
				this.cntSolverServers.Init();
			}
			// The handler is attached to the form itself, and it runs only when the form receives
			// the wheel message.
			this.MouseWheel += new MouseEventHandler(this.Form_MouseWheel);
		}
		private void Form_MouseWheel(object sender, MouseEventArgs e)
		{
			// This is an exact match, so Ctrl+Shift or Ctrl+Alt with the wheel does nothing; only
			// Ctrl alone zooms.
			if (Control.ModifierKeys != Keys.Control)
			{
				return;
			}
			// 0.90909094 is the float value of 1/1.1, so one step up and one step down roughly
			// cancel; a Delta of zero is treated as a step down.
			float scaleFactor = (e.Delta > 0) ? 1.1f : 0.90909094f;
			// Example: at 1.0, one step down gives 0.909, which is clamped back to 1.0, so the
			// check below skips the resize and the text never shrinks past its starting size.
			this._zoomFactor *= (double)scaleFactor;
			this._zoomFactor = Math.Max(1.0, this._zoomFactor);
			// Example: from 1.0, two steps up give 1.1 and then 1.21, and each step grows the font
			// by 10%; a step down from 1.21 leaves about 1.1, which is still above 1.0, so the
			// font shrinks by one step.
			if (this._zoomFactor > 1.0)
			{
				// Setting the form font changes the ambient font, so child controls that have no
				// font of their own scale with it.
				this.Font = new Font(this.Font.FontFamily, this.Font.Size * scaleFactor, this.Font.Style);
			}
		}
		/// <summary>
		/// Multiplies the font size of matching child controls by scaleFactor at every nesting
		/// level, so that controls with their own fonts scale too.
		/// </summary>
		private void ResizeFonts(Control control, float scaleFactor)
		{
			foreach (Control obj in control.Controls)
			{
				// Only these types, plus ComboBox below, get a new font here; check boxes, radio
				// buttons and numeric boxes are left unchanged by this method.
				if (obj is TextBox || obj is Label || obj is Button || obj is GroupBox || obj is TabControl || obj is SolverServers.SolverServersControl || obj is ToolStrip)
				{
					obj.Font = new Font(obj.Font.FontFamily, obj.Font.Size * scaleFactor, obj.Font.Style);
				}
				else
				{
					var comboBox = obj as ComboBox;
					if (comboBox != null)
					{
						comboBox.Font = new Font(comboBox.Font.FontFamily, comboBox.Font.Size * scaleFactor, comboBox.Font.Style);
						// The cast truncates, so a 121-pixel drop-down scaled by 1.1 becomes 133
						// rather than 133.1, and repeated scaling drifts slightly downward.
						comboBox.DropDownWidth = (int)(comboBox.DropDownWidth * scaleFactor);
					}
				}
				// Recursion happens for any control that has children, including tab pages that
				// are not in the type list, so groups nested inside tabs are still reached.
				if (obj.Controls.Count > 0)
				{
					this.ResizeFonts(obj, scaleFactor);
				}
			}
		}
	}
}
