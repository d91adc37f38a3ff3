/*
 * Writes an exception caught while painting to the trace, with the place it was caught, before the
 * caller rethrows it.
 */
using System;
using System.Diagnostics;

namespace BrireVel
{
	public class Misc
	{
		internal Misc() {}

		public static void ExceptionFudge(string strWhere, Exception ex)
		{
			Trace.WriteLine(strWhere + " " + ex);
		}
	}
}
