/*
 * Presents a native collection of stochastic info packets as IEnumerable and IDisposable, with a
 * Hashtable kept beside the native pointer; disposing with true runs Destruct.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SolverPlatform.DAG
{
	public sealed partial class DAGStochasticInfoPacketCollection : IDisposable, IEnumerable
	{
		internal unsafe CDAGStochasticInfoPacketCollection* m_pCollection;
		private Hashtable m_phPackets;

		public IEnumerator GetEnumerator()
		{
			// Every call gives a separate enumerator starting before the first packet.
			return new IDAGStochasticInfoPacketCollectionEnumerator(this);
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
