/*
 * Gives the header height and width, header scroll positions with an optional offset, and switches
 * for scrolling header rows and columns, along with the control being scrolled.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BrireVel
{
	public interface IHeaderScroll
	{
		int HeaderHeight
		{
			get;
		}

		int HeaderWidth
		{
			get;
		}

		Point HeaderScrollPosition();
		Point HeaderScrollPosition(Point offset);
		bool EnableHeaderRowsScrolling
		{
			get;
			set;
		}
		
		bool EnableHeaderColumnsScrolling
		{
			get;
			set;
		}

		Control ScrolledControl
		{
			get;
		}
	}
}
