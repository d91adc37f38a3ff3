/*
 * Implemented by header parts that keep a real location and size apart from where they appear on
 * screen.
 */
using System.Drawing;

namespace BrireVel
{
	public interface IHeaderScrolled
	{
		Point RealLocation
		{
			get;
			set;
		}

		Size GetRealSize();
	}
}
