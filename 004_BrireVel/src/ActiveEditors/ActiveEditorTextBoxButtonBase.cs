/*
 * Cell editor that loads the cell into a supplied TextBoxButton, uses that same control as the
 * editor, and reads its EditObject back as the value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace BrireVel.ActiveEditors
{
	/// <summary>
	/// Active editor using a text box with button.
	/// </summary>
	internal class ActiveEditorTextBoxButtonBase : ActiveEditorBase
	{
		private TextBoxButton m_tbButton;
		public TextBoxButton TextBoxButton
		{
			get{return m_tbButton;}
			set{m_tbButton = value;}
		}

		public ActiveEditorTextBoxButtonBase(TextBoxButton tbButton)
		{
			m_tbButton = tbButton;
		}
		/// <summary>
		/// TextBoxButton stays null until the property is set, and CreateEditorControl needs it to
		/// be set.
		/// </summary>
		public ActiveEditorTextBoxButtonBase()
		{
			m_tbButton = null;
		}

		//	Func:	CreateEditorControl
		protected override Control CreateEditorControl(object Value)
		{
			// Loads the cell and start value into the existing control and returns that same
			// instance instead of creating a new one.
			TextBoxButton.LoadCell(this.Cell, Value);
			return TextBoxButton;
		}

		//	Func:	GetEditedInternalValue
		protected override object GetEditedInternalValue()
		{
			return ((TextBoxButton)InnerControl).EditObject;
		}
	}
}
