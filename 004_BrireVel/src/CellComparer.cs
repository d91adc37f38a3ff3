/*
 * Default order for sorting grid rows by a key cell: missing cells and empty values come first,
 * values of one comparable type compare as themselves, anything else by its display text.
 */
using System;
using System.Collections;

namespace BrireVel
{
	public class CellComparer : IComparer
	{
		public virtual int Compare(object x, object y)
		{
			CellAbstract cellX = (CellAbstract)x;
			CellAbstract cellY = (CellAbstract)y;
			object valX = (cellX == null) ? null : cellX.Value;
			object valY = (cellY == null) ? null : cellY.Value;
			if (valX == null)
				return (valY == null) ? 0 : -1;
			if (valY == null)
				return 1;
			if (valX is IComparable && valX.GetType() == valY.GetType())
				return ((IComparable)valX).CompareTo(valY);
			return string.Compare(cellX.DisplayText, cellY.DisplayText, StringComparison.CurrentCulture);
		}
	}
}
