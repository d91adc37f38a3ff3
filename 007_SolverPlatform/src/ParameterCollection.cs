/*
 * Makes a native parameter collection usable in foreach and with using, and keeps a Hashtable next
 * to the native pointer; Dispose(true) runs Destruct.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SolverPlatform
{
	public sealed partial class ParameterCollection : IDisposable, IEnumerable
	{
		internal unsafe CParameterCollection* m_pParameterCollection;
		private Hashtable m_phParameters;

		public IEnumerator GetEnumerator()
		{
			// Every call starts a new enumerator before the first parameter, so loops never share
			// a position.
			return new ParameterCollectionEnumerator(this);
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
