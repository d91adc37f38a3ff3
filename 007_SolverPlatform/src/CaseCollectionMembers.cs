/*
 * The rest of CaseCollection: the cases by position, each item made once and kept in the Hashtable;
 * with no native collection behind it, it is empty. Destruct releases the items and the native
 * collection.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SolverPlatform
{
	public sealed partial class CaseCollection
	{
		internal unsafe CaseCollection(CCaseCollection* pCollection)
		{
			this.m_pCaseCollection = pCollection;
			this.m_phCases = new Hashtable();
		}

		public unsafe int Count
		{
			get
			{
				return this.m_pCaseCollection == null ? 0 : Module1.Collection_Count(this.m_pCaseCollection);
			}
		}

		public unsafe Case this[int nIndex]
		{
			get
			{
				if (nIndex < 0 || nIndex >= this.Count)
				{
					throw new SolverException(APIerr.Collection_Index);
				}
				Case pCached = (Case)this.m_phCases[nIndex];
				if (pCached == null)
				{
					Case pItem = new Case(this, nIndex);
					this.m_phCases[nIndex] = pItem;
					pCached = pItem;
				}
				return pCached;
			}
		}

		private unsafe void Destruct([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				if (this.m_phCases != null)
				{
					foreach (Case pItem in this.m_phCases.Values)
					{
						pItem.InternalDispose();
					}
					this.m_phCases.Clear();
				}
				if (this.m_pCaseCollection != null)
				{
					Module1.Object_Delete(this.m_pCaseCollection);
				}
				this.m_pCaseCollection = null;
			}
		}
	}
}
