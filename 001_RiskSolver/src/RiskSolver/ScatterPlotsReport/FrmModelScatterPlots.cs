/*
 * Shows one scatter-plot window per workbook, with a ScatterPlotsGrid inside a HeaderScroller that
 * fills the form. A static list tracks the open windows. The workbook constructor adds the form
 * and OnClosed removes it, so Find and Create can reuse an open window instead of opening a second
 * one. Ctrl plus the mouse wheel scales the form font.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;

namespace RiskSolver.ScatterPlotsReport
{
	internal partial class FrmModelScatterPlots : Form
	{
		#region Data Members

		private ScatterPlotsGrid _Grid;
		private Workbook		 _Workbook;
		private BrireVel.HeaderScroller _header;
		private double _zoomFactor = 1;

		#endregion

		#region	Constructors

		public FrmModelScatterPlots()
		{
			InitializeComponent();

			this.HScroll = false;
			this.VScroll = false;
			MouseWheel += Form_MouseWheel;
		}

		private void Form_MouseWheel(object sender, MouseEventArgs e)
		{
			if (ModifierKeys == Keys.Control)
			{
				// Each notch multiplies the zoom by 1.1 or divides it by 1.1, and the zoom never
				// drops below 1. From 1, scrolling up gives 1.1 and enlarges the font by 1.1,
				// while scrolling down clamps back to 1 and leaves the font unchanged.
				float scale = (e.Delta > 0) ? 1.1f : 1/1.1f;
				double oldZoom = _zoomFactor;
				_zoomFactor *= scale;
				_zoomFactor = Math.Max(1, _zoomFactor);
				if (_zoomFactor != oldZoom)
				{
					Font = new Font(Font.FontFamily, (float)(Font.Size * _zoomFactor / oldZoom), Font.Style);
				}
			}
		}

		public FrmModelScatterPlots(Workbook wkb) : this()
		{
			// Registering here ties the form to the lookup used by Find; the parameterless
			// constructor does not register.
			_Dialogs.Add(this);
			_Workbook = wkb;
			//
			// Create the _header container
			//
			_header = new BrireVel.HeaderScroller();
			this._Grid = new RiskSolver.ScatterPlotsReport.ScatterPlotsGrid(_Workbook);
			this._Grid.BackColor = System.Drawing.Color.White;
			this._Grid.CellsContainerCursor = System.Windows.Forms.Cursors.Default;
			this._Grid.CellsContainerToolTipText = "";
			this._Grid.EnableMultiSelection = true;
			this._Grid.GridContextMenu = BrireVel.GridContextMenu.StddGm;
			this._Grid.Location = new System.Drawing.Point(0, 0);
			this._Grid.Name = "_Grid";
			this._Grid.PlainRectSelection = false;
			this._Grid.SelectionMode = BrireVel.GridSelectionMode.MultipleRange;
			this._Grid.Size = new System.Drawing.Size(360, 309);
			this._Grid.TabIndex = 0;
			this._Grid.ToolTipActive = true;

			this._header.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right;
			this._header.Location = new System.Drawing.Point(8, 40);
			this._header.Name = "headerContainer1";
			this._header.Size = new System.Drawing.Size(600, 537);
			this._header.TabIndex = 1;
			this._header.BackColor = Color.White;
			this._header.Dock = DockStyle.Fill;
			// The grid is placed inside the header container rather than on the form, and the
			// container is docked to fill the client area.
			this._header.AddControl(this._Grid, new System.Drawing.Point(0, 0));

			this.Controls.Add(_header);
		}
		//
		// OnClosed
		//
		protected override void OnClosed(EventArgs e)
		{
			for (int i=_Dialogs.Count-1; i>=0; i--)
			{
				if (_Dialogs[i] == this)
				{
					_Dialogs.RemoveAt(i);
					break;
				}
			}
			base.OnClosed(e);
		}
		//
		// Workbook
		//
		public Workbook Workbook
		{
			get {return _Workbook;}
		}
		//
		// Find
		//
		static internal FrmModelScatterPlots Find(Workbook wkb)
		{
			string wkbName = wkb.Name;
			// Windows are matched by workbook name rather than by the COM object, searching from
			// the most recently opened.
			for (int i=_Dialogs.Count-1; i>=0; i--)
			{
				if(_Dialogs[i].Workbook.Name == wkbName)
					return _Dialogs[i];
			}
			return null;
		}
		//
		// Create
		//
		static internal FrmModelScatterPlots Create(Workbook wkb)
		{
			FrmModelScatterPlots f = Find(wkb);
			// An existing window is restored if minimized and brought forward instead of a new one
			// being made; a new window is shown owned by the Excel main window.
			if(f!=null)
			{
				if (f.WindowState == FormWindowState.Minimized)
				{
					f.WindowState = FormWindowState.Normal;
				}
				f.Activate();
				return f;
			}
			f = new FrmModelScatterPlots(wkb);
			f.Show(Global.ExcelMainWindow);
			f.Activate();
			return f;
		}
		#endregion

		#region	Overrides
		private static List<FrmModelScatterPlots>		_Dialogs = new List<FrmModelScatterPlots>();
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components = null;

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// FrmModelScatterPlots
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(784, 562);
			this.Name = "FrmModelScatterPlots";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Scatter Plots";
			this.ResumeLayout(false);
		}

		#endregion
	}
}
