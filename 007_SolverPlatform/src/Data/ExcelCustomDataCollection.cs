/*
 * Pairs a native custom-data collection pointer with a Hashtable; disposing with true runs
 * Destruct, and disposing with false does nothing.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SolverPlatform.Data
{
	public sealed partial class ExcelCustomDataCollection : IDisposable
	{
		internal Hashtable m_phCustData;
		internal unsafe CExcelCustomDataCollection* m_pCustDataColl;

		protected void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			if (A_0)
			{
				this.Destruct(true);
				GC.SuppressFinalize(this);
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
}
