/*
 * Text-box-with-button editor that keeps its control alive after each edit.
 */
using System.Diagnostics.CodeAnalysis;

namespace BrireVel.ActiveEditors
{
	/// <summary>
	/// Active editor reusing a text box with button; the control is not disposed on end of edit.
	/// </summary>
	internal class ActiveEditorTextBoxButton : ActiveEditorTextBoxButtonBase
	{
		//	Desc:	Some editors reuse controls, they return false so the control instance is not disposed
		protected override bool DisposeControlOnEndEdit
		{
			// The same TextBoxButton given to the constructor is handed out for every edit, so it
			// must survive EndEdit.
			get{return false;}
		}

		public ActiveEditorTextBoxButton(TextBoxButton tbButton) : base(tbButton)
		{
		}
	}
}
