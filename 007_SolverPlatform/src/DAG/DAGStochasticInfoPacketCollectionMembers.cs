/*
 * The rest of DAGStochasticInfoPacketCollection: the stochastic info packets by position, each item made once and kept in the Hashtable;
 * with no native collection behind it, it is empty. Destruct releases the items and the native
 * collection.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SolverPlatform.DAG
{
	public sealed partial class DAGStochasticInfoPacketCollection
	{
		internal unsafe DAGStochasticInfoPacketCollection(CDAGStochasticInfoPacketCollection* pCollection)
		{
			this.m_pCollection = pCollection;
			this.m_phPackets = new Hashtable();
		}

		public unsafe int Count
		{
			get
			{
				return this.m_pCollection == null ? 0 : Module1.Collection_Count(this.m_pCollection);
			}
		}

		public unsafe DAGStochasticInfoPacket this[int nIndex]
		{
			get
			{
				if (nIndex < 0 || nIndex >= this.Count)
				{
					throw new SolverException(APIerr.Collection_Index);
				}
				DAGStochasticInfoPacket pCached = (DAGStochasticInfoPacket)this.m_phPackets[nIndex];
				if (pCached == null)
				{
					DAGStochasticInfoPacket pItem = new DAGStochasticInfoPacket();
					pItem.m_pSIP = (CDAGStochasticInfoPacket*)Module1.Collection_Item(this.m_pCollection, nIndex);
					this.m_phPackets[nIndex] = pItem;
					pCached = pItem;
				}
				return pCached;
			}
		}

		private unsafe void Destruct([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				if (this.m_phPackets != null)
				{
					foreach (DAGStochasticInfoPacket pItem in this.m_phPackets.Values)
					{
						pItem.InternalDispose();
					}
					this.m_phPackets.Clear();
				}
				if (this.m_pCollection != null)
				{
					Module1.Object_Delete(this.m_pCollection);
				}
				this.m_pCollection = null;
			}
		}
	}
}
