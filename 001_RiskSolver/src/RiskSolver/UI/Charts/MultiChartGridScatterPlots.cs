/*
 * Fills a scatter-plot grid with the trial values of uncertain model cells. Init opens a
 * RiskSolver.RSE.Problem on the workbook and picks either its uncertain variables or its uncertain
 * functions for the rows, then again for the columns. It adds one grid row or column per cell,
 * each tagged with a CellAddInfo that holds that cell's trials and its external address, so every
 * row and column carries its own data after the model is closed. A range of more than one cell is
 * grouped under a topic named for the whole range. The Problem lives only while Init runs and is
 * disposed in every case.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RiskSolver.RSE;

using RiskSolver.UI.Charts;

namespace RiskSolver.UI.Charts
{
    internal class MultiChartGridScatterPlots : MultiChartGridControl
    {
        private Microsoft.Office.Interop.Excel.Workbook _Workbook;
        /// <summary>
        /// The defaults match the one-argument Init: functions down the rows, variables across the
        /// columns. Every Init call overwrites both before any model work, so RowsType and ColsType
        /// report the requested layout even if building fails.
        /// </summary>
        private ScatterPlots _nRowsType = ScatterPlots.Fcns, _nColsType = ScatterPlots.Vars;
        /// <summary>
        /// Passed as the size argument to every Rows.Add call; DefaultWidth plays the same role for
        /// Columns.Add.
        /// </summary>
        private const int DefaultHeight = 50;
        private const int DefaultWidth = 50;
        private System.ComponentModel.IContainer components = null;

        public MultiChartGridScatterPlots()
        { this.InitializeComponent(); }

        /// <summary>
        /// Shorthand for functions as rows and variables as columns.
        /// </summary>
        public bool Init(Microsoft.Office.Interop.Excel.Workbook _Workbook) { return Init(_Workbook, ScatterPlots.Fcns, ScatterPlots.Vars); }
        /// <summary>
        /// Builds the grid in two passes, rows first and then columns, and each pass chooses
        /// variables or functions by its type argument. Any ScatterPlots value other than Vars
        /// selects functions. The calls add to whatever rows and columns the grid already holds.
        /// The result is always true: an exception is only reported through Global.ShowError, and
        /// rows or columns added before it stay in the grid.
        /// </summary>
        public bool Init(Microsoft.Office.Interop.Excel.Workbook workbook, ScatterPlots nRowsType, ScatterPlots nColsType)
        {
            this._Workbook = workbook;
            this._nRowsType = nRowsType;
            this._nColsType = nColsType;
            RiskSolver.RSE.Problem problem = null;

            try
            {
                problem = new RiskSolver.RSE.Problem();
                problem.RSInit(this._Workbook);

                if (nRowsType == ScatterPlots.Vars)
                {
                    for (int ind = problem.Variables.Count, i = 0; i < ind; i++)
                    {
                        RiskSolver.RSE.Variable v = problem.Variables[i];
                        // A variable that is not uncertain is skipped, so it gets no row.
                        if (v.VariableType == Variable_Type.Uncertain)
                        {
                            MultiChartGridControl.RowTopicsCollection.RowTopic topic = null;
                            string strCell = v.Name;
                            int nSize = v.Size;

                            // A single cell gets no topic, so its row is added with a null topic.
                            // A three-cell range gets one topic, tagged with the name from v.Name,
                            // and three rows under it.
                            if (nSize > 1)
                            {
                                topic = RowTopics.Add(Global.ResourceLocator.GetRangeName(strCell));
                                topic.Tag = strCell;
                            }

                            Microsoft.Office.Interop.Excel.Range range = (Microsoft.Office.Interop.Excel.Range)Global.Application.Range[strCell];
                            // Row j of AllTrials holds the trials of the j-th cell of the range,
                            // one column per trial.
                            RiskSolver.RSE.DoubleMatrix trials = v.AllTrials;
                            for (int j = 0; j < nSize; j++)
                            {
                                // Excel range indexing is one-based, hence j + 1. The address is
                                // absolute, in A1 style and external, so it includes the workbook
                                // and sheet.
                                string strAddress = ((Microsoft.Office.Interop.Excel.Range)range[j + 1]).Address[true, true, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1,
                                    true];
                                // The trials are copied into a plain array, so the tag no longer
                                // refers to a DoubleMatrix taken from a Problem that is disposed
                                // when Init ends. A 3-cell range with 1000 trials yields three
                                // rows, each tagged with a 1000-element array.
                                double[] arrTrials = new double[trials.Columns];
                                for (int l = arrTrials.Length - 1; l >= 0; --l)
                                    arrTrials[l] = trials[j, l];
                                Rows.Add(Global.ResourceLocator.GetRangeName(strAddress), DefaultHeight, topic).Tag = new CellAddInfo(arrTrials, strAddress);
                            }
                        }
                    }
                }
                else
                {
                    for (int ind = problem.Functions.Count, i = 0; i < ind; i++)
                    {
                        RiskSolver.RSE.Function f = problem.Functions[i];
                        if (f.FunctionType == Function_Type.Uncertain)
                        {
                            MultiChartGridControl.RowTopicsCollection.RowTopic topic = null;
                            string strCell = f.Name;
                            int nSize = f.Size;

                            if (nSize > 1)
                            {
                                topic = RowTopics.Add(Global.ResourceLocator.GetRangeName(strCell));
                                topic.Tag = strCell;
                            }

                            Microsoft.Office.Interop.Excel.Range range = (Microsoft.Office.Interop.Excel.Range)Global.Application.Range[strCell];
                            RiskSolver.RSE.DoubleMatrix trials = f.AllTrials;
                            for (int j = 0; j < nSize; j++)
                            {
                                string strAddress = ((Microsoft.Office.Interop.Excel.Range)range[j + 1]).Address[true, true, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1,
                                    true];
                                double[] arrTrials = new double[trials.Columns];
                                for (int l = arrTrials.Length - 1; l >= 0; --l)
                                    arrTrials[l] = trials[j, l];
                                Rows.Add(Global.ResourceLocator.GetRangeName(strAddress), DefaultHeight, topic).Tag = new CellAddInfo(arrTrials, strAddress);
                            }
                        }
                    }
                }
                // Column pass: the same per-cell steps as the row pass, but it adds to Columns and
                // ColumnTopics with DefaultWidth.
                if (nColsType == ScatterPlots.Vars)
                {
                    for (int ind = problem.Variables.Count, i = 0; i < ind; i++)
                    {
                        RiskSolver.RSE.Variable v = problem.Variables[i];
                        if (v.VariableType == Variable_Type.Uncertain)
                        {
                            MultiChartGridControl.ColumnTopicsCollection.ColumnTopic topic = null;
                            string strCell = v.Name;
                            int nSize = v.Size;

                            if (nSize > 1)
                            {
                                topic = ColumnTopics.Add(Global.ResourceLocator.GetRangeName(strCell));
                                topic.Tag = strCell;
                            }

                            Microsoft.Office.Interop.Excel.Range range = (Microsoft.Office.Interop.Excel.Range)Global.Application.Range[strCell];
                            RiskSolver.RSE.DoubleMatrix trials = v.AllTrials;
                            for (int j = 0; j < nSize; j++)
                            {
                                string strAddress = ((Microsoft.Office.Interop.Excel.Range)range[j + 1]).Address[true, true, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1,
                                    true];
                                double[] arrTrials = new double[trials.Columns];
                                for (int l = arrTrials.Length - 1; l >= 0; --l)
                                    arrTrials[l] = trials[j, l];
                                Columns.Add(Global.ResourceLocator.GetRangeName(strAddress), DefaultWidth, topic).Tag = new CellAddInfo(arrTrials, strAddress);
                            }
                        }
                    }
                }
                else
                {
                    for (int ind = problem.Functions.Count, i = 0; i < ind; i++)
                    {
                        RiskSolver.RSE.Function f = problem.Functions[i];
                        if (f.FunctionType == Function_Type.Uncertain)
                        {
                            MultiChartGridControl.ColumnTopicsCollection.ColumnTopic topic = null;
                            string strCell = f.Name;
                            int nSize = f.Size;

                            if (nSize > 1)
                            {
                                topic = ColumnTopics.Add(Global.ResourceLocator.GetRangeName(strCell));
                                topic.Tag = strCell;
                            }

                            Microsoft.Office.Interop.Excel.Range range = (Microsoft.Office.Interop.Excel.Range)Global.Application.Range[strCell];
                            RiskSolver.RSE.DoubleMatrix trials = f.AllTrials;
                            for (int j = 0; j < nSize; j++)
                            {
                                string strAddress = ((Microsoft.Office.Interop.Excel.Range)range[j + 1]).Address[true, true, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1,
                                    true];

                                double[] arrTrials = new double[trials.Columns];
                                for (int l = arrTrials.Length - 1; l >= 0; --l)
                                    arrTrials[l] = trials[j, l];

                                Columns.Add(Global.ResourceLocator.GetRangeName(strAddress), DefaultWidth, topic).Tag = new CellAddInfo(arrTrials, strAddress);
                            }
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                // Errors from opening the model or reading a range are shown to the user, not
                // rethrown, so callers never see them.
                Global.ShowError(exc);
            }
            finally
            {
                // The Problem is released whether or not building succeeded; the null check covers
                // a failure inside its constructor.
                if (problem != null)
                    problem.Dispose();
                problem = null;
            }
            return true;
        }

        /// <summary>
        /// Tag payload for one grid row or column: the trial values of one cell and its external
        /// address, both fixed at construction.
        /// </summary>
        private class CellAddInfo
        {
            private double[] _arrTrials;
            private string _strAddress;

            public CellAddInfo(double[] arrTrials, string strAddress) { this._arrTrials = arrTrials; this._strAddress = strAddress; }

            public double[] Trials { get { return this._arrTrials; } }
            public string Address { get { return this._strAddress; } }
        }

        public Microsoft.Office.Interop.Excel.Workbook Workbook { get { return this._Workbook; } }
        public ScatterPlots RowsType { get { return this._nRowsType; } }
        public ScatterPlots ColsType { get { return this._nColsType; } }

        /// <summary>
        /// Disposes the designer container, then lets the base control release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: creates the container that Dispose releases and scales the control by
        /// font.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
    }
}
