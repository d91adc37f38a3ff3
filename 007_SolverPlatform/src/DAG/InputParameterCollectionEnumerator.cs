/*
 * Iterates an InputParameterCollection by index for foreach: MoveNext advances a counter and
 * checks it against Count, and Current reads the indexer at that counter.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SolverPlatform.DAG
{
	public sealed class InputParameterCollectionEnumerator : IEnumerator
	{
		private InputParameterCollection m_pCollection;
		private int m_nIndex;

		internal InputParameterCollectionEnumerator(InputParameterCollection pCollection)
		{
			unsafe
			{
				this.m_pCollection = pCollection;
				// Starts before the first parameter at -1, and Reset restores that value.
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
				// Count is read anew each step, so a collection that changes size during iteration
				// changes the end point.
				bool result = this.m_nIndex < this.m_pCollection.Count;
				GC.KeepAlive(this);
				return result;
			}
		}
	}
}
