/*
 * Steps through a DecisionTableCollection by index for foreach: MoveNext increments a counter and
 * compares it with Count, and Current fetches the table at that counter from the collection's
 * indexer.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SolverPlatform.Data
{
	public sealed class DecisionTableCollectionEnumerator : IEnumerator
	{
		private DecisionTableCollection m_pDecisionTableCollection;
		private int m_nIndex;

		internal DecisionTableCollectionEnumerator(DecisionTableCollection pDecisionTableCollection)
		{
			unsafe
			{
				this.m_pDecisionTableCollection = pDecisionTableCollection;
				// -1 is the position before the first table, so the first MoveNext lands on 0, and
				// Reset returns here.
				this.m_nIndex = -1;
			}
		}

		public object Current
		{
			get
			{
				unsafe
				{
					object instance = this.m_pDecisionTableCollection[this.m_nIndex];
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
				// Count is fetched each step, so tables added or removed during iteration shift
				// the end point.
				bool result = this.m_nIndex < this.m_pDecisionTableCollection.Count;
				GC.KeepAlive(this);
				return result;
			}
		}
	}
}
