/*
 * The menu items a cell adds to the grid's context menu at the next popup.
 */
using System.Collections;

namespace BrireVel
{
	public class MenuCollection : CollectionBase
	{
	}
}
