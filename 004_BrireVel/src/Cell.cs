/*
 * Implements a grid cell that keeps its own value, tag, spans, formatter, visual properties,
 * editor or control, tooltip and menu items in private fields behind the abstract accessors of
 * CellAbstract. Each protected On… override hands its arguments to the matching public event, and
 * focus and validation handlers are bracketed by trace lines when EnableTrace is set. Setters that
 * change layout or look call Invalidate so the cell is queued for repainting. TakeValueFromCell
 * links this cell to another one, copying that cell's value through this cell's formatter at once
 * and again after each of its validations.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using OSApi;

namespace BrireVel
{
	public class Cell : CellAbstract
	{
		#region member variables
		/// <summary>
		///    Value of the cell
		/// </summary>
		private object m_Value;
		private object m_Tag;
		/// <summary>
		/// Spans start at 1, so a new cell covers one row and one column.
		/// </summary>
		private int m_RowSpan = 1;
		private int m_ColSpan = 1;
		private CellFormatterBase m_SharedCellFormatter;
		private CellEditorBase m_CellEditor;
		private ICellControl m_CellControl;
		/// <summary>
		/// Every new cell starts with the same CellVisualProperties.Default object until the
		/// VisualProperties setter assigns another.
		/// </summary>
		private CellVisualProperties m_SharedVisualProperties = CellVisualProperties.Default;
		private string m_strToolTip = "";
		private MenuCollection m_ContextMenuItems = new MenuCollection();
		private List<Cell> m_BindingSourceCells = new List<Cell>();
		#endregion

		#region constructors

		public Cell()
		{
		}

		public Cell(string p_Value)
			: base(p_Value)
		{
		}

		public Cell(Type type)
			: base(type)
		{
		}

		public Cell(object p_Value, Type type)
			: base(p_Value, type)
		{
		}

		/// <summary>
		/// Calls GetType on the value, so a null value throws NullReferenceException before any
		/// base constructor runs; null values need the overload that takes a Type.
		/// </summary>
		public Cell(object p_Value) : this(p_Value, p_Value.GetType())
		{
		}

		/// <summary>
		///    Default Cell with custom visualProperties
		/// </summary>
		/// <param name="p_Value"></param>
		/// <param name="type"></param>
		/// <param name="visualProperties"></param>
		public Cell(object p_Value, Type type, CellVisualProperties visualProperties)
			: base(p_Value, type, visualProperties)
		{
		}

		public Cell(CellFormatterBase p_Formatter)
			: base(p_Formatter)
		{
		}

		public Cell(object p_Value, CellFormatterBase p_Formatter)
			: base(p_Value, p_Formatter)
		{
		}

		public Cell(object p_Value, CellFormatterBase p_Formatter, CellVisualProperties p_VisualProperties)
			: base(p_Value, p_Formatter, p_VisualProperties)
		{
		}
		#endregion

		#region public methods

		#region BaseClass

		/// <summary>
		/// Only field references are released when disposing; the event handler lists of this cell
		/// are left as they are.
		/// </summary>
		public override void Dispose(bool disposing)
		{
			if (disposing)
			{
				foreach (Cell source in m_BindingSourceCells)
				{
					source.Validated -= BindingCell_Validated;
				}
				m_BindingSourceCells.Clear();
				m_Value = null;
				m_Tag = null;
				m_SharedCellFormatter = null;
				m_SharedVisualProperties = null;
				m_CellEditor = null;
				m_CellControl = null;
				m_ContextMenuItems = null;
			}

			// The base class is disposed after this class's fields are cleared.
			base.Dispose(disposing);
		}

		#endregion

		#endregion

		#region properties

		#region BaseClass properties

		public override int ColSpan
		{
			get { return m_ColSpan; }
			set
			{
				// Checks the proposed column span together with the current row span before
				// anything is stored.
				ValidateSpanVariables(value, m_RowSpan);

				m_ColSpan = value;
				// Spans change the area the cell covers, so a repaint is queued after the new
				// value is stored.
				Invalidate();
			}
		}

		public override int RowSpan
		{
			get { return m_RowSpan; }
			set
			{
				// Checks the current column span with the proposed row span, the mirror of the
				// ColSpan setter.
				ValidateSpanVariables(m_ColSpan, value);

				m_RowSpan = value;
				Invalidate();
			}
		}

		protected override object GetValue()
		{
			return m_Value;
		}

		public override object Tag
		{
			get { return m_Tag; }
			set { m_Tag = value; }
		}

		protected override void SetValue(object NewValue)
		{
			m_Value = NewValue;
		}

		public override CellFormatterBase CellFormatter
		{
			set
			{
				// Null is rejected here, so after a formatter is set through this property it
				// never returns to null.
				if (value == null)
				{
					throw new ArgumentNullException("CellFormatter");
				}

				m_SharedCellFormatter = value;
			}
			get { return m_SharedCellFormatter; }
		}

		public override CellVisualProperties VisualProperties
		{
			get { return m_SharedVisualProperties; }
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("VisualProperties");
				}

				m_SharedVisualProperties = value;
				// Sets IsReadOnly on the passed instance itself, so every other holder of that
				// same object sees it as read-only too.
				value.IsReadOnly = true;
				Invalidate();
			}
		}

		public override CellEditorBase CellEditor
		{
			set
			{
				// An editor and a control are exclusive: while a control is set, any assignment,
				// null included, throws, and the exception text includes this cell's ToString.
				if (CellControl != null)
				{
					throw new Exception("Cannot have control and editor " + this);
				}

				m_CellEditor = value;
				Invalidate();
			}
			get { return m_CellEditor; }
		}

		public override ICellControl CellControl
		{
			set
			{
				// Base hooks run before and after the field changes, in that order, so the Pre
				// hook still sees the old control.
				PreSetCellControl();
				m_CellControl = value;
				PostSetCellControl();
			}
			get { return m_CellControl; }
		}

		public override string ToolTipText
		{
			set { m_strToolTip = value; }
			get { return m_strToolTip; }
		}

		public override MenuCollection ContextMenuItems
		{
			set { m_ContextMenuItems = value; }
			get { return m_ContextMenuItems; }
		}

		#endregion

		#region events

		///<summary>
		///    Event notification: Validating data
		///</summary>
		public event ValidateEventHandler Validating;

		protected override void OnValidating(ValidateEventArgs ev)
		{
			// The ">" and "<" trace lines mark entry and exit, so the handlers' own output appears
			// between them.
			if (EnableTrace)
				Trace.WriteLine(">OnValidating " + this + ev);

			if (Validating != null)
			{
				Validating(this, ev);
			}

			if (EnableTrace)
				Trace.WriteLine("<OnValidating " + this + ev);
		}

		///<summary>
		///    Event notification: Validated data
		///</summary>
		public event ValidateEventHandler Validated;

		protected override void OnValidated(ValidateEventArgs ev)
		{
			if (EnableTrace)
				Trace.WriteLine(">OnValidated" + this + ev);

			// Raised after validation succeeds; TakeValueFromCell relies on this event to copy
			// values into linked cells.
			if (Validated != null)
			{
				Validated(this, ev);
			}

			if (EnableTrace)
				Trace.WriteLine("<OnValidated" + this + ev);
		}

		/// <summary>
		///    Take one value from other cell, not ashared value
		/// </summary>
		/// <param name="cell"></param>
		public override void TakeValueFromCell(CellAbstract cell)
		{
			((Cell)cell).Validated += BindingCell_Validated;
			m_BindingSourceCells.Add((Cell)cell);
			// Runs the handler once right away so this cell matches the source before any later
			// validation; the event arguments carry the source value and this cell's current
			// value.
			BindingCell_Validated(cell, new ValidateEventArgs(cell.Value, Value));
		}

		private void BindingCell_Validated(object sender, ValidateEventArgs ev)
		{
			CellAbstract cell = ((CellAbstract)sender);
			// The value is produced by this cell's formatter reading the source cell, so a null
			// CellFormatter throws NullReferenceException here.
			object NewValue = CellFormatter.CellToInternal(cell);
			object OldValue = Value;
			// A reference check skips identical objects, then Equals skips equal boxed values; for
			// example, old boxed 5 against new boxed 5 are different references, but Equals is
			// true, so Value isn't set again; old null with new 7 is assigned, and both null is
			// skipped.
			if (OldValue != NewValue)
			{
				if (OldValue == null || !OldValue.Equals(NewValue))
				{
					Value = NewValue;
				}
			}
		}

		/// <summary>
		/// Controls for this cell are invalidated, means that Paint call will be queued.
		/// </summary>
		public event InvalidateEventHandler Invalidated;

		protected override void OnInvalidated(InvalidateEventArgs ev)
		{
			if (Invalidated != null)
			{
				Invalidated(this, ev);
			}
		}

		public event EventHandler ContextMenuPopUp;

		/// <summary>
		/// Public so the grid can raise it directly when the menu is about to show.
		/// </summary>
		public override void RaiseContextMenuPopUp(EventArgs e)
		{
			if (ContextMenuPopUp != null)
			{
				ContextMenuPopUp(this, e);
			}
		}

		public event EventHandler AddToGrid;

		protected override void OnAddToGrid(EventArgs e)
		{
			// Base handling runs before subscribers here, while OnSelectionChange below runs
			// subscribers first and the base afterwards.
			base.OnAddToGrid(e);
			if (AddToGrid != null)
			{
				AddToGrid(this, e);
			}
		}

		public event EventHandler RemoveFromGrid;

		protected override void OnRemoveFromGrid(EventArgs e)
		{
			base.OnRemoveFromGrid(e);
			if (RemoveFromGrid != null)
			{
				RemoveFromGrid(this, e);
			}
		}

		/// <summary>
		/// Event Selection Changed
		/// </summary>
		public event EventHandler SelectionChange;

		protected override void OnSelectionChange(EventArgs ev)
		{
			if (SelectionChange != null)
			{
				SelectionChange(this, ev);
			}

			base.OnSelectionChange(ev);
		}

		/// <summary>
		///    Event notification: Gained keyboard focus  
		/// </summary>
		public event CellFocusEventHandler Enter;

		protected override void OnEnter(CellFocusEventArgs ev)
		{
			if (EnableTrace)
				Trace.WriteLine(">OnEnter " + this + ev);

			if (Enter != null)
			{
				Enter(this, ev);
			}

			if (EnableTrace)
				Trace.WriteLine("<OnEnter " + this + ev);
		}

		///<summary>
		///    Event notification: Lost keyboard focus  
		///</summary>
		public event CellFocusEventHandler Leave;

		protected override void OnLeave(CellFocusEventArgs ev)
		{
			if (EnableTrace)
				Trace.WriteLine(">OnLeave " + this + ev);

			if (Leave != null)
			{
				Leave(this, ev);
			}

			if (EnableTrace)
				Trace.WriteLine("<OnLeave " + this + ev);
		}

		///<summary>
		///    Event notification: MouseCursor down on cell  
		///</summary>
		public event MouseEventHandler MouseDown;

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (MouseDown != null)
			{
				MouseDown(this, e);
			}
		}

		///<summary>
		///    Event notification: MouseCursor up on cell  
		///</summary>
		public event MouseEventHandler MouseUp;

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (MouseUp != null)
			{
				MouseUp(this, e);
			}
		}

		///<summary>
		///    Event notification: MouseCursor moving on cell  
		///</summary>
		public event MouseEventHandler MouseMove;

		/// <summary>
		/// Public rather than an On… override, so callers raise MouseMove directly.
		/// </summary>
		public override void InvokeMouseMove(MouseEventArgs e)
		{
			if (MouseMove != null)
			{
				MouseMove(this, e);
			}
		}

		///<summary>
		///    Event notification: MouseCursor enter on cell  
		///</summary>
		public event EventHandler MouseEnter;

		protected override void OnMouseEnter(EventArgs e)
		{
			if (MouseEnter != null)
			{
				MouseEnter(this, e);
			}
		}

		///<summary>
		///    Event notification: MouseCursor leave cell  
		///</summary>
		public event EventHandler MouseLeave;

		protected override void OnMouseLeave(EventArgs e)
		{
			if (MouseLeave != null)
			{
				MouseLeave(this, e);
			}
		}

		///<summary>
		///    Event notification: Key pressed down
		///</summary>
		public event KeyEventHandler KeyDown;

		protected override void OnKeyDown(KeyEventArgs ev)
		{
			if (KeyDown != null)
			{
				KeyDown(this, ev);
			}
		}

		///<summary>
		///    Event notification: Key up subsequent to being pressed down
		///</summary>
		public event KeyEventHandler KeyUp;

		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (KeyUp != null)
			{
				KeyUp(this, e);
			}
		}

		///<summary>
		///    Event notification: Key pressed and released  
		///</summary>
		public event KeyPressEventHandler KeyPress;

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (KeyPress != null)
			{
				KeyPress(this, e);
			}
		}

		///<summary>
		///    Event notification: Mouse button clicked/unclicked  
		///</summary>
		public event EventHandler Click;

		protected override void OnClick(EventArgs ev)
		{
			if (Click != null)
			{
				Click(this, ev);
			}
		}

		///<summary>
		///    Event notification: Double mouse button clicked/unclicked  
		///</summary>
		public event EventHandler DoubleClick;

		protected override void OnDoubleClick(EventArgs ev)
		{
			if (DoubleClick != null)
			{
				DoubleClick(this, ev);
			}
		}

		///<summary>
		///    Event notification: Cell TouchVisible
		///</summary>
		public event CellTouchEventHandler CellTouch;

		/// <summary>
		/// Raises CellTouch with the arguments unchanged.
		/// </summary>
		protected override void OnTouchVisibleCell(CellTouchEventArgs e)
		{
			if (CellTouch != null)
			{
				CellTouch(this, e);
			}
		}

		///<summary>
		///    Event notification: Cell Paint
		///</summary>
		public event CellPaintEventHandler CellPaint;

		protected override void OnPaint(PaintEventArgsEx e)
		{
			// A CellPaint subscriber replaces the default drawing entirely; base.OnPaint runs only
			// when there is no subscriber.
			if (CellPaint != null)
			{
				CellPaint(this, e);
			}
			else
			{
				base.OnPaint(e);
			}
		}
		#endregion events
		#endregion properties
	}
}
