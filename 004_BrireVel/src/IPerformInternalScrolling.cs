/*
 * Implemented by parts that scroll their own content by a given size when switched on.
 */
using System.Drawing;

namespace BrireVel
{
	public interface IPerformInternalScrolling
	{
		bool SwitchedOn
		{
			get;
		}

		void DoScroll(Size size);
	}
}
