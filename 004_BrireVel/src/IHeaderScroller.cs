/*
 * Scrolling contract modelled on ScrollableControl. It provides rectangle visibility tests,
 * paging, layout recalculation, client-to-absolute point mapping, scroll position and size, and
 * the hosted child controls.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BrireVel
{
	//don't want to inherit from ScrollableControl
	//so just mimic its behavior here
	public interface IHeaderScroller
	{
		bool IsRectVisible(Rectangle rc, bool bPartialOK);
		void MakeRectVisible(Rectangle rc);
		void PageUp();
		void PageDown();

		void RecalcLayout();
		Point ClientToAbsolute(Point point);

		bool EnableUnmanagedScrollOptimization
		{
			get;
			set;
		}

		Control.ControlCollection Controls
		{
			get;
		}

		Size ClientSize
		{
			get;
		}

		Point ScrollPosition
		{
			get;
			set;
		}

		Size ScrollSize
		{
			get;
		}
	}
}
