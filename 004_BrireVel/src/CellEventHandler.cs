/*
 * Handler signature for general cell events that carry CellEventArgs.
 */
using System;

namespace BrireVel
{
	public delegate void CellEventHandler(Object sender, CellEventArgs e);
}
