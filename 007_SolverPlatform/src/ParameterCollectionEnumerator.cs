/*
 * Enumerates a ParameterCollection by index: MoveNext bumps a counter and tests it against Count,
 * and Current asks the collection's indexer for the item at that counter.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SolverPlatform
{
	public sealed class ParameterCollectionEnumerator : IEnumerator
	{
		private ParameterCollection m_pParameterCollection;
		private int m_nIndex;

		internal ParameterCollectionEnumerator(ParameterCollection pParameterCollection)
		{
			unsafe
			{
				this.m_pParameterCollection = pParameterCollection;
				// Begins at -1, before the first parameter, so the first MoveNext moves to 0.
				this.m_nIndex = -1;
			}
		}

		public object Current
		{
			get
			{
				unsafe
				{
					object instance = this.m_pParameterCollection[this.m_nIndex];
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
				// Count is fetched again each step, so parameters added or removed during a walk
				// change where it stops.
				bool result = this.m_nIndex < this.m_pParameterCollection.Count;
				GC.KeepAlive(this);
				return result;
			}
		}
	}
}
