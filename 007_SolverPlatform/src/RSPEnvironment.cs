/*
 * Opens the engine environment for a session id (a GUID) and switches it in or out of RSP mode.
 * The mode belongs to the engine, so it outlasts this object.
 */
using System;

namespace SolverPlatform
{
	public sealed class RSPEnvironment : IDisposable
	{
		public RSPEnvironment(string strSessionId)
		{
			SolverException.Check(Module1.Environment_Open(strSessionId));
		}

		public bool RSPMode
		{
			get
			{
				return Module1.Environment_GetRSPMode();
			}
			set
			{
				Module1.Environment_SetRSPMode(value);
			}
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}
	}
}
