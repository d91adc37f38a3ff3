/*
 * Gives foreach a positional walk over an ExcelCustomDataCollection: MoveNext advances a counter
 * and tests it against Count, and Current reads the collection's indexer at that counter.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SolverPlatform.Data
{
	public sealed class ExcelCustomDataCollectionEnumerator : IEnumerator
	{
		private ExcelCustomDataCollection m_pCustomDataCollection;
		private int m_nIndex;

		internal ExcelCustomDataCollectionEnumerator(ExcelCustomDataCollection pCustomDataCollection)
		{
			unsafe
			{
				this.m_pCustomDataCollection = pCustomDataCollection;
				// Starts at -1, before the first entry; Reset restores this, so the next MoveNext
				// yields index 0.
				this.m_nIndex = -1;
			}
		}

		public object Current
		{
			get
			{
				unsafe
				{
					object instance = this.m_pCustomDataCollection[this.m_nIndex];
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
				// Count is reread on every step, so entries added or removed during the walk
				// change where it stops.
				bool result = this.m_nIndex < this.m_pCustomDataCollection.Count;
				GC.KeepAlive(this);
				return result;
			}
		}
	}
}
