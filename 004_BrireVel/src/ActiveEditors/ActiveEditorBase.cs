/*
 * Handles the life of an editor that opens inside one grid cell. StartEdit binds the editor to a
 * cell, asks the subclass for a control through CreateEditorControl, places it over the cell,
 * registers it with the grid and focuses it. EndEdit either cancels, or gets a value through
 * GetEditedInternalValue and writes it with Cell.SetUserValue. If the value is accepted or the
 * edit is cancelled, the control is unregistered and Dispose resets the editor. If the value is
 * rejected, the control stays open with focus. The bound cell is kept as a grid position and
 * looked up each time it is needed.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

namespace BrireVel.ActiveEditors
{
	/// <summary>
	/// Base for an inplace/active editor associated with a cell on a grid.
	/// Usage: 
	/// (1) one-time creation
	/// (2) call StartEdit(cell, cellValue)
	/// (3) call EndEdit(false) to accept changes OR EndEdit(true) to cancel changes
	/// </summary>
	public abstract class ActiveEditorBase : IDisposable
	{
		/// <summary>
		/// NullPosition means the editor is not bound to a cell.
		/// </summary>
		private Point m_ptCell = CellHash.NullPosition;
		private GridAbstract m_Grid;
		private System.Windows.Forms.Control m_Control;

		//	Func:		CreateEditorControl
		//	In:			object Value - edit with this value or cell value if null
		//	Out:		Control built to edit the cell passed to the editor
		protected abstract System.Windows.Forms.Control CreateEditorControl(object Value);

		//	Func:	GetEditedInternalValue
		//	Desc:	Should return EditorValue.  Cell.SetUserValue(return value) is supposed to succeed!
		protected abstract object GetEditedInternalValue();

		// Desc:	cell being edited 
		public CellAbstract Cell
		{
			get 
			{
				// Looks the cell up in the grid by position on each call and gives null while
				// unbound.
				return (m_ptCell == CellHash.NullPosition) ? null : this.Grid[m_ptCell];
			}
		}
		// Desc:	position of the cell being edited 
		public Point CellPosition
		{
			get 
			{
				return m_ptCell;
			}
			// The value can be set when unbound, cleared, or set again to the same position. Any
			// other change throws, so one editor cannot be moved to a second cell while bound.
			set 
			{
				if (m_ptCell == CellHash.NullPosition)
				{
					m_ptCell = value;
				}
				else if (value == CellHash.NullPosition || m_ptCell == value)
				{
					m_ptCell = value;
				}
				else
				{
					// Cant re-use active editor
					throw new ApplicationException("CellEditor already associated with cell " + m_ptCell.ToString());
				}
			}
		}
		// Desc:	grid of the cell being edited 
		private GridAbstract Grid
		{
			get 
			{
				return m_Grid;
			}
			set 
			{
				// Same rule as CellPosition: set when empty, clear, or the same grid; a different
				// grid throws.
				if (m_Grid == null || value == null || m_Grid == value)
				{
					m_Grid = value;
				}
				else
				{
					// Cant re-use active editor
					throw new ApplicationException("CellEditor already associated with grid " + m_Grid.ToString());
				}
			}
		}

		//	Func:	DefaultValue
		//	Desc:	Returns the external null value of the cell formatter.
		public virtual object DefaultValue
		{
			get 
			{
				// Reads Cell, so it is only meaningful while the editor is bound to a cell.
				return Cell.CellFormatter.ExternalNullValue;
			}
		}

		internal ActiveEditorBase()
		{
		}
		//	Func:		InnerControl  
		//	Out:		Edit Control associated with this object
		public System.Windows.Forms.Control InnerControl
		{
			get
			{
				return m_Control;
			}
		}

		//	Func:		IsEditing  
		//	Out:		bool true if an edit control is active
		public bool IsEditing
		{
			get
			{
				// True from the moment StartEdit creates the control until Dispose clears
				// m_Control.
				return InnerControl != null;
			}
		}

		//	Func:		IsEditingCell  
		//	Out:		bool true if the specified cell is the current edited cell
		public bool IsEditingCell(CellAbstract cell)
		{
			// Compares by reference with the currently bound cell.
			return cell == Cell && IsEditing;
		}

		//	Desc:	Some editors reuse controls, they return false so the control instance is not disposed
        protected virtual bool DisposeControlOnEndEdit
		{
			get{return true;}
		}

		public virtual AcceptsReturnFlags AcceptsReturn{get{return AcceptsReturnFlags.None;}}

		//	Func:		NewLine  
		//	Out:		nothing
		//	Desc:		Inserts a new line char into the edit field
		//				An editor implementation must override this function.
		public virtual void NewLine()
		{
		}

		//	Func:		StartEdit  
		//	In:			CellAbstract cell: cell to be edited in place
		//				object Value: optional start value
		//	Out:		nothing
		//	Desc:		Creates the edit control over the cell, registers it
		//				with the grid and gives it the focus.
		public void StartEdit(CellAbstract cell, object Value)
		{
			if (!IsEditing)
			{
				// Assigns the fields directly rather than through the guarded CellPosition and Grid
				// setters, so no re-use check is made here; an editor already editing keeps its cell.
				m_Grid = cell.Grid;
				m_ptCell = cell.Position;
				// The editor control is created only if the cell takes focus; otherwise nothing
				// happens and IsEditing stays false.
				if (Cell.Focus())
				{
					// Create Editor Window and set start text
					Control xControl = m_Control = CreateEditorControl(Value);

					// Places the control exactly over the cell's display rectangle.
					xControl.Bounds = Cell.DisplayRectangle;

					// The grid records the active editor and the cell's control first; focus then
					// moves to the cell container before the control itself is shown and focused.
					Cell.Grid.SetActiveEditor(this);
					Cell.Grid.RegisterCellControl(Cell, InnerControl);
					// the cells parent grid must track the fact that keyboard 
					// input will go to this ctrl
					Cell.Grid.SetFocusOnCellsContainer();

					// Show and Focus are skipped if the control has been disposed by this point.
					if (!xControl.IsDisposed)
					{
						if (!xControl.Visible)
						{
							// show and activate
							xControl.Show();
						}
						xControl.Focus();
					}
				}
			}
		}
		//	Func:		ApplyEdit  
		//	Out:		bool
		//	Desc:		Validates the cell with the new value specified.
		//				If accepted the new value is applied.  
		//				You MUST call EndEdit(true/false) to finish the edit.
		private bool ApplyEdit()
		{
			object value;
			try
			{
				// If the subclass cannot produce a value, the edit is rejected quietly with no
				// message.
				value = this.GetEditedInternalValue();
			}
			catch (Exception)
			{
				return false;
			}

			try
			{
				// A UserException from the cell is reported in a message box titled with the row,
				// column and rejected value. Other exceptions are not caught here.
				Cell.SetUserValue(value);
			}
			catch (UserException ex)
			{
    			MessageBox.Show(ex.Message, "Error validating cell(" + Cell.Row + "," + Cell.Col + ") = " + (value==null ? "" : value.ToString()), 
					MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return false;
			}
			return true;
		}

		//	Func:		EndEdit  
		//	In:			bool cancel: if true the edit is cancelled
		//	Out:		bool false if the edit could not be applied
		//	Desc:		Attempts to apply user text input.
		//				On success removes the input field.
		//				This function must be called by the app to use the cell edit
		//				facility.  
		public bool EndEdit( bool p_Cancel )
		{
			if (IsEditing)
			{
				bool ok = true;
				// Only an accepted edit is applied. The active editor is cleared from the grid
				// before applying and set again below if the apply fails.
				if (!p_Cancel)
				{
					((GridAbstract)InnerControl.Parent).SetActiveEditor(null);
					ok = ApplyEdit();	
				}
				// A cancelled edit leaves ok true, so the control is removed without writing
				// anything.
				if (ok)
				{
					InnerRemoveControl();
				}
				else
				{
					// setFocus to the active editor - so the user can modify the input.
					Cell.Grid.SetActiveEditor(this);
					// On rejection the editor becomes active again and the control gets focus, so
					// the edit stays open and the caller gets false.
					InnerControl.Focus();
				}
				return ok;
			}
			else
			{
				// With no open edit there is nothing to apply, and the call counts as success.
				return true;
			}
		}

		//	Func:		InnerRemoveControl  
		//	In:			nothing
		//	Out:		nothing
		//	Desc:		Hides and disposes the inner edit control.
		private void InnerRemoveControl()
		{
			// Hides the control and, if it is still inside the grid, detaches it from the grid
			// before Dispose resets the editor.
			if (InnerControl != null)
			{
				InnerControl.Hide();
				if (InnerControl.Parent != null)
				{
					((GridAbstract)InnerControl.Parent).SetActiveEditor(null);
					((GridAbstract)InnerControl.Parent).SetFocusOnCellsContainer();
					((GridAbstract)InnerControl.Parent).UnregisterCellControl(InnerControl);
				}
			}
			Dispose();
		} 

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// The control is disposed only when DisposeControlOnEndEdit allows it; the position and
		/// control reference are always cleared, which lets the editor be bound to a new cell.
		/// m_Grid is kept.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Free other state (managed objects).
				if (m_Control != null && DisposeControlOnEndEdit)
				{
					m_Control.Dispose();
				}
				m_ptCell = CellHash.NullPosition;
				m_Control = null;
			}
		}
	} // class ActiveEditorBase
} // namespace BrireVel.ActiveEditors
