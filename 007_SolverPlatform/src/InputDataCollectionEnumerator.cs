/*
 * Gives foreach a by-index walk over an InputDataCollection: MoveNext advances a counter and
 * compares it with Count, and Current fetches the item at that counter through the collection's
 * indexer.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SolverPlatform
{
	public sealed class InputDataCollectionEnumerator : IEnumerator
	{
		private InputDataCollection m_pInputDataCollection;
		private int m_nIndex;

		internal InputDataCollectionEnumerator(InputDataCollection pInputDataCollection)
		{
			unsafe
			{
				this.m_pInputDataCollection = pInputDataCollection;
				// -1 means before the first item, so the first MoveNext yields index 0.
				this.m_nIndex = -1;
			}
		}

		public object Current
		{
			get
			{
				unsafe
				{
					object instance = this.m_pInputDataCollection[this.m_nIndex];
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
				// Count is reread on each call, so a collection that changes size mid-walk shifts
				// where iteration ends.
				bool result = this.m_nIndex < this.m_pInputDataCollection.Count;
				GC.KeepAlive(this);
				return result;
			}
		}
	}
}
