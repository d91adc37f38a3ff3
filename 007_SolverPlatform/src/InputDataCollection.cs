/*
 * Exposes a native input-data collection as enumerable and disposable, with a Hashtable kept
 * alongside the native pointer; Dispose(true) runs Destruct.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SolverPlatform
{
	public sealed partial class InputDataCollection : IDisposable, IEnumerable
	{
		internal unsafe CInputDataCollection* m_pInputDataCollection;
		private Hashtable m_phInputDatas;

		public IEnumerator GetEnumerator()
		{
			// A fresh enumerator per call, so nested or repeated loops do not share a position.
			return new InputDataCollectionEnumerator(this);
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
