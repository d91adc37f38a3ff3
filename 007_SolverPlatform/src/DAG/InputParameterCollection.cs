/*
 * Exposes a native input-parameter collection as enumerable and disposable, with a Hashtable held
 * beside the native pointer; Dispose(true) runs Destruct.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SolverPlatform.DAG
{
	public sealed partial class InputParameterCollection : IDisposable, IEnumerable
	{
		internal unsafe CInputParameterCollection* m_pCollection;
		private Hashtable m_phParameters;

		public IEnumerator GetEnumerator()
		{
			// Returns a new enumerator every time, so separate loops over this collection keep
			// their own positions.
			return new InputParameterCollectionEnumerator(this);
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
