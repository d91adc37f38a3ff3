/*
 * HeaderScroller that can itself sit inside another scroller, with virtual RealLocation and
 * GetRealSize so subclasses can report an extent other than Size.
 */
using System.Drawing;

namespace BrireVel
{
	/// <summary>
	/// Summary description for ScrolledHeaderScroller.
	/// </summary>
	public class ScrolledHeaderScroller : HeaderScroller, IHeaderScrolled
	{
		private Point realLocation;

		public virtual Point RealLocation
		{
			get {return realLocation;}
			set {realLocation = value;}
		}
		public virtual Size GetRealSize()
		{
			return Size;
		}
		
		public ScrolledHeaderScroller():base()
		{
		}
	}
}
