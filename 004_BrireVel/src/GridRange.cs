/*
 * A rectangular block of grid positions, bounds included.
 */
namespace BrireVel
{
	public struct GridRange
	{
		public int StartRow;
		public int StartCol;
		public int EndRow;
		public int EndCol;
	}
}
