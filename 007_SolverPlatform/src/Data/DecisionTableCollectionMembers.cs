/*
 * The rest of DecisionTableCollection: the decision tables by position, each item made once and kept in the Hashtable;
 * with no native collection behind it, it is empty. Destruct releases the items and the native
 * collection.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SolverPlatform.Data
{
	public sealed partial class DecisionTableCollection
	{
		internal unsafe DecisionTableCollection(CDecisionTableCollection* pCollection)
		{
			this.m_pDecisionTableCollection = pCollection;
			this.m_phDecisions = new Hashtable();
		}

		public unsafe int Count
		{
			get
			{
				return this.m_pDecisionTableCollection == null ? 0 : Module1.Collection_Count(this.m_pDecisionTableCollection);
			}
		}

		public unsafe DecisionTable this[int nIndex]
		{
			get
			{
				if (nIndex < 0 || nIndex >= this.Count)
				{
					throw new SolverException(APIerr.Collection_Index);
				}
				DecisionTable pCached = (DecisionTable)this.m_phDecisions[nIndex];
				if (pCached == null)
				{
					DecisionTable pItem = new DecisionTable();
					pItem.m_pdc = (CDecisionTable*)Module1.Collection_Item(this.m_pDecisionTableCollection, nIndex);
					this.m_phDecisions[nIndex] = pItem;
					pCached = pItem;
				}
				return pCached;
			}
		}

		private unsafe void Destruct([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				if (this.m_phDecisions != null)
				{
					foreach (DecisionTable pItem in this.m_phDecisions.Values)
					{
						pItem.InternalDispose();
					}
					this.m_phDecisions.Clear();
				}
				if (this.m_pDecisionTableCollection != null)
				{
					Module1.Object_Delete(this.m_pDecisionTableCollection);
				}
				this.m_pDecisionTableCollection = null;
			}
		}
	}
}
