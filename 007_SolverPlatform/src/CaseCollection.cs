/*
 * Presents a native case collection as IEnumerable and IDisposable, keeping a Hashtable beside the
 * native pointer; Dispose(true) runs Destruct.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SolverPlatform
{
	public sealed partial class CaseCollection : IDisposable, IEnumerable
	{
		internal unsafe CCaseCollection* m_pCaseCollection;
		private Hashtable m_phCases;

		public IEnumerator GetEnumerator()
		{
			// Each call builds a new enumerator, so separate foreach loops keep separate
			// positions.
			return new CaseCollectionEnumerator(this);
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
