/*
 * The concrete grid: GridAbstract with nothing left abstract, for callers that fill cells through
 * the [row, col] indexer and size rows and columns through Rows and Columns.
 */
namespace BrireVel
{
	public class Grid : GridAbstract
	{
		public Grid()
		{
		}
	}
}
