/*
 * The rest of ExcelCustomDataCollection: the custom data entries by position, each item made once and kept in the Hashtable;
 * with no native collection behind it, it is empty. Destruct releases the items and the native
 * collection.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SolverPlatform.Data
{
	public sealed partial class ExcelCustomDataCollection
	{
		internal unsafe ExcelCustomDataCollection(CExcelCustomDataCollection* pCollection)
		{
			this.m_pCustDataColl = pCollection;
			this.m_phCustData = new Hashtable();
		}

		public unsafe int Count
		{
			get
			{
				return this.m_pCustDataColl == null ? 0 : Module1.Collection_Count(this.m_pCustDataColl);
			}
		}

		public unsafe ExcelCustomData this[int nIndex]
		{
			get
			{
				if (nIndex < 0 || nIndex >= this.Count)
				{
					throw new SolverException(APIerr.Collection_Index);
				}
				ExcelCustomData pCached = (ExcelCustomData)this.m_phCustData[nIndex];
				if (pCached == null)
				{
					ExcelCustomData pItem = new ExcelCustomData();
					pItem.m_pCustData = (CExcelCustomData*)Module1.Collection_Item(this.m_pCustDataColl, nIndex);
					this.m_phCustData[nIndex] = pItem;
					pCached = pItem;
				}
				return pCached;
			}
		}

		private unsafe void Destruct([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				if (this.m_phCustData != null)
				{
					foreach (ExcelCustomData pItem in this.m_phCustData.Values)
					{
						pItem.InternalDispose();
					}
					this.m_phCustData.Clear();
				}
				if (this.m_pCustDataColl != null)
				{
					Module1.Object_Delete(this.m_pCustDataColl);
				}
				this.m_pCustDataColl = null;
			}
		}
	}
}
