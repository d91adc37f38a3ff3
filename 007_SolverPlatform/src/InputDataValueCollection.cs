/*
 * Keeps only the InputData it belongs to, fixed when it is constructed, and reads and writes its
 * cells as numbers in the engine: one cell by [row, column], or all of them through Array.
 */
using System;
using System.Globalization;

namespace SolverPlatform
{
	public sealed class InputDataValueCollection
	{
		internal InputData m_pInput;

		internal InputDataValueCollection(InputData pInput)
		{
			this.m_pInput = pInput;
		}

		public unsafe double this[int nRow, int nCol]
		{
			get
			{
				object value;
				SolverException.Check(Module1.InputData_GetValue(this.m_pInput.InternalObject(), nRow, nCol, out value));
				if (value is double)
				{
					return (double)value;
				}
				throw new SolverException(APIerr.Invalid_Value, "Cell (" + nRow + ", " + nCol + ") of " + this.m_pInput.Name + " holds the text \"" + value + "\", not a number.");
			}
			set
			{
				SolverException.Check(Module1.InputData_SetValue(this.m_pInput.InternalObject(), nRow, nCol, value));
			}
		}

		public double[,] Array
		{
			get
			{
				double[,] arrValues = new double[this.m_pInput.Rows, this.m_pInput.Columns];
				for (int nRow = 0; nRow < arrValues.GetLength(0); nRow++)
				{
					for (int nCol = 0; nCol < arrValues.GetLength(1); nCol++)
					{
						arrValues[nRow, nCol] = this[nRow, nCol];
					}
				}
				return arrValues;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				if (value.GetLength(0) != this.m_pInput.Rows || value.GetLength(1) != this.m_pInput.Columns)
				{
					throw new SolverException(APIerr.WrongArraySize, "The array is " + value.GetLength(0) + " x " + value.GetLength(1) + "; " + this.m_pInput.Name + " is " + this.m_pInput.Rows + " x " + this.m_pInput.Columns + ".");
				}
				for (int nRow = 0; nRow < value.GetLength(0); nRow++)
				{
					for (int nCol = 0; nCol < value.GetLength(1); nCol++)
					{
						this[nRow, nCol] = value[nRow, nCol];
					}
				}
			}
		}
	}
}
