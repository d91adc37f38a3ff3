/*
 * DataFrame view over a native spreadsheet frame. Cells are read and written one at a time through
 * get_Value and set_Value, and get_Item and set_Item simply forward to them. AllValues copies the
 * whole frame to or from a two-dimensional object array, cell by cell, in row-major order. The
 * column indexer is not supported and always throws.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace SolverPlatform.Data
{
	public sealed class ExcelDataFrame : DataFrame
	{
		internal unsafe CExcelDataFrame* m_pef;
		internal bool m_bAutoCreate;

		/// <summary>
		/// Unlike DBDataFrame, this returns the stored m_pef pointer directly, cast to IDataFrame*.
		/// </summary>
		internal sealed override unsafe IDataFrame* GetInternalDataFrame()
		{
			return (IDataFrame*)this.m_pef;
		}

		public unsafe ExcelDataFrame()
		{
			this.m_pef = null;
			this.m_bAutoCreate = false;
		}

		/// <summary>
		/// A frame over the cells of one model input; it is released when disposed.
		/// </summary>
		public unsafe ExcelDataFrame(InputData pInput)
		{
			this.m_pef = Module1.ExcelDataFrame_New(pInput.InternalObject());
			this.m_bAutoCreate = true;
		}

		public DFVariant get_Item(int nRow, int nCol)
		{
			return this.get_Value(nRow, nCol);
		}

		public void set_Item(int nRow, int nCol, DFVariant value)
		{
			this.set_Value(nRow, nCol, value);
		}

		[IndexerName("ColumnInternalValues")]
		public object this[int nColumn]
		{
			// Both accessors throw SolverException with Collection_Index for any column.
			get
			{
				throw new SolverException(APIerr.Collection_Index);
			}
			set
			{
				throw new SolverException(APIerr.Collection_Index);
			}
		}

		public object[,] AllValues
		{
			get
			{
				int num;
				int num2;
				// The array is sized from Rows and Cols at this point; when either is zero the
				// loops are skipped and an empty array comes back.
				object[,] array = new object[this.Rows, this.Cols];
				num = 0;
				if (num < this.Rows)
				{
					do
					{
						num2 = 0;
						if (num2 < this.Cols)
						{
							do
							{
								// Each cell goes through AsObject; for a 2×3 frame the fill order
								// is [0,0], [0,1], [0,2], then [1,0], [1,1], [1,2].
								array[num, num2] = this.get_Value(num, num2).AsObject;
								num2++;
							}
							while (num2 < this.Cols);
						}
						num++;
					}
					while (num < this.Rows);
				}
				GC.KeepAlive(this);
				return array;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				// Both dimensions must match exactly; a 3×2 array against a 2×3 frame throws
				// ArgumentException before any cell is written.
				if (value.GetLength(0) == this.Rows && value.GetLength(1) == this.Cols)
				{
					int num;
					int num2 = 0;
					if (num2 < this.Rows)
					{
						do
						{
							num = 0;
							if (num < this.Cols)
							{
								do
								{
									object obj = value[num2, num];
									// Types are matched exactly with GetType(), so only boxed int
									// and double keep a numeric form; a boxed long such as 5L
									// falls to the ToString branch and is stored as the text "5".
									// A null element is written as an empty string.
									if (obj == null)
									{
										this.get_Value(num2, num).AsString = "";
									}
									else if (obj.GetType() == typeof(int))
									{
										this.get_Value(num2, num).AsInt32 = (int)obj;
									}
									else if (obj.GetType() == typeof(double))
									{
										this.get_Value(num2, num).AsDouble = (double)obj;
									}
									else
									{
										this.get_Value(num2, num).AsString = obj.ToString();
									}
									num++;
								}
								while (num < this.Cols);
							}
							num2++;
						}
						while (num2 < this.Rows);
					}
					GC.KeepAlive(this);
					return;
				}
				else
				{
					throw new ArgumentException("Array dimensions do not match the DataFrame dimensions.");
				}
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			// With true the try returns and the finally runs base.Dispose(true); with false
			// execution reaches base.Dispose(false), so the base is called once on either path.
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
