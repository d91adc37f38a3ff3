/*
 * Lets foreach walk a CaseCollection by position: MoveNext steps a counter and checks it against
 * Count, and Current reads the collection's indexer at that counter.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SolverPlatform
{
	public sealed class CaseCollectionEnumerator : IEnumerator
	{
		private CaseCollection m_pCaseCollection;
		/// <summary>
		/// Starts at -1, so the first MoveNext lands on 0, and Reset puts it back here.
		/// </summary>
		private int m_nIndex;

		internal CaseCollectionEnumerator(CaseCollection pCaseCollection)
		{
			unsafe
			{
				this.m_pCaseCollection = pCaseCollection;
				this.m_nIndex = -1;
			}
		}

		public object Current
		{
			get
			{
				unsafe
				{
					object instance = this.m_pCaseCollection[this.m_nIndex];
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
				// Count is read again on every step, so cases added or removed during the walk
				// move the stopping point.
				bool result = this.m_nIndex < this.m_pCaseCollection.Count;
				GC.KeepAlive(this);
				return result;
			}
		}
	}
}
