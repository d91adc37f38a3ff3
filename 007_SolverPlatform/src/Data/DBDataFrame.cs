/*
 * DataFrame backed by a native database frame; GetInternalDataFrame hands DataFrame code the
 * pointer from InternalObject, cast to IDataFrame*.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace SolverPlatform.Data
{
	public sealed partial class DBDataFrame : DataFrame
	{
		internal unsafe CDBDataFrame* m_pdf;
		internal bool m_bAutoCreate;

		internal sealed override unsafe IDataFrame* GetInternalDataFrame()
		{
			return (IDataFrame*)this.InternalObject();
		}

		public unsafe DBDataFrame()
		{
			this.m_pdf = null;
			this.m_bAutoCreate = false;
		}

		[HandleProcessCorruptedStateExceptions]
		protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			// With true the try returns at once and the finally runs base.Dispose(true); with
			// false control falls through to base.Dispose(false), so the base runs exactly once
			// either way.
			if (A_0)
			{
				try
				{
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}
	}
}
