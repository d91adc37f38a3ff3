/*
 * Wraps a native custom-data entry that only code in this assembly can construct; its pointer
 * starts null and disposal goes through InternalDispose.
 */
using System;
using System.Runtime.InteropServices;

namespace SolverPlatform.Data
{
	public sealed partial class ExcelCustomData : IDisposable
	{
		internal unsafe CExcelCustomData* m_pCustData;

		internal unsafe ExcelCustomData()
		{
			this.m_pCustData = null;
		}

		/// <summary>
		/// Releases nothing unless disposing is true.
		/// </summary>
		private void Destruct([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.InternalDispose();
			}
		}

		protected void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			if (A_0)
			{
				this.InternalDispose();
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
