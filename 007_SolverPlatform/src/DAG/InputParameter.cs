/*
 * Wraps a native input parameter together with a DFVariant value slot; both start null, and
 * disposal goes through InternalDispose.
 */
using System;
using System.Runtime.InteropServices;
using SolverPlatform;
using SolverPlatform.Data;

namespace SolverPlatform.DAG
{
	public sealed partial class InputParameter : IDisposable
	{
		internal unsafe CInputParameter* m_pIP;
		internal DFVariant m_Value;

		public unsafe InputParameter()
		{
			this.m_pIP = null;
			this.m_Value = null;
		}

		/// <summary>
		/// Does nothing when disposing is false.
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
