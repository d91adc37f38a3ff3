/*
 * Everything a header scroller needs to draw one printed page: the page arguments of the print
 * job, the page settings, the header and footer bands in page units, the part of the scroller's
 * content this page shows (PageAbsBounds, in content pixels), the margin bounds divided by the page
 * scale (the body is drawn with that scale), the print date, the printed page number and the
 * page's row and column in the grid of pages.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;

namespace BrireVel
{
	public class PrintPageEventArgsEx : EventArgs
	{
		private PrintPageEventArgs m_PageArgs;
		private PageSettingsEx m_PageSettingsEx;
		private Rectangle m_rcHeaderBounds;
		private Rectangle m_rcFooterBounds;
		private Rectangle m_rcPageAbsBounds;
		private Rectangle m_rcScalledMargins;
		private float m_flComplexPageScale;
		private DateTime m_dtPrintDate;
		private int m_nCurrentPage;
		private int m_nRow;
		private int m_nColumn;

		public PrintPageEventArgsEx(PrintPageEventArgs pageArgs, PageSettingsEx pageSettingsEx,
			Rectangle rcHeaderBounds, Rectangle rcFooterBounds,
			Rectangle rcPageAbsBounds, Rectangle rcScalledMargins, float flComplexPageScale,
			DateTime dtPrintDate, int nCurrentPage, int nRow, int nColumn)
		{
			m_PageArgs = pageArgs;
			m_PageSettingsEx = pageSettingsEx;
			m_rcHeaderBounds = rcHeaderBounds;
			m_rcFooterBounds = rcFooterBounds;
			m_rcPageAbsBounds = rcPageAbsBounds;
			m_rcScalledMargins = rcScalledMargins;
			m_flComplexPageScale = flComplexPageScale;
			m_dtPrintDate = dtPrintDate;
			m_nCurrentPage = nCurrentPage;
			m_nRow = nRow;
			m_nColumn = nColumn;
		}

		public PrintPageEventArgs PageArgs { get { return m_PageArgs; } }
		public PageSettingsEx PageSettingsEx { get { return m_PageSettingsEx; } }
		public Rectangle HeaderBounds { get { return m_rcHeaderBounds; } }
		public Rectangle FooterBounds { get { return m_rcFooterBounds; } }
		public Rectangle PageAbsBounds { get { return m_rcPageAbsBounds; } }
		public Rectangle ScalledMargins { get { return m_rcScalledMargins; } }
		public float ComplexPageScale { get { return m_flComplexPageScale; } }
		public DateTime PrintDate { get { return m_dtPrintDate; } }
		public int CurrentPage { get { return m_nCurrentPage; } }
		public int Row { get { return m_nRow; } }
		public int Column { get { return m_nColumn; } }
	}
}
