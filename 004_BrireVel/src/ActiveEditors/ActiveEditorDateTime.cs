/*
 * Cell editor that edits a cell with a DateTimePicker in the chosen format and returns the picked
 * DateTime.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using BrireVel.Internal;

namespace BrireVel.ActiveEditors
{
	/// <summary>
	/// Active editor using a date/time picker.
	/// </summary>
	internal class ActiveEditorDateTime : ActiveEditorBase
	{
		/// <summary>
		/// Short by default; a change applies to the next control that CreateEditorControl builds.
		/// </summary>
		private System.Windows.Forms.DateTimePickerFormat m_dtFormat = System.Windows.Forms.DateTimePickerFormat.Short;

		public ActiveEditorDateTime()
		{
		}
		public System.Windows.Forms.DateTimePickerFormat DateTimeFormat
		{
			get
			{
				return m_dtFormat;
			}
			set
			{
				m_dtFormat = value;
			}
		}
		//	Func:	CreateEditorControl
		protected override Control CreateEditorControl(object Value)
		{
			// Create Editor Window and set start value
			DateTimePicker xControl = new DateTimePicker();
			xControl.Format = m_dtFormat;
			// The start value is chosen in this order: an explicit Value, which must be a
			// DateTime, then a DateTime cell value, then the current time for a null cell.
			// Anything else throws, and the exception reaches the caller of StartEdit.
			if (Value != null)
			{
				if (Value is DateTime) 
				{
					xControl.Value = (DateTime)Value;
				}
				else
				{
					throw new ApplicationException("Invalid StartEditValue, expected DateTime");
				}
			}
			else if (Cell.Value is DateTime) 
			{
				xControl.Value = (DateTime)Cell.Value;
			}
			else if (Cell.Value == null) 
			{
				xControl.Value = System.DateTime.Now;
			}
			else
			{
				throw new ApplicationException("Invalid cell value, expected DateTime");
			}
			return xControl;
		}
		//	Func:	GetEditedInternalValue
		//	Desc: returns the cell inner value
		protected override object GetEditedInternalValue()
		{
			DateTimePicker ctrl = (DateTimePicker)InnerControl;
			// Always a DateTime, so the cell receives a DateTime value.
			return ctrl.Value;
		}
	}
}
