/*
 * Walks a DAGStochasticInfoPacketCollection by position: MoveNext increments a counter and tests
 * it against Count, and Current returns the collection's item at that counter.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SolverPlatform.DAG
{
	public sealed class IDAGStochasticInfoPacketCollectionEnumerator : IEnumerator
	{
		private DAGStochasticInfoPacketCollection m_pCollection;
		private int m_nIndex;

		internal IDAGStochasticInfoPacketCollectionEnumerator(DAGStochasticInfoPacketCollection pCollection)
		{
			unsafe
			{
				this.m_pCollection = pCollection;
				// -1 marks the spot before the first packet, so the first MoveNext yields index 0.
				this.m_nIndex = -1;
			}
		}

		public object Current
		{
			get
			{
				unsafe
				{
					object instance = this.m_pCollection[this.m_nIndex];
					GC.KeepAlive(this);
					return instance;
				}
			}
		}

		public void Reset()
		{
			unsafe
			{
				this.m_nIndex = -1;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool MoveNext()
		{
			unsafe
			{
				this.m_nIndex++;
				// Count is reread on each call, so packets added or removed mid-walk move where
				// iteration ends.
				bool result = this.m_nIndex < this.m_pCollection.Count;
				GC.KeepAlive(this);
				return result;
			}
		}
	}
}
