/*
 * Prints the content of one header scroller, cut into a grid of pages. It prints on its own, or as
 * one job of HeaderPrintDocuments, which calls the OnParent… methods and FirstInit instead of the
 * PrintDocument overrides. FirstInit lays the pages out from the first page's margins: the page
 * scale comes from the page settings (a fixed percentage, or fit to a number of pages), each page
 * shows the margin bounds divided by that scale of content, and consecutive pages overlap by
 * PageOverlapping. Pages are taken over then down (across first) or down then over, and when a
 * page range is set only those page numbers are printed. The header band sits in the top margin
 * above the header gap, the footer band in the bottom margin below the footer gap.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Printing;

namespace BrireVel.Printing
{
	public class HeaderPrintDocument : PrintDocument
	{
		private HeaderScroller m_HeaderScroller;
		private PageSettingsEx m_PageSettingsEx = new PageSettingsEx();

		/// <summary>
		/// Zero-based index among the pages to print, advanced by the standalone print loop and
		/// set by HeaderPrintDocuments for its jobs.
		/// </summary>
		private int m_nCurrentAbsPage = 0;
		private bool m_bFirstInit = false;
		private DateTime m_dtPrintDate = DateTime.Now;

		// Layout found by FirstInit
		private float m_flScale = 1f;
		private Rectangle m_rcScalledMargins;
		private Size m_sizeStep;
		private int m_nPageColumns = 1;
		private int m_nPageRows = 1;
		/// <summary>
		/// Zero-based layout indices of the pages to print, in print order.
		/// </summary>
		private ArrayList m_arrPages = new ArrayList();

		public HeaderPrintDocument(HeaderScroller headerScroller)
		{
			m_HeaderScroller = headerScroller;
			PageSettingsEx = m_PageSettingsEx;
		}

		public PageSettingsEx PageSettingsEx
		{
			get { return m_PageSettingsEx; }
			set
			{
				m_PageSettingsEx = value;
				PrinterSettings = value.PrinterSettings;
				DefaultPageSettings = value.PageSettings;
			}
		}

		/// <summary>
		/// Number of pages to print; 1 until FirstInit has laid the pages out.
		/// </summary>
		public int PagesCount
		{
			get { return m_bFirstInit ? m_arrPages.Count : 1; }
		}

		public int CurrentAbsPage
		{
			get { return m_nCurrentAbsPage; }
			set { m_nCurrentAbsPage = value; }
		}

		/// <summary>
		/// Lays out the pages for the margins of the first page. Example: content 1000 by 300 at
		/// 100% on margins 650 by 900 with overlap 80 gives a step of 570 and 2 pages across, 1
		/// down.
		/// </summary>
		public void FirstInit(PrintPageEventArgs e)
		{
			Size sizeDocument = m_HeaderScroller.RealScrolledContainerSize() + new Size(1, 1);
			Rectangle rcMargins = e.MarginBounds;
			m_flScale = m_PageSettingsEx.CalculateComplexPageScale(sizeDocument, rcMargins.Size);
			if (m_flScale <= 0 || float.IsInfinity(m_flScale) || float.IsNaN(m_flScale))
				m_flScale = 1f;
			m_rcScalledMargins = new Rectangle(
				(int)(rcMargins.Left / m_flScale), (int)(rcMargins.Top / m_flScale),
				(int)(rcMargins.Width / m_flScale), (int)(rcMargins.Height / m_flScale));
			m_sizeStep = new Size(
				Math.Max(1, m_rcScalledMargins.Width - m_PageSettingsEx.PageOverlapping.Width),
				Math.Max(1, m_rcScalledMargins.Height - m_PageSettingsEx.PageOverlapping.Height));
			m_nPageColumns = 1 + CeilDiv(sizeDocument.Width - m_rcScalledMargins.Width, m_sizeStep.Width);
			m_nPageRows = 1 + CeilDiv(sizeDocument.Height - m_rcScalledMargins.Height, m_sizeStep.Height);

			m_arrPages.Clear();
			int nLayoutPages = m_nPageColumns * m_nPageRows;
			ArrayList arrPrinted = m_PageSettingsEx.PageRangeAll ? null : m_PageSettingsEx.GetPrintedPages();
			if (arrPrinted == null)
			{
				for (int i = 0; i < nLayoutPages; i++)
					m_arrPages.Add(i);
			}
			else
			{
				// Page numbers are one-based; numbers past the last page are dropped.
				foreach (int nPage in arrPrinted)
					if (nPage <= nLayoutPages)
						m_arrPages.Add(nPage - 1);
			}
			m_bFirstInit = true;
		}

		private static int CeilDiv(int nLength, int nStep)
		{
			if (nLength <= 0)
				return 0;
			return (nLength + nStep - 1) / nStep;
		}

		public void OnParentBeginPrint(PrintEventArgs e)
		{
			m_nCurrentAbsPage = 0;
			m_bFirstInit = false;
			m_dtPrintDate = DateTime.Now;
		}

		public void OnParentEndPrint(PrintEventArgs e)
		{
			m_bFirstInit = false;
		}

		public void OnParentQueryPageSettings(QueryPageSettingsEventArgs e)
		{
			e.PageSettings = (PageSettings)m_PageSettingsEx.PageSettings.Clone();
		}

		/// <summary>
		/// Prints the current page as part of HeaderPrintDocuments, which has already stored the
		/// page's number in FirstPageNumber.
		/// </summary>
		public void OnParentPrintPage(PrintPageEventArgs e)
		{
			PrintPage(e, m_PageSettingsEx.FirstPageNumber);
		}

		/// <summary>
		/// Maps the current page to its row and column, over then down or down then over, and
		/// lets the header scroller draw it.
		/// </summary>
		private void PrintPage(PrintPageEventArgs e, int nPageNumber)
		{
			if (m_nCurrentAbsPage < 0 || m_nCurrentAbsPage >= m_arrPages.Count)
				return;
			int nLayout = (int)m_arrPages[m_nCurrentAbsPage];
			int nRow, nColumn;
			if (m_PageSettingsEx.PrintOverThenDown)
			{
				nRow = nLayout / m_nPageColumns;
				nColumn = nLayout % m_nPageColumns;
			}
			else
			{
				nRow = nLayout % m_nPageRows;
				nColumn = nLayout / m_nPageRows;
			}
			Rectangle rcMargins = e.MarginBounds;
			Rectangle rcHeader = new Rectangle(rcMargins.Left,
				rcMargins.Top - m_PageSettingsEx.HeaderGap - m_PageSettingsEx.HeaderHeight,
				rcMargins.Width, m_PageSettingsEx.HeaderHeight);
			Rectangle rcFooter = new Rectangle(rcMargins.Left,
				rcMargins.Bottom + m_PageSettingsEx.FooterGap,
				rcMargins.Width, m_PageSettingsEx.FooterHeight);
			Rectangle rcPageAbs = new Rectangle(nColumn * m_sizeStep.Width, nRow * m_sizeStep.Height,
				m_rcScalledMargins.Width, m_rcScalledMargins.Height);

			m_HeaderScroller.OnPrintPage(new PrintPageEventArgsEx(e, m_PageSettingsEx,
				rcHeader, rcFooter, rcPageAbs, m_rcScalledMargins, m_flScale,
				m_dtPrintDate, nPageNumber, nRow, nColumn));
		}

		protected override void OnBeginPrint(PrintEventArgs e)
		{
			base.OnBeginPrint(e);
			OnParentBeginPrint(e);
		}

		protected override void OnEndPrint(PrintEventArgs e)
		{
			base.OnEndPrint(e);
			OnParentEndPrint(e);
		}

		protected override void OnQueryPageSettings(QueryPageSettingsEventArgs e)
		{
			base.OnQueryPageSettings(e);
			OnParentQueryPageSettings(e);
		}

		/// <summary>
		/// Standalone printing: pages are numbered from FirstPageNumber.
		/// </summary>
		protected override void OnPrintPage(PrintPageEventArgs e)
		{
			base.OnPrintPage(e);
			if (!m_bFirstInit)
				FirstInit(e);
			PrintPage(e, m_PageSettingsEx.FirstPageNumber + m_nCurrentAbsPage);
			m_nCurrentAbsPage++;
			e.HasMorePages = m_nCurrentAbsPage < PagesCount;
		}
	}
}
