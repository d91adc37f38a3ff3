/*
 * Abstract base for a grid cell whose value, formatter, editor, visuals, tooltip and embedded
 * control are virtual properties; the defaults here are fixed (getters return constants, setters
 * throw), so subclasses that store data override them. Writes to Value go through FullSetValue:
 * the formatter converts the value, the validating hooks run, and only if nothing cancels is the
 * value stored, the validated hooks raised and the cell refreshed. Mouse and key input from the
 * grid arrives through the Invoke methods, which call the protected On hooks first and then may
 * start editing according to VisualProperties.EditableMode. Drag-resize state lives in fields on
 * Grid, so DoDrag_MouseDown must come before DoDrag_MouseMove, and DoDrag_MouseUp or
 * DoDrag_MouseLeave clears it. A subclass swapping its embedded control must call
 * PreSetCellControl before and PostSetCellControl after the swap.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace BrireVel
{
	public abstract class CellAbstract : CellHash, IDisposable
	{
		/// <summary>
		/// Backing field for OwnerDrawn; protected internal so subclasses and this assembly can set
		/// it directly.
		/// </summary>
		protected internal bool _bOwnerDrawn = false;

		/// <summary>
		/// Subclasses return their stored value here; the Value getter replaces any result the
		/// formatter counts as an internal null with its InternalNullValue.
		/// </summary>
		protected abstract object GetValue();

		public CellAbstract()
			: this((string)null)
		{
		}

		public CellAbstract(string p_Value) : this(p_Value, typeof(string), null)
		{
		}

		public CellAbstract(Type type) : this(null, type, null)
		{
		}

		public CellAbstract(object p_Value, Type type) : this(p_Value, type, null)
		{
		}

		public CellAbstract(object p_Value, Type type, CellVisualProperties visualProperties) 
			: this((object) p_Value, CellFormatterBase.FormatterFor(type), visualProperties)
		{
		}

		public CellAbstract(CellFormatterBase p_Formatter)
			: this(null, p_Formatter, null)
		{
		}

		public CellAbstract(object p_Value, CellFormatterBase p_Formatter)
			: this(p_Value, p_Formatter, null)
		{
		}

		/// <summary>
		/// Each argument is applied only when non-null, so null keeps the defaults. The formatter
		/// is set first so that the Value setter converts and validates with it. On this base class
		/// the formatter and visuals setters throw unless a subclass overrides them.
		/// </summary>
		public CellAbstract(object p_Value, CellFormatterBase p_Formatter, CellVisualProperties p_VisualProperties)
		{
			if (p_Formatter != null)
			{
				this.CellFormatter = p_Formatter;
			}
			if (p_VisualProperties != null)
			{
				this.VisualProperties = p_VisualProperties;
			}
			if (p_Value != null)
			{
				this.Value = p_Value;
			}
		}


		public override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Base cells always span exactly one row, and the setter throws; the SpanSize setter goes
		/// through this setter.
		/// </summary>
		public virtual int RowSpan
		{
			get
			{
				return 1;
			}
			set
			{
				throw new System.Exception("RowSpan value cannot be set.");
			}
		}

		public virtual int ColSpan
		{
			get
			{
				return 1;
			}
			set
			{
				throw new System.Exception("ColSpan value cannot be set.");
			}
		}

		/// <summary>
		/// Width maps to ColSpan and Height maps to RowSpan.
		/// </summary>
		public Size SpanSize
		{
			get
			{
				return new Size(ColSpan, RowSpan);
			}
			set
			{
				ColSpan = value.Width;
				RowSpan = value.Height;
			}
		}

		/// <summary>
		/// Location is Position; size is ColSpan by RowSpan, so a cell spanning 2 columns and 1 row
		/// gives a 2 by 1 rectangle at Position.
		/// </summary>
		public Rectangle PosSize
		{
			get
			{
				return new Rectangle(Position, SpanSize);
			}
		}

		/// <summary>
		/// Validate span variables
		/// </summary>
		[Browsable(false)]
		protected void ValidateSpanVariables(int nColSpan, int nRowSpan)
		{
			// Rejects non-positive spans, and spans whose last row or column reaches the grid
			// count; for example Row 8 with nRowSpan 3 in a 10-row grid gives 8 + 2 = 10 >= 10 and
			// throws.
			if (nColSpan <= 0 || nRowSpan <= 0)
				throw new System.Exception("Invalid row span or col span value");
			else if (this.Row + (nRowSpan - 1) >= Grid.Rows.Count ||
				this.Col + (nColSpan - 1) >= Grid.Columns.Count)
				throw new System.Exception("Column size exceeds grid dimensions");
			// Every spanned slot except the cell itself must be null. The first row starts one
			// column right of Col and later rows start at Col, so Col 2, ColSpan 3, RowSpan 2
			// checks columns 3 and 4, then 2, 3 and 4.
			int nStCol = this.Col + 1, nEndCol = this.Col + nColSpan;
			for (int row = this.Row, nEndRow = this.Row + nRowSpan; row < nEndRow; ++row)
			{
				for (int col = nStCol; col < nEndCol; ++col)
				{
					if (Grid[row, col] != null)
						throw new System.Exception("Non null cell in spanned area of current cell");
				}
				nStCol = this.Col;
			}
		}

#region Value

		public object Value
		{
			get
			{
				object result = GetValue();
				return (CellFormatter.IsInternalNull(result)) ? CellFormatter.InternalNullValue : result;
			}
			set
			{
				FullSetValue(value, false);
			}
		}

		/// <summary>
		/// With userValue true the user hooks also run. Any validating handler can set Cancel, and
		/// then nothing is stored, raised or repainted.
		/// </summary>
		public void FullSetValue(object valu, bool userValue)
		{
			CellFormatterBase formatter = this.CellFormatter;
			object unValu = formatter.ValueToSet(valu);
			// The event carries the converted new value and the current Value, read before
			// SetValue, so handlers can compare old and new.
			ValidateEventArgs ev = new ValidateEventArgs(unValu, Value);
			formatter.OnValidating(this, ev);
			OnValidating(ev);
			if (userValue)
				OnUserValidating(ev);
			if (!ev.Cancel)
			{
				SetValue(unValu);
				formatter.OnValidated(this, ev);
				OnValidated(ev);
				if (userValue)
					OnUserValidated(ev);

				// The embedded control receives the value as passed in, not the ValueToSet result;
				// cells without a control are repainted instead.
				if (CellControl != null)
					CellControl.CellValue = valu;
				else
					Invalidate();
			}
		}

		public void SetUserValue(object valu)
		{
			FullSetValue(valu, true);
		}

		/// <summary>
		/// The base throws, so a cell that accepts values must override this. PokeValue calls it
		/// directly and skips conversion, every validation hook and the repaint.
		/// </summary>
		protected virtual void SetValue(object newValue)
		{
			throw new System.Exception("Cell value cannot be set.");
		}

		public void PokeValue(object NewValue)
		{
			SetValue(NewValue);
		}

		/// <summary>
		/// Hook for subclasses that runs before any value is stored; the base only writes trace
		/// lines.
		/// </summary>
		protected virtual void OnValidating(ValidateEventArgs ev)
		{
			if (EnableTrace)
				Trace.WriteLine(">OnValidating " + this + ev);

			if (EnableTrace)
				Trace.WriteLine("<OnValidating " + this + ev);
		}

		protected virtual void OnValidated(ValidateEventArgs ev)
		{
			if (EnableTrace)
				Trace.WriteLine(">OnValidated" + this + ev);

			if (EnableTrace)
				Trace.WriteLine("<OnValidated" + this + ev);
		}

		protected virtual void OnUserValidating(ValidateEventArgs ev)
		{
		}

		protected virtual void OnUserValidated(ValidateEventArgs ev)
		{
		}

		public virtual void TakeValueFromCell(CellAbstract cell)
		{

		}

		public virtual object Tag
		{
			get
			{
				return null;
			}
			set
			{
				throw new System.Exception("No Tag for this Cell type.");
			}
		}
#endregion

#region DisplayText
		/// <summary>
		/// Formats the current Value through the formatter's DisplayString.
		/// </summary>
		public virtual string DisplayText
		{
			get
			{
				return CellFormatter.DisplayString(Value);
			}
		}
#endregion

#region CellFormatter & CellEditor

		[Browsable(false)]
		public virtual CellFormatterBase CellFormatter
		{
			get
			{
				return CellFormatterBase.FormatterFor(typeof(string));
			}
			set
			{
				if (!((object)value).Equals(this.CellFormatter))
					throw new System.Exception("Cannot Set Formatter for this cell.");
			}
		}

		public virtual CellEditorBase CellEditor
		{
			get
			{
				return null;
			}
			set
			{
				throw new System.Exception("Cannot Set Editor for this cell.");
			}
		}

		/// <summary>
		/// Picks the editor that matches the formatter; on this base class the CellEditor setter
		/// throws.
		/// </summary>
		public void SetDefaultCellEditor()
		{
			CellEditor = CellEditorBase.DefaultCellEditorForType(CellFormatter);
		}

		/// <summary>
		/// Does nothing without an editor. If the grid's active editor already belongs to this
		/// cell, it is only refocused. Any other active editor is ended without cancelling, and if
		/// that fails no edit starts. Value seeds the new editor: null from StartEdit(), or a typed
		/// character from InvokeKeyPress.
		/// </summary>
		public void StartEdit(object Value)
		{
			if (CellEditor != null)
			{
				BrireVel.ActiveEditors.ActiveEditorBase activeEditor = Grid.ActiveEditor;
				if (activeEditor != null)
				{
					if (activeEditor.Cell == this)
					{
						activeEditor.InnerControl.Focus();
						return;
					}
					else if (!activeEditor.EndEdit(false))
						return;
				}
				CellEditor.NewActiveCellEditor().StartEdit(this, Value);
			}
		}

		public void StartEdit()
		{
			StartEdit(null);
		}

		/// <summary>
		/// Returns true at once when this cell is not the one being edited; otherwise the result of
		/// the active editor's EndEdit.
		/// </summary>
		public bool EndEdit(bool bCancel)
		{
			return (Grid.EditedCellPosition != Position) || Grid.ActiveEditor.EndEdit(bCancel);
		}

		public bool IsEditing
		{
			get
			{
				return Grid.EditedCellPosition == Position;
			}
		}
#endregion

#region Painting
		/// <summary>
		/// The grid computes the rectangle with both spans, so merged cells cover their whole area;
		/// a cell outside any grid gets an empty rectangle.
		/// </summary>
		public Rectangle DisplayRectangle
		{
			get
			{
				if (Grid != null)
					return Grid.GetCellDisplayRectangle(Row, Col, RowSpan, ColSpan);
				else
					return new Rectangle(0, 0, 0, 0);
			}
		}

		/// <summary>
		/// Internal entry points like this one let the grid reach the protected virtual hooks.
		/// </summary>
		internal void Cell_Paint(PaintEventArgsEx e)
		{
			OnPaint(e);
		}

		protected internal virtual void OnPaintBackground(PaintEventArgsEx e, Rectangle rcDisplay, System.Drawing.Brush brBk)
		{
			e.Graphics.FillRectangle(brBk, rcDisplay);
		}

		internal void Cell_PaintBackground(PaintEventArgsEx e, Rectangle rcDisplay, System.Drawing.Brush brBk)
		{
			OnPaintBackground(e, rcDisplay, brBk);
		}

		public virtual bool OwnerDrawn
		{ 
			get
			{
				return _bOwnerDrawn;
			}
			set
			{
				_bOwnerDrawn = value;
			}
		}

		protected virtual void OnOwnerDraw(PaintEventArgsEx e, Rectangle rcDisplay, System.Drawing.Color crText, Font font)
		{
		}

		internal void On_OwnerDraw(PaintEventArgsEx e, Rectangle rcDisplay,
			System.Drawing.Color crText, Font font)
		{
			OnOwnerDraw(e, rcDisplay, crText, font);
		}


		/// <summary>
		/// While painting on screen, an edited cell or a cell with an embedded control moves that
		/// control onto its display rectangle on every paint. When printing, a cell with a control
		/// prints the control at that location in place of normal painting. Throws if
		/// VisualProperties is null.
		/// </summary>
		protected virtual void OnPaint(PaintEventArgsEx e)
		{
			if (Grid == null)
				return;
			if (Grid.EditedCellPosition == Position || CellControl != null)
			{
				if (!e.InPrinting)
					CalculateControlSizePosition();
				else if (CellControl != null)
				{
					Printing.API.PrintControl(e.Graphics, (Control) CellControl, DisplayRectangle.Location);
					return;
				}
			}

			if (VisualProperties == null)
				throw new System.ApplicationException(
					"VisualProperties of " + this + " are null.");

			VisualProperties.PaintCell(Position, Grid, e);
		}

		/// <summary>
		/// Draws val.ToString(), so a null val throws a NullReferenceException.
		/// </summary>
		public Size DefaultDraw(PaintEventArgsEx e, Rectangle rcDisplay, object val, System.Drawing.Color crText, Font font)
		{
			return VisualProperties.PaintImageAndText(e, rcDisplay,
				val.ToString(), crText, font, false);
		}

		[Browsable(false)]
		public virtual CellVisualProperties VisualProperties
		{
			get
			{
				return CellVisualProperties.Default;
			}
			set
			{
				throw new System.Exception("Cannot Set Visual Properties for this cell.");
			}
		}

		/// <summary>
		/// The font comes from VisualProperties, then the grid, then a default sans-serif font. An
		/// image can only enlarge the measured size. Each dimension then gets both border widths
		/// plus 2: text measured 40 by 13 with 1-pixel borders gives 44 by 17. ToSize truncates
		/// fractions.
		/// </summary>
		public virtual Size GetRequiredSize(System.Drawing.Graphics g)
		{
			CellVisualProperties visProps = VisualProperties;
			Font theFont = visProps.Font;
			if (theFont == null)
				if (Grid == null)
					theFont = new Font(FontFamily.GenericSansSerif, 8.25f);
				else
					theFont = Grid.Font;
			
			SizeF result;
			if(DisplayText != null)
				result = g.MeasureString(DisplayText, theFont);
			else
				result = new SizeF(2,2);

			if (visProps.Image != null)
			{
				if (visProps.Image.Height > result.Height)
					result.Height = visProps.Image.Height;
				if (visProps.Image.Width > result.Width)
					result.Width = visProps.Image.Width;
			}

			result.Width += visProps.LeftBorder.Width + visProps.RightBorder.Width + 2;
			result.Height += visProps.TopBorder.Width + visProps.BottomBorder.Width + 2;

			return result.ToSize();
		}

		public virtual string ToolTipText
		{
			get
			{
				return null;
			}
			set
			{
				throw new System.Exception("Cannot Set ToolTipText property for this cell.");
			}
		}

#endregion

#region cell Logic
		protected virtual void OnSelectionChange(EventArgs ev)
		{
			if (Grid != null)
				Grid.Cell_SelectionChange(this, ev);
		}

		/// <summary>
		/// The setter acts only on a change: it updates the grid selection, raises the selection
		/// change and repaints.
		/// </summary>
		public bool Select
		{
			get
			{
				return Grid.Selection.Contains(Position);
			}
			set
			{
				if (Select != value)
				{
					Grid.Selection.SetSelected(Position, value);
					OnSelectionChange(System.EventArgs.Empty);
					Invalidate();
				}
			}
		}

		public bool Focused
		{
			get
			{
				return Grid.IsFocused(this);
			}
		}

		public bool Focus()
		{
			return Grid.SetFocusCell(Position);
		}

		/// <summary>
		/// Returns true if the cell is not focused; otherwise asks the grid to move focus to
		/// NullPosition and returns that result.
		/// </summary>
		public bool Unfocus()
		{
			return (!Focused || Grid.SetFocusCell(CellHash.NullPosition));
		}

		/// <summary>
		/// The grid is told before the cell's own OnEnter. An embedded control is focused only if
		/// bFocusControl is set and it does not already have focus. Always returns true.
		/// </summary>
		internal bool InnerEnterFocus(Point ptCellOther, bool bFocusControl)
		{
			Grid.OnCellEnter(this, System.EventArgs.Empty);
			OnEnter(new CellFocusEventArgs(ptCellOther));

			if (CellControl != null)
			{
				if (!CellControl.Control.Focused & bFocusControl)
					CellControl.Control.Focus();
			}
			else
				Invalidate();
			return true;
		}

		/// <summary>
		/// Unless bKeepEditor is set, a pending edit is committed first; if that fails the method
		/// returns false and no leave notifications are raised.
		/// </summary>
		internal bool InnerLeaveFocus(bool bKeepEditor, Point ptCellOther)
		{
			if (!bKeepEditor && !EndEdit(false))
				return false;
			if (Grid != null)
			{
				Grid.OnCellLeave(this, System.EventArgs.Empty);
				OnLeave(new CellFocusEventArgs(ptCellOther));

				if (CellControl == null)
					Invalidate();
			}
			return true;
		}

		protected virtual void OnEnter(CellFocusEventArgs ev)
		{
			if (EnableTrace)
				Trace.WriteLine(">OnEnter " + this + ev);

			if (EnableTrace)
				Trace.WriteLine("<OnEnter " + this + ev);
		}

		protected virtual void OnLeave(CellFocusEventArgs ev)
		{
			if (EnableTrace)
				Trace.WriteLine(">OnLeave " + this + ev);

			if (EnableTrace)
				Trace.WriteLine("<OnLeave " + this + ev);
		}

		/// <summary>
		/// The grid invalidates the display rectangle, then the OnInvalidated hook runs with the
		/// same args.
		/// </summary>
		public virtual void Invalidate()
		{
			if (Grid == null)
				return;
			InvalidateEventArgs ev = new InvalidateEventArgs(DisplayRectangle);
			Grid.InvalidateCell(this, ev);
			OnInvalidated(ev);
		}

		
		protected virtual void OnInvalidated(InvalidateEventArgs ev)
		{
		}

		/// <summary>
		/// Event handler that repaints the cell; subclasses can attach it to border change events.
		/// </summary>
		protected void Border_Change(Object sender, System.EventArgs e)
		{
			Invalidate();
		}

		public virtual void RaiseContextMenuPopUp(EventArgs e)
		{
		}
		
		/// <summary>
		/// These overrides keep the embedded control registered with the grid exactly while the
		/// cell belongs to it.
		/// </summary>
		protected override void OnAddToGrid(EventArgs e)
		{
			if (CellControl != null)
				AddControlToGrid();
		}

		protected override void OnRemoveFromGrid(EventArgs e)
		{
			if (CellControl != null)
				RemoveControlFromGrid();
		}


		/// <summary>
		/// Records the pre-click focus cell before anything changes, so InvokeMouseUp can tell
		/// whether the cell was already focused. A left click always focuses the cell; other
		/// buttons focus it only when it is unselected, so a right click inside a selection keeps
		/// the selection.
		/// </summary>
		public virtual void InvokeMouseDown(MouseEventArgs e)
		{
			Grid.SetPreMouseDownFocusCell();
			if (!Select || e.Button == MouseButtons.Left)
				Grid.SetFocusCell(Position);
			OnMouseDown(e);
		}

		protected virtual void OnMouseDown(MouseEventArgs e)
		{
		}

		public virtual void InvokeMouseUp(MouseEventArgs e)
		{
			OnMouseUp(e);
			// Starts editing only on a click over a cell that was already focused before the mouse
			// went down, with an editor, exactly one selected cell and the
			// SingleClickOverFocusedCell flag.
			if (Focused && Grid.PreMouseDownFocusCellPos == Position &&
				CellEditor != null && Grid.Selection.Count == 1 &&
				((VisualProperties.EditableMode & EditableMode.SingleClickOverFocusedCell)
				!= EditableMode.None))
			{
				StartEdit();
			}
		}

		protected virtual void OnMouseUp(MouseEventArgs e)
		{
		}

		public virtual void InvokeMouseMove(MouseEventArgs e)
		{
		}

		/// <summary>
		/// The container's cursor and tooltip are saved in Grid fields before being replaced, and
		/// only when the cell defines a cursor or a non-empty tooltip.
		/// </summary>
		public virtual void InvokeMouseEnter(EventArgs e)
		{
			CellVisualProperties visProps = VisualProperties;
			
			if (visProps.Cursor != null)
			{
				Grid.m_OldCursor = Grid.CellsContainerCursor;
				Grid.CellsContainerCursor = visProps.Cursor;
			}
			if (ToolTipText != null && ToolTipText.Length > 0)
			{
				Grid.m_OldToolTipText = Grid.CellsContainerToolTipText;
				Grid.CellsContainerToolTipText = ToolTipText;
			}
			OnMouseEnter(e);
		}

		protected virtual void OnMouseEnter(EventArgs e)
		{
		}

		/// <summary>
		/// Restores and clears only what InvokeMouseEnter saved, so a cell that changed nothing
		/// leaves the container as it is.
		/// </summary>
		public virtual void InvokeMouseLeave(EventArgs e)
		{
			if (Grid.m_OldCursor != null)
			{
				Grid.CellsContainerCursor = Grid.m_OldCursor;
				Grid.m_OldCursor = null;
			}
			if (Grid.m_OldToolTipText != null)
			{
				Grid.CellsContainerToolTipText = Grid.m_OldToolTipText;
			    Grid.m_OldToolTipText = null;
		    }
			OnMouseLeave(e);
		}

		protected virtual void OnMouseLeave(EventArgs e)
		{
		}

		protected virtual void OnKeyPress(KeyPressEventArgs e)
		{
		}

		/// <summary>
		/// Handled input from OnKeyPress stops here. In AnyKey mode, a cell not being edited starts
		/// editing: a character at or above space seeds the editor with that character, and control
		/// characters start with no initial value.
		/// </summary>
		internal void InvokeKeyPress(KeyPressEventArgs e)
		{
			OnKeyPress(e);
			if (e.Handled)
				return;

			if (CellEditor != null && 
				(VisualProperties.EditableMode & EditableMode.AnyKey)
				== EditableMode.AnyKey && !IsEditing)
			{
				if (e.KeyChar >= ' ')
					StartEdit(e.KeyChar.ToString());
				else
					StartEdit();
			}
		}

		protected virtual void OnKeyDown(KeyEventArgs ev)
		{
		}

		/// <summary>
		/// Handled input from OnKeyDown stops here; otherwise F2 starts editing when the F2Key flag
		/// is set and an editor exists.
		/// </summary>
		internal void InvokeKeyDown(KeyEventArgs ev)
		{
			OnKeyDown(ev);
			if (ev.Handled)
				return;

			if (ev.KeyCode == Keys.F2 && CellEditor != null && 
				(VisualProperties.EditableMode & EditableMode.F2Key)
				== EditableMode.F2Key)
			{
				StartEdit();
			}
		}

		protected virtual void OnKeyUp(KeyEventArgs e)
		{
		}

		internal void InvokeKeyUp(KeyEventArgs e)
		{
			OnKeyUp(e);
		}

		/// <summary>
		/// OnClick and single-click editing run only when this cell is the grid's focus cell.
		/// </summary>
		public virtual void InvokeClick(EventArgs ev)
		{
			if (EnableTrace)
				Trace.WriteLine("-- InvokeClick " + this);

			if (Grid.FocusCell == this)
			{
				OnClick(ev);
				if (CellEditor != null && 
					(VisualProperties.EditableMode & EditableMode.SingleClick)
					== EditableMode.SingleClick)
				{
					StartEdit();
				}
			}
		}

		protected virtual void OnClick(EventArgs ev)
		{
		}

		/// <summary>
		/// Unlike a click, OnDoubleClick always runs; editing also needs an editor and the
		/// DoubleClick flag.
		/// </summary>
		public virtual void InvokeDoubleClick(EventArgs ev)
		{
			OnDoubleClick(ev);
			if (CellEditor != null && 
				(VisualProperties.EditableMode & EditableMode.DoubleClick)
				== EditableMode.DoubleClick)
			{
				StartEdit();
			}
		}

		protected virtual void OnDoubleClick(EventArgs ev)
		{
		}
		#endregion

#region mouse drag
		/// <summary>
		/// A band around the right edge, inclusive on both sides: with Right 100 and LeftRight 3, X
		/// runs from 97 to 103 and Y from Top to Bottom.
		/// </summary>
		[Browsable(false)]
		public bool IsInResizeHorzRegion(Point point)
		{
			Rectangle rcDisplay = DisplayRectangle;
			return (point.X >= (rcDisplay.Right - VisualProperties.MouseDragSensitivity.LeftRight) &&
				point.X <= (rcDisplay.Right + VisualProperties.MouseDragSensitivity.LeftRight) &&
				point.Y >= rcDisplay.Top &&
				point.Y <= rcDisplay.Bottom);
		}

		/// <summary>
		/// Same as the horizontal check, but the band is around the bottom edge and uses UpDown.
		/// </summary>
		[Browsable(false)]
		public bool IsInResizeVertRegion(Point point)
		{
			Rectangle rcDisplay = DisplayRectangle;
			return (point.Y >= (rcDisplay.Bottom - VisualProperties.MouseDragSensitivity.UpDown) &&
				point.Y <= (rcDisplay.Bottom + VisualProperties.MouseDragSensitivity.UpDown) &&
				point.X >= rcDisplay.Left &&
				point.X <= rcDisplay.Right);
		}

		[Browsable(false)]
		public bool CanResizeAtPoint(Point point)
		{
			return (IsInResizeVertRegion(point) || IsInResizeHorzRegion(point)) &&
				VisualProperties.MouseDragResize;
		}

		/// <summary>
		/// Called when the mouse left button is down
		/// </summary>
		/// <param name="e"></param>
		/// <returns> True if this class takes care of the event
		/// , false otherwise</returns>
		[Browsable(false)]
		public virtual bool DoDrag_MouseDown(MouseEventArgs e)
		{
			if (!VisualProperties.MouseDragResize)
				return false;
			if (IsInResizeHorzRegion(new Point(e.X, e.Y)))
			{
				Grid.m_bIsHorzResizing = true;
				Grid.m_iInitialHorzPos = e.X;
				return true;
			}
			else if (IsInResizeVertRegion(new Point(e.X, e.Y)))
			{
				Grid.m_bIsVertResizing = true;
				Grid.m_iInitialVertPos = e.Y;
				return true;
			}
			Grid.m_bIsHorzResizing = Grid.m_bIsVertResizing = false;
			return false;
		}

		/// <summary>
		/// called when the mouse is moved, button down is not precise...
		/// </summary>
		/// <param name="e"></param>
		/// <returns> True if this class takes care of the event
		/// , false otherwise</returns>
		[Browsable(false)]
		public virtual bool DoDrag_MouseMove(MouseEventArgs e)
		{
			if (!VisualProperties.MouseDragResize)
				return false;
			if (Grid == null)
				return false;
			if (Grid.m_bIsHorzResizing)
			{
				int newWidth = Grid.Columns[Col].Width + (e.X - Grid.m_iInitialHorzPos);
				if (newWidth > 0)
				{
					Grid.Columns[Col].Width = newWidth;
					Grid.m_iInitialHorzPos = e.X;
				}
				return true;
			}
			if(Grid.m_bIsVertResizing)
			{
				if (Grid == null)
					return false;
				int newHeight = Grid.Rows[Row].Height + (e.Y - Grid.m_iInitialVertPos);
				if (newHeight > 0)
				{
					Grid.Rows[Row].Height = newHeight;
					Grid.m_iInitialVertPos = e.Y;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Called when the Cells Container can set the cursor...
		/// </summary>
		/// <param name="e"></param>
		/// <returns> True if this class takes care of the event
		/// , false otherwise</returns>
		[Browsable(false)]
		public virtual bool DoDrag_SetCursor(MouseEventArgs e)
		{
			if (!VisualProperties.MouseDragResize)
				return false;
			if (IsInResizeHorzRegion(new Point(e.X, e.Y)))
			{
				Grid.m_crMouseDrag = Cursors.VSplit;
				return true;
			}
			else if (IsInResizeVertRegion(new Point(e.X, e.Y)))
			{
				Grid.m_crMouseDrag = Cursors.HSplit;
				return true;
			}
			Grid.m_crMouseDrag = null;
			return false;
		}

		/// <summary>
		/// Called when the mouse leave the cells container,
		/// ensure drag flags are no more true.
		/// </summary>
		/// <param name="e"></param>
		/// <returns> True if this class takes care of the event
		/// , false otherwise</returns>
		[Browsable(false)]
		public virtual bool DoDrag_MouseLeave(EventArgs e)
		{	
			if (Grid.m_bIsHorzResizing || Grid.m_bIsVertResizing )
			{
				Grid.m_crMouseDrag = null;
				Grid.m_bIsHorzResizing = Grid.m_bIsVertResizing = false;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Called when the left button is up,
		/// ensure drag flags are no more true.
		/// </summary>
		/// <param name="e"></param>
		/// <returns> True if this class takes care of the event
		/// , false otherwise</returns>
		[Browsable(false)]
		public virtual bool DoDrag_MouseUp(MouseEventArgs e) 
		{
			if (Grid.m_bIsHorzResizing || Grid.m_bIsVertResizing )
			{
				Grid.m_bIsHorzResizing = false;
				Grid.m_bIsVertResizing = false;
				Grid.m_crMouseDrag = null;
				return true;
			}
			return false;
		}
#endregion


		/// <summary>
		/// Return the Menu items the cell want to be added to the row / col's
		/// context menu popup at next popup event.
		/// Put null for no items
		/// </summary>
		public virtual MenuCollection ContextMenuItems
		{
			get
			{
				return null;
			}
			set
			{
				throw new System.Exception("ContextMenuItems property cannot be set.");
			}
		}

		/// <summary>
		/// Used in trace output and exception messages; it calls DisplayText, which runs the
		/// formatter.
		/// </summary>
		public override string ToString()
		{
			return "{Cell " + Grid +
				"[" + Row + "," + Col + "] '" + DisplayText + "'}";
		}


		/// <summary>
		/// Base cells host no control and the setter throws; subclasses that host one bracket their
		/// setter with PreSetCellControl and PostSetCellControl.
		/// </summary>
		public virtual ICellControl CellControl
		{
		  get
		  {
			return null;
		  }
		  set
		  {
			throw new System.Exception("CellControl property cannot be set.");
		  }
		}

		/// <summary>
		/// Must run while CellControl still returns the old control: it forbids combining a control
		/// with an editor, unregisters the old control from the grid and detaches its CellChanged
		/// handler.
		/// </summary>
		protected void PreSetCellControl()
		{
			if(CellEditor != null)
				throw new System.Exception("Cannot have control and editor " + this);
			if(CellControl != null)
			{
				if (Grid != null)
					RemoveControlFromGrid();
				CellControl.CellChanged -= new EventHandler(CellControl_CellChanged);
			}
		}

		/// <summary>
		/// Runs after the new control is stored: subscribes to it, registers it with the grid, then
		/// calls the change handler at once so the cell takes the control's current value.
		/// </summary>
		protected void PostSetCellControl()
		{
			if(CellControl != null)
			{
				CellControl.CellChanged += new EventHandler(CellControl_CellChanged);
				AddControlToGrid();
				CellControl_CellChanged(CellControl, System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// Uses the embedded control, or the active editor's inner control while editing. Location
		/// and Size are assigned only when they differ, so unchanged bounds cause no assignment.
		/// </summary>
		internal void CalculateControlSizePosition()
		{
			Rectangle newPosSize = DisplayRectangle;
			Control theControl = null;
			if (CellControl != null)
				theControl = CellControl.Control;
			else if (IsEditing)
				theControl = Grid.ActiveEditor.InnerControl;
			if (theControl == null)
				return;
			if (theControl.Location != newPosSize.Location)
				theControl.Location = newPosSize.Location;
			if (theControl.Size != newPosSize.Size)
				theControl.Size = newPosSize.Size;
		}

		/// <summary>
		/// TabStop is off so Tab does not move into the control, and GotFocus on the control moves
		/// grid focus to this cell.
		/// </summary>
		private void AddControlToGrid()
		{
			CalculateControlSizePosition();
			Grid.RegisterCellControl(this, CellControl.Control);
			CellControl.Control.TabStop = false;
			CellControl.Control.GotFocus += new EventHandler(CellControl_GotFocus);
		}


		/// <summary>
		/// Focus moves to the cells container before the control is unregistered.
		/// </summary>
		private void RemoveControlFromGrid()
		{
			Grid.SetFocusOnCellsContainer();
			Grid.UnregisterCellControl(CellControl.Control);
		}

		/// <summary>
		/// Throws if raised by a different control. The control's value is converted with
		/// ExternalToInternal and compared with Value, first by reference and then with Equals;
		/// only a different value goes through SetUserValue, so an equal value is neither stored
		/// nor validated again.
		/// </summary>
		private void CellControl_CellChanged(Object sender, System.EventArgs ev)
		{
			if (sender != CellControl.Control)
				throw new System.Exception("Wrong control for cell");
			object ourVal = CellFormatter.ExternalToInternal(CellControl.CellValue);
			object val = Value;
			if (val != ourVal)
				if (val == null || !val.Equals(ourVal))
					SetUserValue(ourVal);
		}

		private void CellControl_GotFocus(Object sender, EventArgs e)
		{
			Grid.SetFocusCell(Position);
		}

		protected virtual void OnTouchVisibleCell(CellTouchEventArgs e)
		{
		}

		/// <summary>
		/// Public entry point that runs the protected OnTouchVisibleCell hook.
		/// </summary>
		public void InvokeTouchVisibleCell(CellTouchEventArgs e) 
		{
			OnTouchVisibleCell(e);
		}


	}
}
