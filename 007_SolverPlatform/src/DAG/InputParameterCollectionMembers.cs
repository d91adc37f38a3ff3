/*
 * The rest of InputParameterCollection: the input parameters by position, each item made once and kept in the Hashtable;
 * with no native collection behind it, it is empty. Destruct releases the items and the native
 * collection.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SolverPlatform.DAG
{
	public sealed partial class InputParameterCollection
	{
		internal unsafe InputParameterCollection(CInputParameterCollection* pCollection)
		{
			this.m_pCollection = pCollection;
			this.m_phParameters = new Hashtable();
		}

		public unsafe int Count
		{
			get
			{
				return this.m_pCollection == null ? 0 : Module1.Collection_Count(this.m_pCollection);
			}
		}

		public unsafe InputParameter this[int nIndex]
		{
			get
			{
				if (nIndex < 0 || nIndex >= this.Count)
				{
					throw new SolverException(APIerr.Collection_Index);
				}
				InputParameter pCached = (InputParameter)this.m_phParameters[nIndex];
				if (pCached == null)
				{
					InputParameter pItem = new InputParameter();
					pItem.m_pIP = (CInputParameter*)Module1.Collection_Item(this.m_pCollection, nIndex);
					this.m_phParameters[nIndex] = pItem;
					pCached = pItem;
				}
				return pCached;
			}
		}

		private unsafe void Destruct([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				if (this.m_phParameters != null)
				{
					foreach (InputParameter pItem in this.m_phParameters.Values)
					{
						pItem.InternalDispose();
					}
					this.m_phParameters.Clear();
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
