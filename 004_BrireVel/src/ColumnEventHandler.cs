/*
 * Handler signature for spreadsheet column events that carry ColumnEventArgs.
 */
using System;

namespace BrireVel
{
	public delegate void ColumnEventHandler(Object sender, ColumnEventArgs e);
}
