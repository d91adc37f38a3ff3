/*
 * Handler signature for cell paint events that carry PaintEventArgsEx.
 */
using System;

namespace BrireVel
{
	public delegate void CellPaintEventHandler(Object sender, PaintEventArgsEx e);
}
