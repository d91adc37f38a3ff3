/*
 * The cube collection slot of a DAG model; nothing in this assembly fills it, so it holds no
 * native object and Dispose has nothing to release.
 */
using System;

namespace SolverPlatform.DAG
{
	public sealed class DAGCubeCollection : IDisposable
	{
		internal DAGCubeCollection()
		{
		}

		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}
	}
}
