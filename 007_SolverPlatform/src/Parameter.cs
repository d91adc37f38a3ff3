/*
 * Wraps a native parameter tied to a Problem and keeps buffers for its return value, value, all
 * values and bounds. The native handle can be rebound through SetInternalParameter, and instances
 * flagged as auto-created can be torn down through DisposeAutoCreated.
 */
using System;
using System.Runtime.InteropServices;
using SolverPlatform.Data;

namespace SolverPlatform
{
	public sealed partial class Parameter : IDisposable
	{
		private unsafe CParameter* m_pParameter;
		private Problem m_pProblem;
		private DoubleBufferRO m_pReturnValue;
		private DoubleBufferRO m_pValue;
		private DoubleMatrix m_pAllValues;
		private DoubleBuffer m_pLowerBound;
		private DoubleBuffer m_pUpperBound;
		internal bool m_bAutoCreate;

		private void Destruct([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.InternalDispose();
			}
		}

		/// <summary>
		/// Compares the current and new targets through ParameterPtr_Get and calls
		/// ParameterPtr_Assign only when they differ, so rebinding to the same object leaves the
		/// handle untouched.
		/// </summary>
		internal unsafe void SetInternalParameter(CParameter* par)
		{
			if (Module1.ParameterPtr_Get(this.m_pParameter) != Module1.ParameterPtr_Get(par))
			{
				Module1.ParameterPtr_Assign(this.m_pParameter, par);
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		internal unsafe CParameter* InternalObject()
		{
			return this.m_pParameter;
		}

		/// <summary>
		/// Releases only when m_bAutoCreate is set; any other instance is left as it is and is
		/// released through Dispose instead.
		/// </summary>
		internal void DisposeAutoCreated()
		{
			if (this.m_bAutoCreate)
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
