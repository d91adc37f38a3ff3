/*
 * Handler signature for spreadsheet row events that carry RowEventArgs.
 */
using System;

namespace BrireVel
{
	public delegate void RowEventHandler(Object sender, RowEventArgs e);
}
