/*
 * Handler signature for cell focus events that carry CellFocusEventArgs.
 */
using System;

namespace BrireVel
{
	public delegate void CellFocusEventHandler(Object sender, CellFocusEventArgs e);
}
