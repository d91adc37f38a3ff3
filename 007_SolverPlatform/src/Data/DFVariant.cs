/*
 * One cell of a data frame. Each As... property reads the cell on every access and converts it,
 * and each write goes straight to the cell.
 */
using System;
using System.Globalization;

namespace SolverPlatform.Data
{
	public sealed class DFVariant
	{
		private DataFrame m_pFrame;
		private int m_nRow;
		private int m_nCol;

		internal DFVariant(DataFrame pFrame, int nRow, int nCol)
		{
			this.m_pFrame = pFrame;
			this.m_nRow = nRow;
			this.m_nCol = nCol;
		}

		public object AsObject
		{
			get
			{
				return this.m_pFrame.get_ValueAsObject(this.m_nRow, this.m_nCol);
			}
			set
			{
				this.m_pFrame.set_ValueAsObject(this.m_nRow, this.m_nCol, value);
			}
		}

		public string AsString
		{
			get
			{
				return Convert.ToString(this.AsObject, CultureInfo.CurrentCulture);
			}
			set
			{
				this.AsObject = value;
			}
		}

		public int AsInt32
		{
			get
			{
				return Convert.ToInt32(this.AsObject, CultureInfo.CurrentCulture);
			}
			set
			{
				this.AsObject = value;
			}
		}

		public double AsDouble
		{
			get
			{
				return Convert.ToDouble(this.AsObject, CultureInfo.CurrentCulture);
			}
			set
			{
				this.AsObject = value;
			}
		}
	}
}
