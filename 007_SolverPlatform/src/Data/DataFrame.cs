/*
 * Base of the data frames: a grid of cells in the engine, reached through the IDataFrame pointer
 * each subclass supplies. Cells are read and written one at a time as objects (a double for a
 * number, a string for text) or through a DFVariant. Dispose(true) releases the native frame once.
 */
using System;
using System.Runtime.InteropServices;

namespace SolverPlatform.Data
{
	public abstract class DataFrame : IDisposable
	{
		private bool m_bReleased;

		internal abstract unsafe IDataFrame* GetInternalDataFrame();

		public unsafe int Rows
		{
			get
			{
				return Module1.DataFrame_Rows(this.GetInternalDataFrame());
			}
		}

		public unsafe int Cols
		{
			get
			{
				return Module1.DataFrame_Cols(this.GetInternalDataFrame());
			}
		}

		public DFVariant get_Value(int nRow, int nCol)
		{
			return new DFVariant(this, nRow, nCol);
		}

		public void set_Value(int nRow, int nCol, DFVariant value)
		{
			this.set_ValueAsObject(nRow, nCol, value.AsObject);
		}

		public unsafe object get_ValueAsObject(int nRow, int nCol)
		{
			object value;
			SolverException.Check(Module1.DataFrame_GetValue(this.GetInternalDataFrame(), nRow, nCol, out value));
			return value;
		}

		public unsafe void set_ValueAsObject(int nRow, int nCol, object value)
		{
			SolverException.Check(Module1.DataFrame_SetValue(this.GetInternalDataFrame(), nRow, nCol, value));
		}

		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			if (A_0 && !this.m_bReleased)
			{
				this.m_bReleased = true;
				IDataFrame* pFrame = this.GetInternalDataFrame();
				if (pFrame != null)
				{
					Module1.DataFrame_Delete(pFrame);
				}
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
