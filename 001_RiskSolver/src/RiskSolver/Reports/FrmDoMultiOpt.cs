/*
 * Runs a batch of optimizations on an Excel worksheet through an RSE.OptPlot, the optimization
 * twin of FrmDoMultiSim. The caller sets the properties, then shows the form; OnShown starts a
 * one-shot timer whose tick configures the plot and runs Optimize on the UI thread. During the run
 * the plot calls OptEvaluator.PerformOpt, which raises Evaluate into OptEval_Evaluate to update
 * progress, pump messages and return -1 when Stop was confirmed. The tick sets DialogResult to OK
 * or Cancel, which closes the dialog; afterwards callers read Values (one row per result cell, or
 * the grid of parameter values) and Results (the status of each optimization), or call DoReport.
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
	/// COM-visible callback object handed to the plot. PerformOpt forwards each optimization
	/// number to Evaluate and returns 0 (continue) when no handler is attached.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class OptEvaluator : RSE.IOptEvaluator
	{
		public event OptEvaluator_Evaluate Evaluate;
		public int PerformOpt(int nOpt)
		{
			if (Evaluate != null) return Evaluate(nOpt);
			return 0;
		}
	}

	internal class FrmDoMultiOpt : TeldazoForm
	{
		/// <summary>
		/// Defers the run until the form is visible; it is enabled in OnShown and disabled on its
		/// first tick, so it fires only once per showing.
		/// </summary>
		System.Windows.Forms.Timer		_tmRun = new System.Windows.Forms.Timer();
		string[]						_arrResultCells;
		string[]						_arrParamCells;
		int								_nMajorAxis = 10;
		int								_nMinorAxis = 5;
		bool							_bVaryIndepend;
		bool							_bParamSensitivity;
		private System.Windows.Forms.ProgressBar progressBar;
		Excel.Worksheet					_wksModel;

		OptEvaluator					_optEval = new OptEvaluator();
		RSE.OptPlot						_plot = new RSE.OptPlot();
		/// <summary>
		/// Copy of the plot's result matrix and of each optimization's status; null until a
		/// successful run.
		/// </summary>
		double[,]						_arrValues;
		int[]							_arrResults;
		/// <summary>
		/// Set by the Stop button and read by OptEval_Evaluate before each optimization.
		/// </summary>
		bool							_bStop;
		private System.Windows.Forms.Button btnStop;
		private System.Windows.Forms.Label labelOptimization;
		private System.ComponentModel.IContainer components;

		double							_zoomFactor			= 1.0;

		public FrmDoMultiOpt()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_optEval.Evaluate += new OptEvaluator_Evaluate(OptEval_Evaluate);
			_tmRun.Tick 		+= new EventHandler(TmRun_Tick);

			this.MouseWheel += new MouseEventHandler(Form_MouseWheel);
		}

		/// <summary>
		/// Ctrl+wheel scales the font by 1.1 per step up or 1/1.1 per step down, with the zoom
		/// clamped at 1.0.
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

		protected override void OnShown(EventArgs e)
		{
			base.OnShown (e);
			progressBar.Value = 0;
			_tmRun.Enabled = true;
		}

		public string[] ResultCells
		{
			set
			{
				_arrResultCells = value;
			}
			get
			{
				return _arrResultCells;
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

		public bool VaryIndependent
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

		public Excel.Worksheet Model
		{
			set
			{
				_wksModel = value;
			}
			get
			{
				return _wksModel;
			}
		}

		public double[,] Values
		{
			get
			{
				return _arrValues;
			}
		}

		public int[] Results
		{
			get
			{
				return _arrResults;
			}
		}

		/// <summary>
		/// Writes the report of the finished optimizations to the workbook.
		/// </summary>
		public void DoReport()
		{
			_plot.DoReport();
		}

		/// <summary>
		/// Only raises the flag; the run stops at the next callback into OptEval_Evaluate.
		/// </summary>
		private void btnStop_Click(object sender, System.EventArgs e)
		{
			if (Global.Box("Stop the remaining optimizations?", Global.AppData.Title, MessageBoxButtons.OKCancel,
				MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.OK)
			{
				labelOptimization.ForeColor = System.Drawing.Color.Red;
				labelOptimization.Text = "Stopping.";

				// Set flag to stop opt in callback method
				_bStop = true;
			}
		}

		/// <summary>
		/// Copies the RSE matrix element by element into a managed array.
		/// </summary>
		private void UpdateValues()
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
			_arrResults = _plot.Results;
		}

		private void TmRun_Tick(object sender, System.EventArgs e)
		{
			// Disabled first so the timer cannot tick again while Application.DoEvents runs inside
			// the optimization callbacks.
			_tmRun.Enabled = false;
			this._arrValues = null;
			this._arrResults = null;

			// Every plot setting must be in place before NumOpts is read and Optimize is called.
			_plot.ResultCells		= _arrResultCells;
			_plot.Parameters		= _arrParamCells;
			_plot.MajorAxis			= _nMajorAxis;
			_plot.MinorAxis			= _nMinorAxis;
			_plot.VaryIndependent	= _bVaryIndepend;
			_plot.ParamSensitivity	= _bParamSensitivity;
			_plot.Model			    = _wksModel;
			_plot.OptEvaluator	    = _optEval;

			progressBar.Minimum = 0;
			progressBar.Value = 0;
			progressBar.Maximum = _plot.NumOpts;
			bool bError = false;
			try
			{
				_plot.Optimize();
			}
			catch (Exception err)
			{
				// The form is disabled while the error box is shown so the user cannot interact
				// with it until the box is dismissed.
				this.Enabled = false;
				Global.ShowError (err);
				this.Enabled = true;
				bError = true;
			}

			// Success needs both no exception and an OptValue of zero. Setting DialogResult closes
			// the modal dialog in either branch.
			if ((!bError) && (_plot.OptValue == 0))
			{
				this.UpdateValues();
				this.DialogResult = System.Windows.Forms.DialogResult.OK;
			}
			else
			{
				labelOptimization.ForeColor = System.Drawing.Color.Red;
				labelOptimization.Text = "Error during Optimization.";
				this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			}
		}

		///////////////////////////////////////////////////////////////////////
		// Event subroutine for opt 
		private int OptEval_Evaluate(int nOpt)
		{
			// Returning -1 tells the plot to halt; 0 lets it continue.
			if (_bStop) return -1; // Force Halt

			else
			{
				// Shows nOpt - 1 as the count, as the simulation twin does.
				progressBar.Value = Math.Min(Math.Max(nOpt - 1, 0), progressBar.Maximum);
				labelOptimization.Text = "Running Optimization "+progressBar.Value.ToString() + " of " + progressBar.Maximum.ToString();
				Application.DoEvents();
				return 0;	// Continue
			}
		}

		/// <summary>
		/// Frees the designer components and the plot.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
				_tmRun.Dispose();
				if (_plot != null)
				{
					_plot.Dispose();
					_plot = null;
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
			this.labelOptimization = new System.Windows.Forms.Label();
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
			// labelOptimization
			// 
			this.labelOptimization.AutoSize = true;
			this.labelOptimization.Location = new System.Drawing.Point(14, 34);
			this.labelOptimization.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.labelOptimization.Name = "labelOptimization";
			this.labelOptimization.Size = new System.Drawing.Size(202, 20);
			this.labelOptimization.TabIndex = 2;
			this.labelOptimization.Text = "Running Optimization 1 of .....";
			// 
			// FrmDoMultiOpt
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(576, 228);
			this.Controls.Add(this.labelOptimization);
			this.Controls.Add(this.btnStop);
			this.Controls.Add(this.progressBar);
			this.DoubleBuffered = true;
			this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.MinimumSize = new System.Drawing.Size(598, 284);
			this.Name = "FrmDoMultiOpt";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Multiple Optimizations";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
