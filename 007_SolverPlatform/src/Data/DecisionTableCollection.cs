/*
 * Makes a native decision table collection enumerable and disposable, with a Hashtable held beside
 * the native pointer; Dispose(true) runs Destruct.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SolverPlatform.Data
{
	public sealed partial class DecisionTableCollection : IDisposable, IEnumerable
	{
		internal unsafe CDecisionTableCollection* m_pDecisionTableCollection;
		private Hashtable m_phDecisions;

		/// <summary>
		/// Returns the stored native pointer as it is, with no initialization step first.
		/// </summary>
		internal unsafe CDecisionTableCollection* InternalObject()
		{
			return this.m_pDecisionTableCollection;
		}

		public IEnumerator GetEnumerator()
		{
			// A new enumerator per call, so nested loops over the same collection do not
			// interfere.
			return new DecisionTableCollectionEnumerator(this);
		}

		protected void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			if (A_0)
			{
				this.Destruct(true);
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
