/*
 * Bit flags for the user actions that start editing a cell. They combine with bitwise OR, and None
 * means read-only. SingleClickOverFocusedCell applies only when the clicked cell already has
 * focus.
 */
using System;

namespace BrireVel
{	
	[Flags]
		public enum EditableMode
	{
		/// <summary>
		/// Always read-only
		/// </summary>
		None = 0,
		/// <summary>
		/// Editable when F2 key is pressed
		/// </summary>
		F2Key = 1,
		/// <summary>
		/// Editable when cell double-clicked
		/// </summary>
		DoubleClick = 2,
		/// <summary>
		/// Editable when cell single-clicked
		/// </summary>
		SingleClick = 4,
		/// <summary>
		/// Editable when any key pressed (Editable also when F2 pressed and cell double-clicked)
		/// </summary>
		AnyKey = 11,
		/// <summary>
		/// Editable when cell is clicked but only if cell is already focused.
		/// </summary>
		SingleClickOverFocusedCell = 16,
		/// <summary>
		/// Same as None: always read-only.
		/// </summary>
		Readonly = None,
		/// <summary>
		/// Same as None: always read-only.
		/// </summary>
		NotEditable = None
	}
}
