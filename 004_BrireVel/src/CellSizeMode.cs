/*
 * Selects whether a cell size operation applies to rows or columns.
 */
namespace BrireVel
{
	internal enum CellSizeMode
	{
		Row = 0,
		Col = 1
	}
}
