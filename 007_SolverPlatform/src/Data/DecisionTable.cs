/*
 * Wraps a native decision table alongside a MemoryDataFrame reference; both start null, and
 * Dispose(true) and Destruct(true) release through InternalDispose.
 */
using System;
using System.Runtime.InteropServices;

namespace SolverPlatform.Data
{
	public sealed partial class DecisionTable : IDisposable
	{
		internal unsafe CDecisionTable* m_pdc;
		internal MemoryDataFrame m_pMemDF;

		public unsafe DecisionTable()
		{
			this.m_pdc = null;
			this.m_pMemDF = null;
		}

		/// <summary>
		/// Nothing is released when disposing is false.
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
