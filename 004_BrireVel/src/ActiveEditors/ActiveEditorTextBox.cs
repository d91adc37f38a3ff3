/*
 * Cell editor that edits the cell's formatted display text in a TextBoxEx and converts the text
 * back through the cell formatter when the edit ends.
 */
using System;
using System.Windows.Forms;
using BrireVel.Internal;

namespace BrireVel.ActiveEditors
{
	/// <summary>
	/// Active editor using a text box.
	/// </summary>
	internal class ActiveEditorTextBox : ActiveEditorBase
	{
		public ActiveEditorTextBox()
		{
		}

		public virtual bool WordWrap
		{
			// Reads the bound cell, so it needs the editor to be bound.
			get{return this.Cell.VisualProperties.WordWrap;}
		}
		public override AcceptsReturnFlags AcceptsReturn
		{
			get
			{
				// Returns None when no cell is bound or the cell does not word-wrap; otherwise it
				// returns the cell's own AcceptsReturn setting.
				if (this.Cell == null || !this.Cell.VisualProperties.WordWrap)
				{
					return AcceptsReturnFlags.None;
				}
				return this.Cell.VisualProperties.AcceptsReturn;
			}
		}
		//	Func:	CreateEditorControl
		protected override Control CreateEditorControl(object Value)
		{
			TextBoxEx xControl = new TextBoxEx();
			xControl.BorderStyle = BorderStyle.FixedSingle;
			xControl.WordWrap = this.WordWrap;
			// With an explicit start value the caret goes to the end of the text, so typing
			// continues after it.
			if (Value != null)
			{
				xControl.Text = Cell.CellFormatter.DisplayString(Value);
				xControl.Select(xControl.Text.Length,1);
			}
			else
			{
				xControl.Text = Cell.CellFormatter.DisplayString(Cell.Value);
			}
			return xControl;
		}
		//	Func:	GetEditedInternalValue
		//	Desc: returns the cell inner value
		protected override object GetEditedInternalValue()
		{
			TextBoxEx ctrl = (TextBoxEx)InnerControl;
			// The formatter's ExternalToInternal does the parsing; if it throws, ApplyEdit rejects
			// the edit and the box stays open.
			return Cell.CellFormatter.ExternalToInternal(ctrl.Text);
		}
		/// <summary>
		/// Replaces the current selection with a carriage return and line feed.
		/// </summary>
		public override void NewLine()
		{
			((TextBoxEx)InnerControl).SelectedText = "\r\n";
		}
	}
}
