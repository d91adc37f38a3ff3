/*
 * Describes how a cell is edited and makes a fresh active editor for each edit. The default editor
 * for a formatter follows its data type: a date picker for DateTime, a drop-down list when the
 * formatter has standard values (so bool gets True and False), and a text box otherwise.
 */
using System;
using BrireVel.ActiveEditors;

namespace BrireVel
{
	public abstract class CellEditorBase
	{
		/// <summary>
		/// A new editor is made for every edit, since an active editor is bound to one cell until
		/// its edit ends.
		/// </summary>
		public abstract ActiveEditorBase NewActiveCellEditor();

		public static CellEditorBase DefaultCellEditorForType(CellFormatterBase formatter)
		{
			if (formatter != null && formatter.DataType == typeof(DateTime))
				return new DateTimeCellEditor();
			if (formatter != null && formatter.GetStandardValues() != null)
				return new ComboBoxCellEditor(formatter);
			return new TextBoxCellEditor();
		}

		private class TextBoxCellEditor : CellEditorBase
		{
			public override ActiveEditorBase NewActiveCellEditor()
			{
				return new ActiveEditorTextBox();
			}
		}

		private class DateTimeCellEditor : CellEditorBase
		{
			public override ActiveEditorBase NewActiveCellEditor()
			{
				return new ActiveEditorDateTime();
			}
		}

		private class ComboBoxCellEditor : CellEditorBase
		{
			private CellFormatterBase m_Formatter;

			public ComboBoxCellEditor(CellFormatterBase formatter)
			{
				m_Formatter = formatter;
			}

			public override ActiveEditorBase NewActiveCellEditor()
			{
				return new ActiveEditorComboBox(m_Formatter);
			}
		}
	}
}
