/*
 * Flags for which Enter key combinations a control accepts; they combine bitwise.
 */
using System;

namespace BrireVel
{
	[Flags]
	public enum AcceptsReturnFlags
	{
		None = 0,
		Enter = 1,
		ControlEnter = 2,
		AltEnter = 4
	}
}
