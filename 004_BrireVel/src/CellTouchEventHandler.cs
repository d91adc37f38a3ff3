/*
 * Handler signature for cell touch events that carry CellTouchEventArgs.
 */
using System;

namespace BrireVel
{
	public delegate void CellTouchEventHandler(Object sender, CellTouchEventArgs e);
}
