/*
 * A rows by columns block of doubles the engine returned, such as the percentiles of a function's
 * cells (one row per cell).
 */
namespace SolverPlatform
{
	public sealed class DoubleMatrix
	{
		private double[,] m_arrValues;

		internal DoubleMatrix(double[,] arrValues)
		{
			this.m_arrValues = arrValues;
		}

		public int Rows
		{
			get
			{
				return this.m_arrValues.GetLength(0);
			}
		}

		public int Columns
		{
			get
			{
				return this.m_arrValues.GetLength(1);
			}
		}

		public double this[int nRow, int nCol]
		{
			get
			{
				if (nRow < 0 || nRow >= this.Rows || nCol < 0 || nCol >= this.Columns)
				{
					throw new SolverException(APIerr.Array_Bounds);
				}
				return this.m_arrValues[nRow, nCol];
			}
		}
	}
}
