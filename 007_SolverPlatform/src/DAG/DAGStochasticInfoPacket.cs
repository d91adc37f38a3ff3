/*
 * Wraps one native stochastic info packet whose pointer starts null; Dispose(true) and
 * Destruct(true) both release it through InternalDispose.
 */
using System;
using System.Runtime.InteropServices;

namespace SolverPlatform.DAG
{
	public sealed partial class DAGStochasticInfoPacket : IDisposable
	{
		internal unsafe CDAGStochasticInfoPacket* m_pSIP;

		public unsafe DAGStochasticInfoPacket()
		{
			this.m_pSIP = null;
		}

		/// <summary>
		/// Releases nothing unless disposing is true.
		/// </summary>
		private void Destruct([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.InternalDispose();
			}
		}

		protected void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			if (A_0)
			{
				this.InternalDispose();
				GC.SuppressFinalize(this);
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
}
