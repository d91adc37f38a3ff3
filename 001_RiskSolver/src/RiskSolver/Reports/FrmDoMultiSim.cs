/*
 * Runs a batch of simulations on an Excel workbook through an RSE.SimPlot and collects one chosen
 * statistic into a matrix. The caller sets the properties and SetArgs, then shows the form;
 * OnShown starts a one-shot timer whose tick configures the plot and runs Simulate on the UI
 * thread. During the run the plot calls SimEvaluator.PerformSim, which raises Evaluate into
 * SimEval_Evaluate to update progress, pump messages and return -1 when Stop was confirmed. The
 * tick sets DialogResult to OK or Cancel, which closes the dialog; afterwards callers read Values,
 * or call ValuesOf or ChartType to recompute the matrix for another statistic from the same plot.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RiskSolver.UI;

using RSE = RiskSolver.RSE;
using Excel = Microsoft.Office.Interop.Excel;

namespace RiskSolver.Reports
{
	/// <summary>
	/// COM-visible callback object handed to the plot. PerformSim forwards each simulation number
	/// to Evaluate and returns 0 (continue) when no handler is attached.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class SimEvaluator : RSE.ISimEvaluator
	{
		public event SimEvaluator_Evaliuate Evaluate;
		public int PerformSim(int nSim)
		{
			if (Evaluate != null) return Evaluate(nSim);
			return 0;
		}
	}

	internal class FrmDoMultiSim : TeldazoForm
	{
		/// <summary>
		/// Defers the run until the form is visible; it is enabled in OnShown and disabled on its
		/// first tick, so it fires only once per showing.
		/// </summary>
		System.Windows.Forms.Timer		_tmRun = new System.Windows.Forms.Timer();
		Globals.MultiSimChartType		_nChartType;
		string							_strResultCell = "";
		string[]						_arrParamCells;
		int								_nMajorAxis = 10;
		int								_nMinorAxis = 5;
		bool							_bVaryIndepend;
		bool							_bParamSensitivity;
		private System.Windows.Forms.ProgressBar progressBar;
		Excel.Workbook					_wkbModel;

		SimEvaluator					_simEval = new SimEvaluator();
		RSE.SimPlot						_plot = new RSE.SimPlot();
		/// <summary>
		/// Copy of the plot's result matrix; null until a successful run, or after UpdateValues
		/// while the statistic is None.
		/// </summary>
		double[,]						_arrValues;
		/// <summary>
		/// Set by the Stop button and read by SimEval_Evaluate before each simulation.
		/// </summary>
		bool							_bStop;
		bool							_bSuccess;
		private System.Windows.Forms.Button btnStop;
		/// <summary>
		/// Statistic arguments passed to the plot whenever ChartType or ValuesOf changes the
		/// statistic; SetArgs replaces them.
		/// </summary>
		double							_MeanCI          = 0.95;
		double							_StdDevCI        = 0.95;
		double							_CITrialsConf    = 0.95;
		double							_CITrialsTol     = 0.5; 
		int								_SemiVarPower    = 2;
		double							_SemiVarTarget   = Double.PositiveInfinity;
		int								_SemiDevPower    = 2;
		double							_SemiDevTarget   = Double.PositiveInfinity;
		int								_VaR             = 95;
		int								_CVaR            = 95;
		int								_Trials          = 95;

		double							_Target			 = 0.0;

		private System.Windows.Forms.Label labelSimulation;
		private System.ComponentModel.IContainer components;

		double							_zoomFactor			= 1.0;

		public FrmDoMultiSim()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_simEval.Evaluate += new SimEvaluator_Evaliuate(SimEval_Evaluate);
			_tmRun.Tick 		+= new EventHandler(TmRun_Tick);

			this.MouseWheel += new MouseEventHandler(Form_MouseWheel);
		}

		/// <summary>
		/// Ctrl+wheel scales the font by 1.1 per step up or 1/1.1 per step down, with the zoom
		/// clamped at 1.0. From 1.0, one step down gives 0.909, which is clamped back to 1.0, so
		/// the font is left unchanged.
		/// </summary>
		void Form_MouseWheel(object sender, MouseEventArgs e)
		{
			if ( ModifierKeys == Keys.Control ) 
			{
				float g = (e.Delta > 0) ? (float) 1.1F : (float) (1.0F / 1.1F);

				double oldZoom = _zoomFactor;
				_zoomFactor *= g;
				_zoomFactor = Math.Max(1.0, _zoomFactor);

				if ( _zoomFactor != oldZoom )
				{
					this.Font = new Font(this.Font.FontFamily, (float)(this.Font.Size * _zoomFactor / oldZoom) , this.Font.Style);
				}
			}
		}


		/// <summary>
		/// After this call _plot is null, so ChartType, Rows, Columns, ValuesOf and DoReport can no
		/// longer be used.
		/// </summary>
		public void DestroyPlotClass()
		{
			if ( (_plot)	!= null ) _plot.Dispose();
			(_plot)			= null;
		}



		public void SetArgs(double MeanCI         , double StdDevCI,
							double CITrialsConf  , double CITrialsTol,
							int    SemiVarPower  , double SemiVarTarget,
							int    SemiDevPower  , double SemiDevTarget,
							int    VaR           , 
							int    CVaR          ,
							int    Trials	     , 
							double Target)
		{
			_MeanCI          = MeanCI;
			_StdDevCI        = StdDevCI;
			_CITrialsConf    = CITrialsConf;
			_CITrialsTol     = CITrialsTol; 
			_SemiVarPower    = SemiVarPower;
			_SemiVarTarget   = SemiVarTarget;
			_SemiDevPower    = SemiDevPower;
			_SemiDevTarget   = SemiDevTarget;
			_VaR             = VaR;
			_CVaR            = CVaR;
			_Trials          = Trials;
			_Target			 = Target;
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown (e);
			progressBar.Value = 0;
			_tmRun.Enabled = true;
		}

		public Globals.MultiSimChartType ChartType
		{
			set
			{
				// Only a different statistic triggers work: the arguments are pushed first so the
				// new statistic is computed with them, then _arrValues is rebuilt.
				if (_plot.Statistic != value)
				{
					_plot.SetArguments(_MeanCI, _StdDevCI, _CITrialsConf, _CITrialsTol,
									   _SemiVarPower, _SemiVarTarget, _SemiDevPower, _SemiDevTarget,
									   _VaR, _CVaR, _Trials, _Target);
					_plot.Statistic = value;
					_nChartType	    = value;
					UpdateValues();
				}
			}
			get
			{
				return _plot.Statistic;
			}
		}

		public string ResultCell
		{
			set
			{
				_strResultCell = value;
			}
			get
			{
				return _strResultCell;
			}
		}

		public string[] ParamCells
		{
			set
			{
				_arrParamCells = value;
			}
			get
			{
				return _arrParamCells;
			}
		}
	
		public bool VaryIndepend
		{
			set
			{
				_bVaryIndepend = value;
			}
			get
			{
				return _bVaryIndepend;
			}
		}

		public bool ParamSensitivity
		{
			set
			{
				_bParamSensitivity = value;
			}
			get
			{
				return _bParamSensitivity;
			}
		}

		public int MajorAxis
		{
			set
			{
				_nMajorAxis = value;
			}
			get
			{
				return _nMajorAxis;
			}
		}

		public int MinorAxis
		{
			set
			{
				_nMinorAxis = value;
			}
			get
			{
				return _nMinorAxis;
			}
		}

		public Excel.Workbook Model
		{
			set
			{
				_wkbModel = value;
			}
			get
			{
				return _wkbModel;
			}
		}

		/// <summary>
		/// Rows and Columns read the plot's current matrix, not _arrValues.
		/// </summary>
		public int Rows
		{
			get
			{
				return _plot.Values.Rows;
			}
		}

		public int Columns
		{
			get
			{
				return _plot.Values.Columns;
			}
		}

		public double[,] Values
		{
			get
			{
				return _arrValues;
			}
		}

		/// <summary>
		/// If the plot already shows the requested statistic, it is first moved to another one
		/// (StdDev for Mean, otherwise Mean). That way, setting type after the arguments is always
		/// a change. Example: Mean requested while Mean is shown goes Mean, StdDev, arguments,
		/// Mean.
		/// </summary>
		public double[,] ValuesOf(Globals.MultiSimChartType type)
		{
			if (_plot.Statistic == type)
				_plot.Statistic = (type == Globals.MultiSimChartType.Mean) ? Globals.MultiSimChartType.StdDev
																		   : Globals.MultiSimChartType.Mean;
			_plot.SetArguments(this._MeanCI, this._StdDevCI, this._CITrialsConf, this._CITrialsTol,
					           this._SemiVarPower, this._SemiVarTarget, this._SemiDevPower, this._SemiDevTarget,
					           this._VaR, this._CVaR, this._Trials, this._Target);
			_plot.Statistic = type;
			_nChartType		= type;
			UpdateValues();
			return _arrValues;
		}

		/// <summary>
		/// Uses the given arguments for this report only; the stored fields are left unchanged.
		/// </summary>
		public void DoReport(double MeanCI         , double StdDevCI,
							 double CITrialsConf  , double CITrialsTol,
							 int    SemiVarPower  , double SemiVarTarget,
							 int    SemiDevPower  , double SemiDevTarget,
							 int    VaR           , int    CVaR,
							 int    Trials	      , double Target)
		{
			_plot.SetArguments(MeanCI, StdDevCI, CITrialsConf, CITrialsTol,
							   SemiVarPower, SemiVarTarget, SemiDevPower, SemiDevTarget,
							   VaR, CVaR, Trials, Target);
			_plot.DoReport(_plot.Statistic);
		}

		public bool Success
		{
			get
			{
				Global.ResourceLocator.SetStatusBar ("Multiple simulations succeeded", 0);
				return _bSuccess;
			}
		}

		/// <summary>
		/// Only raises the flag; the run stops at the next callback into SimEval_Evaluate.
		/// </summary>
		private void btnStop_Click(object sender, System.EventArgs e)
		{
			if (Global.Box("Stop the remaining simulations?", Global.AppData.Title, MessageBoxButtons.OKCancel,
				MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.OK)
			{
				labelSimulation.ForeColor = System.Drawing.Color.Red;
				labelSimulation.Text = "Stopping.";

				// Set flag to stop sim in callback method
				_bStop = true;
			}
		}

		/// <summary>
		/// Copies the RSE matrix element by element into a managed array; the loop direction does
		/// not affect the result.
		/// </summary>
		private void UpdateValues()
		{
			_arrValues = null;
			if (_plot.Statistic != Globals.MultiSimChartType.None)
			{
				RSE.DoubleMatrix mtrx = _plot.Values;
				_arrValues = new double[mtrx.Rows, mtrx.Columns];
				for (int nRow = mtrx.Rows - 1; nRow >= 0; nRow--)
				{
					for (int nCol = mtrx.Columns - 1; nCol >= 0; nCol--)
					{
						_arrValues[nRow, nCol] = mtrx[nRow, nCol];
					}
				}
			} 
		}

		private void TmRun_Tick(object sender, System.EventArgs e)
		{
			// Disabled first so the timer cannot tick again while Application.DoEvents runs inside
			// the simulation callbacks.
			_tmRun.Enabled = false;
			_wkbModel.Activate();
			this._bSuccess  = false;
			this._arrValues = null;

			// Setup to start simulation
			_plot.Statistic		    = _nChartType;
			// Every plot setting must be in place before NumSims is read and Simulate is called.
			_plot.ResultCells		= new string[] {_strResultCell};
			_plot.Parameters		= _arrParamCells;
			_plot.MajorAxis			= _nMajorAxis;
			_plot.MinorAxis			= _nMinorAxis;
			_plot.VaryIndependent	= _bVaryIndepend;
			_plot.ParamSensitivity	= _bParamSensitivity;
			_plot.Model			    = _wkbModel;
			_plot.SimEvaluator	    = _simEval;

			progressBar.Minimum = 0;
			progressBar.Value = 0;
			progressBar.Maximum = _plot.NumSims;
			bool bError = false;
			try
			{
				_plot.Simulate();
			}
			catch (Exception)
			{
				// The form is disabled while the error box is shown so the user cannot interact
				// with it until the box is dismissed.
				this.Enabled = false;
				Global.ShowError (_plot.Error);
				this.Enabled = true;
				bError = true;
			}

			// Success needs both no exception and a SimValue of zero. Setting DialogResult closes
			// the modal dialog in either branch.
			if ((_plot.SimValue == 0) && (!bError))
			{
				// Close the form with the OK result
				_bSuccess = true;
				this.UpdateValues();
				this.DialogResult = System.Windows.Forms.DialogResult.OK;
			}
			else
			{
				_bSuccess = false;
				labelSimulation.ForeColor = System.Drawing.Color.Red;
				labelSimulation.Text = "Error during Simulation.";
				this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			}
		}

		///////////////////////////////////////////////////////////////////////
		// Event subroutine for sim 
		private int SimEval_Evaluate(int nSim)
		{
			// Returning -1 tells the plot to halt; 0 lets it continue.
			if (_bStop) return -1; // Force Halt

			else
			{
				// Shows nSim - 1 as the count; for example nSim 3 with 10 simulations reads
				// "Running Simulation 2 of 10". DoEvents repaints the form and lets the Stop
				// button be clicked during the synchronous run.
				progressBar.Value = nSim - 1;
				labelSimulation.Text = "Running Simulation "+progressBar.Value.ToString() + " of " + progressBar.Maximum.ToString();
				Application.DoEvents();
				return 0;	// Continue
			}
		}

		/// <summary>
		/// Frees only the designer components; the plot is released separately through
		/// DestroyPlotClass.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.btnStop = new System.Windows.Forms.Button();
			this.labelSimulation = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(18, 77);
			this.progressBar.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(540, 35);
			this.progressBar.TabIndex = 0;
			// 
			// btnStop
			// 
			this.btnStop.Location = new System.Drawing.Point(196, 151);
			this.btnStop.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.btnStop.Name = "btnStop";
			this.btnStop.Size = new System.Drawing.Size(154, 57);
			this.btnStop.TabIndex = 1;
			this.btnStop.Text = "Stop";
			this.btnStop.UseVisualStyleBackColor = true;
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
			// 
			// labelSimulation
			// 
			this.labelSimulation.AutoSize = true;
			this.labelSimulation.Location = new System.Drawing.Point(14, 34);
			this.labelSimulation.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labelSimulation.Name = "labelSimulation";
			this.labelSimulation.Size = new System.Drawing.Size(202, 20);
			this.labelSimulation.TabIndex = 2;
			this.labelSimulation.Text = "Running Simulation 1 of .....";
			// 
			// FrmDoMultiSim
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(576, 228);
			this.Controls.Add(this.labelSimulation);
			this.Controls.Add(this.btnStop);
			this.Controls.Add(this.progressBar);
			this.DoubleBuffered = true;
			this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.MinimumSize = new System.Drawing.Size(598, 284);
			this.Name = "FrmDoMultiSim";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Multiple Simulations";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
