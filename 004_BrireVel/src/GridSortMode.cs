/*
 * Sort direction of a grid: none, ascending or descending.
 */
namespace BrireVel
{
	public enum GridSortMode
	{
		None = 0,
		Ascending = 1,
		Descending = 2
	}
}
