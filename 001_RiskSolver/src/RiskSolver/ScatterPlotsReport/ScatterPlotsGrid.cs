/*
 * Defines a BrireVel grid bound to one workbook, plus two cell types that fix their own
 * appearance. Init builds an engine Problem from the workbook, showing any error, and disposes it
 * in every case. HeaderCell and GridCell each own a private visual-properties object. Its getters
 * return fixed colors, borders and centered, non-wrapping text, and its setters ignore
 * assignments, so styling cannot be changed from outside.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using BrireVel;

namespace RiskSolver.ScatterPlotsReport
{
	#region	GridCell
	internal class ScatterPlotsGrid : BrireVel.Grid
	{
		#region	Data Members
		private	Microsoft.Office.Interop.Excel.Workbook	_Workbook;
		#endregion

		#region	Construction
		public ScatterPlotsGrid(Microsoft.Office.Interop.Excel.Workbook wkb)
		{
			_Workbook = wkb;
		}

		public bool Init()
		{
			RiskSolver.RSE.Problem problem = null;
			try
			{
				problem = new RiskSolver.RSE.Problem();
				problem.RSInit(_Workbook);
			}
			catch (Exception x)
			{
				RiskSolver.Global.ShowError(x);
				return false;
			}
			finally
			{
				// The finally block disposes the problem whether RSInit succeeds or throws, after
				// any error has been shown.
				if (problem != null)
					problem.Dispose();
				problem = null;
			}

			return true;
		}
		#endregion

		#region HeaderCell
		internal class HeaderCell : BrireVel.Cell
		{
			private HeaderCellVP _hcvp;

			#region Construction / Destruction
			public HeaderCell()
			{
				// do not drop down
				this.ContextMenuItems = null;
				// The visual-properties object keeps a reference back to the cell so it can read
				// the cell's selection state.
				this._hcvp = new HeaderCellVP(this);
			}
			#endregion	Construction / Destruction

			#region	Header cell visaul properties

			//
			// VisualProperties
			//
			public override CellVisualProperties VisualProperties
			{
				get {return _hcvp;}
				// Assignments are discarded, so every header cell keeps the style built in
				// HeaderCellVP.
				set {}
			}

			//
			// HeaderCellVP
			//
			private class HeaderCellVP : BrireVel.CellVisualProperties
			{
				private HeaderCell			_Cell;
				/// <summary>
				/// One StringFormat per cell is created once and returned on every read; the
				/// constructor centers it both horizontally and vertically.
				/// </summary>
				private System.Drawing.StringFormat _sf = new System.Drawing.StringFormat( System.Drawing.StringFormatFlags.NoFontFallback | System.Drawing.StringFormatFlags.NoWrap );
				private BrireVel.Border	_brDrag = new BrireVel.Border(Color.FromArgb(0,0,255), 2);

				public HeaderCellVP(HeaderCell cell)
				{
					_Cell = cell;
					_sf.Alignment = StringAlignment.Center;
					_sf.LineAlignment = StringAlignment.Center;

				}
				public override Color BackColor
				{
					get { return Color.FromArgb(239,235,222); }
					set {}
				}
				public override Color ForeColor
				{
					get 
					{
						// Selected header cells draw their text in white; the others fall back to
						// the base class fore color.
						if(_Cell.Select)
							return Color.FromArgb(255,255,255);
						else
							return base.ForeColor;
					}
					set {}
				}
				public override BrireVel.Border LeftBorder
				{
					// Each border getter builds a new one-pixel Border on every read, unlike
					// GridCellVP, which shares one static instance.
					get 
					{	return new BrireVel.Border(Color.FromArgb(126,125,104), 1);}
					set {}
				}
				public override BrireVel.Border RightBorder
				{
					get {return new BrireVel.Border(Color.FromArgb(126,125,104), 1);}
					set {}
				}
				public override BrireVel.Border TopBorder
				{
					get {return new BrireVel.Border(Color.FromArgb(126,125,104), 1);}
					set {}
				}
				public override BrireVel.Border BottomBorder
				{
					get {return new BrireVel.Border(Color.FromArgb(126,125,104), 1);}
					set {}
				}
				public override ContentAlignment TextAlignment
				{
					get {return ContentAlignment.MiddleCenter;}
					set {}
				}
				public override bool MouseDragResize
				{
					// Header cells always report MouseDragResize as true, while grid cells keep
					// the base value.
					get { return true; }
					set {}
				}
				public override StringFormat StringFormat
				{
					get { return this._sf; }
					set {}
				}
			}
			#endregion
		}
		#endregion

		#region GridCell
		internal class GridCell : BrireVel.Cell
		{
			private GridCellVP _vp;

			#region Construction / Destruction
			public GridCell()
			{
				this._vp = new GridCellVP(this);
			}
			#endregion	Construction / Destruction

			#region	Grid cell visaul properties

			//
			// GridCellVP
			//
			private class GridCellVP : BrireVel.CellVisualProperties
			{
				private GridCell			_cell;
				private StringFormat	_sf = new System.Drawing.StringFormat( System.Drawing.StringFormatFlags.NoFontFallback | System.Drawing.StringFormatFlags.NoWrap );
				private static readonly Color	_crDefRowColSel	= Color.FromArgb(182, 202, 234);
				private static readonly Color	_crDefRowCol	= Color.White;
				/// <summary>
				/// This border is static, so all grid cells share one instance drawn in the system
				/// ControlDark color.
				/// </summary>
				private static Border			_border			= new Border(Color.FromKnownColor(KnownColor.ControlDark), 1);
				public GridCellVP(GridCell cell)
				{
					_cell = cell;
					_sf.Alignment = StringAlignment.Center;
					_sf.LineAlignment = StringAlignment.Center;
				}
				public override Color BackColor
				{
					get { return Color.White; }
					set {}
				}
				public override BrireVel.Border LeftBorder
				{
					get {return _border;}
					set {}
				}
				public override BrireVel.Border RightBorder
				{
					get {return _border;}
					set {}
				}
				public override BrireVel.Border TopBorder
				{
					get {return _border;}
					set {}
				}
				public override BrireVel.Border BottomBorder
				{
					get {return _border;}
					set {}
				}
				public override ContentAlignment TextAlignment
				{
					get {return ContentAlignment.MiddleCenter;}
					set {}
				}
				public override BrireVel.EditableMode EditableMode
				{
					// Grid cells always report the Readonly editable mode, whatever is assigned.
					get{return BrireVel.EditableMode.Readonly;}
					set {}
				}				

				public override StringFormat StringFormat
				{
					get { return this._sf; }
					set {}
				}
			}		
			#endregion Grid cell visaul properties
		}
		#endregion	GridCell
	}
	#endregion GridCell
}
