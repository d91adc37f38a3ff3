/*
 * Base for a custom-painted panel placed inside a header scroller parent, whose content can be
 * larger than the control itself. The full scrolled position is kept in RealLocation, apart from
 * the control's Location, and the conversion methods apply only the part of that shift that
 * Location does not already carry. Requests to test visibility or scroll are converted to
 * container coordinates and passed to the parent scroller. Screen and print painting both go
 * through OnPaintEx; printing moves RealLocation and RealOffset to one page's position for the
 * call and then puts them back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;


namespace BrireVel
{
	/// <summary>
	/// Summary description for LargeHeaderScrolled.
	/// </summary>
	public abstract class LargeHeaderScrolled : UserControl, IHeaderScrolled
	{
		public abstract Size GetRealSize();
	
		public enum ScrollType { None, Horizontal, Vertical };

		/// <summary>
		/// Full position of the content relative to the container; negative values mean it is
		/// scrolled past the origin, and only negative parts are used by the conversions below.
		/// </summary>
		private Point m_ptRealLocation = new Point(0,0);
		/// <summary>
		/// Drawing offset, changed only for the duration of OnPrintPage.
		/// </summary>
		private Point m_ptRealOffset = new Point(0,0);
		
		protected LargeHeaderScrolled():base()
		{
			base.AutoScroll = false;
		}

		/// <summary>
		/// Always reports false and ignores writes, so the control shows no scrollbars of its own;
		/// scrolling goes through RealLocation and the parent.
		/// </summary>
		public override bool AutoScroll
		{
			get {return false;}
			set {} // do nothing;
		}
		
		public Point RealLocation
			{
				get {return m_ptRealLocation;}
				set {m_ptRealLocation = value;}
			}
		
		public Point RealOffset
			{
				get {return m_ptRealOffset;}
				set {m_ptRealOffset = value;}
			}
		
		/// <summary>
		/// Adds the part of RealLocation not already applied through Location, counting a positive
		/// value of either as zero. Example: RealLocation.Y -500 and Location.Y -200 turn absolute
		/// Y 400 into client Y 100.
		/// </summary>
		public virtual Point AbsoluteToClient(Point absolute)
			{
				Point ptCurrent = this.Location;
				ptCurrent.Y = ptCurrent.Y>0?0:ptCurrent.Y;
				ptCurrent.X = ptCurrent.X>0?0:ptCurrent.X;

				if (RealLocation.Y<0)
				{
					absolute.Y+= RealLocation.Y - ptCurrent.Y;
				}
				if (RealLocation.X<0)
				{
					absolute.X+= RealLocation.X - ptCurrent.X;
				}

				return absolute;
			}
		
		
		/// <summary>
		/// Inverse of AbsoluteToClient against a given position: with RealLocation.Y -500 and
		/// position Y -200, client Y 100 maps back to 400.
		/// </summary>
		public virtual Point ClientToAbsoluteForControlPosition(Point absolute, Point ptPosition)
			{
				ptPosition.Y = ptPosition.Y>0?0:ptPosition.Y;
				ptPosition.X = ptPosition.X>0?0:ptPosition.X;

				if (RealLocation.Y<0)
				{
					absolute.Y-= RealLocation.Y - ptPosition.Y;
				}
				if (RealLocation.X<0)
				{
					absolute.X-= RealLocation.X - ptPosition.X;
				}

				return absolute;
			}
		
		public virtual Point ClientToAbsolute(Point absolute)
			{
				return ClientToAbsoluteForControlPosition(absolute, this.Location);
			}


		/// <summary>
		/// Shifts a point by the container's ClientToAbsolute of RealLocation, giving coordinates
		/// in the parent scroller's space.
		/// </summary>
		public Point AbsoluteToContainer(Point absolute)
		{
			Point ptCont = ScrolledContainer.ClientToAbsolute(RealLocation);
	
			absolute.Y+= ptCont.Y;
			absolute.X+= ptCont.X;

			return absolute;
		}
		
		public virtual int TopHeaderHeight
		{
			get {return 0;}
		}
		
		public virtual int LeftHeaderWidth
		{
			get {return 0;}
		}
		
		public virtual Size MinimumVisibleBodySize
		{
			get {return new Size(0,0);}
		}
		
		public IHeaderScroller ScrolledContainer
		{
			// Requires the parent to implement IHeaderScroller: any other parent throws
			// InvalidCastException, and no parent yields null, which only RecalcContainerLayout
			// checks.
			get {return (IHeaderScroller)((Control)Parent);}
		}

		public bool IsRectVisible(Rectangle rc, bool bPartialOK)
		{
			rc.Location = AbsoluteToContainer(rc.Location);
			return ScrolledContainer.IsRectVisible(rc, bPartialOK);
		}
		
		public void MakeRectVisible(Rectangle rc)
		{
			// Only full visibility returns early; a partly visible rectangle is still passed on to
			// be scrolled into view.
			if(IsRectVisible(rc, false)) return;

			rc.Location = AbsoluteToContainer(rc.Location);
			ScrolledContainer.MakeRectVisible(rc);
		}

		public void PageUp()
			{
				ScrolledContainer.PageUp();
			}
		
		public void PageDown()
			{
				ScrolledContainer.PageDown();
			}

		public void RecalcContainerLayout()
			{
				if (ScrolledContainer != null) ScrolledContainer.RecalcLayout();
			}

		protected internal virtual void OnControlScrolled(ScrollType nScrollType)
			{
			}

		protected virtual void OnPaintEx(PaintEventArgsEx e)
			{
			}
		
		/// <summary>
		/// Sealed so every repaint goes through OnPaintEx; an exception is handed to
		/// Misc.ExceptionFudge and then rethrown with its stack intact.
		/// </summary>
		protected sealed override void OnPaint(PaintEventArgs e)
			{
				try
				{
					OnPaintEx(new PaintEventArgsEx(e));
				}
				catch (Exception ex)
				{
					Misc.ExceptionFudge("< OnPaint", ex);
					throw;
				}
			}

		internal void OnPrintPage(PrintPageEventArgsEx e, Point ptDraw)
		{
			// Saved so the live scroll state can be put back after the page is painted.
			Point ptShift = RealLocation;
			Point ptOffset = RealOffset;

			Point ptLoc = ScrolledContainer.ClientToAbsolute(ptShift);

			// Found new RealOffset;
			Point ptNewRealOffset =
				new Point
					(
						(ptLoc.X > e.PageAbsBounds.X)? ptLoc.X + e.ScalledMargins.Left : e.ScalledMargins.Left,
						(ptLoc.Y > e.PageAbsBounds.Y)? ptLoc.Y + e.ScalledMargins.Top : e.ScalledMargins.Top
					);
			RealOffset = ptNewRealOffset;

			// Moves the content so the page's absolute bounds start just after the headers, never
			// past zero. Example: ptLoc.X 100, page X 600 and LeftHeaderWidth 50 give -450;
			// ptLoc.X 700 would give 150, clamped to 0.
			Point ptNewRealLoation =
				new Point
					(
						ptLoc.X - (e.PageAbsBounds.X - LeftHeaderWidth),
						ptLoc.Y - (e.PageAbsBounds.Y - TopHeaderHeight)
					);
			ptNewRealLoation.X = ptNewRealLoation.X > 0 ? 0 : ptNewRealLoation.X;
			ptNewRealLoation.Y = ptNewRealLoation.Y > 0 ? 0 : ptNewRealLoation.Y;
			
			RealLocation = ptNewRealLoation;

			if (e.PageSettingsEx.PrintBackground)
			{
				// Background fill: the real extent at the new location, moved by the page origin
				// and RealOffset and cut to the scaled margin size.
				Rectangle rcMargins = new Rectangle(RealLocation, GetRealSize());
				rcMargins.X+=e.PageAbsBounds.Left;
				rcMargins.Y+=e.PageAbsBounds.Top;
				
				rcMargins.Width-=e.PageAbsBounds.Left;
				rcMargins.Height-=e.PageAbsBounds.Top;

				rcMargins.X+=RealOffset.X;
				rcMargins.Y+=RealOffset.Y;
				
				rcMargins.Width=Math.Min(e.ScalledMargins.Width, rcMargins.Width);
				rcMargins.Height=Math.Min(e.ScalledMargins.Height, rcMargins.Height);

				using (Brush brush = new SolidBrush(this.BackColor))
				{
					e.PageArgs.Graphics.FillRectangle(brush, rcMargins);
				}
			}

			// The clip rectangle is the scaled margin size placed at the page origin; the print
			// arguments go along with the true flag.
			OnPaintEx (new PaintEventArgsEx(
				new PaintEventArgs(e.PageArgs.Graphics, new Rectangle(e.PageArgs.PageBounds.Location, e.ScalledMargins.Size)), 
				true,
				e));

			// Restores the on-screen state so later painting and coordinate mapping are not left
			// at the printed page's position.
			RealOffset = ptOffset;
			RealLocation = ptShift;
		}
	}
}
