/*
 * Cell editor that shows a ComboBoxEx filled with the formatter's standard values and returns its
 * EditObject as the new cell value.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using BrireVel.Internal;

namespace BrireVel.ActiveEditors
{
	/// <summary>
	/// Active editor using a combo box filled with the formatter's standard values.
	/// </summary>
	internal class ActiveEditorComboBox : ActiveEditorBase
	{
		private CellFormatterBase m_Formatter;

		public ActiveEditorComboBox(CellFormatterBase Formatter)
		{
			this.m_Formatter = Formatter;
		}
		//	Func:	ReadOnlyTextBox
		//	Desc: Specifies whether the text part of the combo box is read only.
		public virtual bool ReadOnlyTextBox
		{
			get{return false;}
		}

		//	Func:	CreateEditorControl
		protected override Control CreateEditorControl(object Value)
		{
			ArrayList arr = null;
			// Copies the formatter's standard values into a list; arr stays null when the
			// formatter has none.
			ICollection col = m_Formatter.GetStandardValues();
			if (col != null)
			{
				arr = new ArrayList(col);
			}

			// An explicit start value takes precedence over the cell's current value.
			ComboBoxEx ctrl = (Value != null) ? new ComboBoxEx(m_Formatter, Value, arr) : new ComboBoxEx(m_Formatter, Cell.Value, arr);
			ctrl.ReadOnlyTextBox = ReadOnlyTextBox;
			ctrl.SelectAllDisplayText();
			return ctrl;
		}

		//	Func:	GetEditedInternalValue
		protected override object GetEditedInternalValue()
		{
			return ((ComboBoxEx)InnerControl).EditObject;
		}
	}
}
