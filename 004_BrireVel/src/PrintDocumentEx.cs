/*
 * Prints several header scrollers as one PrintDocument job, each through its own
 * HeaderPrintDocument and PageSettingsEx. Pages are numbered consecutively across the jobs: begin
 * and end events go to every job, the first printed page initialises them all, and each page or
 * page-settings query is routed to the job that owns the current page. PageSettingsEx pairs
 * PageSettings with PrinterSettings and adds header and footer sizes, scaling, overlap and
 * page-range options, with the parser that turns a range string into page numbers and the scale
 * calculation.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Collections;


namespace BrireVel
{
	/// <summary>
	/// Summary description for HeaderPrintDocuments.
	/// </summary>

	public class HeaderPrintDocuments : PrintDocument, IEnumerable, ICollection
	{
		/// <summary>
		/// Holds HeaderPrintDocument objects only; the indexer and every loop cast each element to
		/// that type.
		/// </summary>
		private ArrayList m_arrPrintJobs = new ArrayList();

		/// <summary>
		/// Zero-based page index across all jobs, reset in OnBeginPrint and advanced after each
		/// printed page.
		/// </summary>
		protected int m_nCurrentPage;
		
		/// <summary>
		/// Number shown on the very first page; PageToDoc adds it to the overall page index.
		/// </summary>
		private int m_nFirstPageNumber = 1;
		
		public HeaderPrintDocuments():base()
		{}

		public int Add(HeaderScroller hsc, PageSettingsEx pageSettings)
		{
			Printing.HeaderPrintDocument hpd = new Printing.HeaderPrintDocument (hsc);
			hpd.PageSettingsEx = pageSettings;

			// Returns the new job's index as given by ArrayList.Add.
			return m_arrPrintJobs.Add(hpd);
		}

		public void Insert(int nIndex, HeaderScroller hsc, PageSettingsEx pageSettings)
		{
			Printing.HeaderPrintDocument hpd = new Printing.HeaderPrintDocument (hsc);
			hpd.PageSettingsEx = pageSettings;

			m_arrPrintJobs.Insert(nIndex, hpd);
		}

		private void Clear()
		{
			m_arrPrintJobs.Clear();
		}

		public int Count
		{
			get {return m_arrPrintJobs.Count;}
		}
		
		public Printing.HeaderPrintDocument this[int nIndex]
		{
			get {return (Printing.HeaderPrintDocument)m_arrPrintJobs[nIndex];}
		}
		
		public void RemoveAt(int nIndex)
		{
			m_arrPrintJobs.RemoveAt(nIndex);
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return m_arrPrintJobs.GetEnumerator();
		}

		public bool IsSynchronized { get {return m_arrPrintJobs.IsSynchronized;} }
		
		public void CopyTo(Array array, int index)
		{
			m_arrPrintJobs.CopyTo(array, index);
		}
		
		public object SyncRoot {get {return m_arrPrintJobs.SyncRoot;}}
		
		public int FirstPageNumber
			{
				get {return m_nFirstPageNumber;}
				set {m_nFirstPageNumber = value;}
			}
		
		/// <summary>
		/// Summed afresh on each read, so it follows any change in a job's page count.
		/// </summary>
		public int PagesCount
		{
			get 
			{
				int nSum = 0;
				foreach (Printing.HeaderPrintDocument hpd in m_arrPrintJobs)
				{
					nSum+= hpd.PagesCount;
				}
				return nSum;
			}
		}

		public int CurrentPage
			{
				get
                {
                    return m_nCurrentPage;
                }
			}

		private bool m_bFirstInit;

		protected override void OnBeginPrint(PrintEventArgs e)
		{
			base.OnBeginPrint(e);

			if (m_arrPrintJobs.Count == 0)
			{
				e.Cancel = true;
				return;
			}
			
			// Need cancel all if all parts were cancelled;
			bool bCancel = true;
			
			// bCancel stays true only if e.Cancel is still set after every job's call; one job
			// leaving it false lets the whole print go on.
			foreach (Printing.HeaderPrintDocument hsc in m_arrPrintJobs)
			{
				hsc.OnParentBeginPrint(e);
				if (!e.Cancel) bCancel = false;
			}
			
			e.Cancel = bCancel;

			// Resetting here lets the same document be printed again from page 0 with fresh
			// initialisation.
			m_bFirstInit = false;
			m_nCurrentPage = 0;
		}

		protected override void OnEndPrint(PrintEventArgs e)
		{
			base.OnEndPrint(e);

			// Every job is told the print ended, including ones that asked to cancel.
			foreach (Printing.HeaderPrintDocument hsc in m_arrPrintJobs)
			{
				hsc.OnParentEndPrint(e);
			}
		}

		private Printing.HeaderPrintDocument PageToDoc(int nCurrentPage)
		{
			int nBegin = 0;
			
			foreach (Printing.HeaderPrintDocument hsc in m_arrPrintJobs)
			{
				// Example: jobs of 3 and 2 pages and page 4: the first covers 0 to 2, so the
				// second is chosen with CurrentAbsPage 1 and, with FirstPageNumber 1, page number
				// 5.
				if (nCurrentPage >= nBegin && nCurrentPage < nBegin + hsc.PagesCount)
				{
					hsc.CurrentAbsPage = nCurrentPage - nBegin;
					// Writes into the PageSettingsEx given to Add, so that shared object carries
					// the new number afterwards.
					hsc.PageSettingsEx.FirstPageNumber = nCurrentPage + FirstPageNumber;
					return hsc;
				}
				
				nBegin+=hsc.PagesCount;
			}

			// Out-of-range pages fall back to the first job; an empty list would throw here, which
			// OnBeginPrint prevents by cancelling that case.
			return this[0];
		}
		
		protected override void OnPrintPage(PrintPageEventArgs e)
		{
			base.OnPrintPage(e);

			// FirstInit takes PrintPageEventArgs, which first exist here, so all jobs are
			// initialised with the first page's arguments.
			if (!m_bFirstInit)
			{
				foreach (Printing.HeaderPrintDocument hsc in m_arrPrintJobs)
					hsc.FirstInit(e);
				m_bFirstInit = true;
			}

			PageToDoc(CurrentPage).OnParentPrintPage(e);

			m_nCurrentPage++;
			// Stops after the last page of the last job.
			e.HasMorePages = m_nCurrentPage < PagesCount;
		}

		protected override void OnQueryPageSettings(QueryPageSettingsEventArgs e)
		{
			base.OnQueryPageSettings(e);

			// The counter has not yet been advanced for this page, so the query goes to the job
			// that prints it next.
			PageToDoc(CurrentPage).OnParentQueryPageSettings(e);
		}

		public void Print(bool bPreview, Control ctrOwner)
		{
			try
			{
				if (bPreview)
				{
					using (PrintPreviewDialog dlg = new PrintPreviewDialog())
					{
						dlg.Document = this;
						dlg.UseAntiAlias = true;
						dlg.MinimumSize = new Size(375, 250);
						// The preview fills the primary screen and cannot be resized below 375 by
						// 250.
						dlg.Bounds = Screen.PrimaryScreen.Bounds;
						dlg.ShowDialog(ctrOwner);
					}
				}
				else 
				{
					// StandardPrintController prints without a status dialog; it stays set on this
					// document for later Print calls.
					PrintController = new StandardPrintController();
					Print();
				}
			}
			catch (Exception ex)
			{
				// Errors from preview or printing are shown in a message box and not rethrown.
				MessageBox.Show(ex.Message);
			}
		}
	}

	/// <summary>
	/// PageSettings with its PrinterSettings plus the grid's own printing options; every option is
	/// settable with no validation.
	/// </summary>
	public class PageSettingsEx
	{
		// concrete values
		private PageSettings m_pgs;
		PrinterSettings m_prs;
		
		// special values
		private int m_nHeaderHeight = 90;
		private int m_nFooterHeight = 90;

		private int m_nHeaderGap = 10;
		private int m_nFooterGap = 10;
		
		/// <summary>
		/// True scales by Scalling; false fits the document to FitToPages pages, as
		/// CalculateComplexPageScale shows.
		/// </summary>
		private bool m_bAdjustTo = true;
		/// <summary>
		/// Percentage: 100 means actual size, used only while AdjustTo is true.
		/// </summary>
		private int m_nScalling = 100;
		private Size m_sizeFitToPages = new Size(1, 1);
		private bool m_bPrintOverThenDown = true;

		private bool m_bPrintHeader = true;
		private bool m_bPrintFooter = true;
		
		private bool m_bPrintBackground = true;
		private bool m_bPrintCellsBackground = true;
		
		private Size m_sizePageOverlapping = new Size (80, 80);

		private bool m_bPageRangeAll = true;
		private string m_strPageRanges = "";

		// add only
		private int m_nFirstPageNumber = 1;


		/************************************************************************************/
		/// Constructors
		
		public PageSettingsEx()
		{
			// Default PrinterSettings, with page settings built from them.
			m_prs = new PrinterSettings();
			m_pgs = new PageSettings(m_prs);
		}

		public PageSettingsEx(PrinterSettings prs)
		{
			m_prs = prs;
			m_pgs = new PageSettings(m_prs);
		}

		public PageSettingsEx(PageSettings pgs)
		{
			m_pgs = pgs;
			m_prs = m_pgs.PrinterSettings;
		}


		/************************************************************************************/
		
		public PageSettings PageSettings
		{
			get {return m_pgs;}
		}

		public PrinterSettings PrinterSettings
		{
			get {return m_prs;}
			// Replacing the printer rebuilds the page settings, dropping any changes made to the
			// old ones; PrinterName does the same.
			set {m_prs = value; m_pgs = new PageSettings (m_prs);}
		}

		public string PrinterName
		{
			get {return PrinterSettings.PrinterName;}
			set 
			{
				PrinterSettings.PrinterName = value; 
				m_pgs = new PageSettings (m_prs);
			}
		}

		public int HeaderHeight
		{
			get {return m_nHeaderHeight;}
			set {m_nHeaderHeight = value;}
		}
		public int FooterHeight
		{
			get {return m_nFooterHeight;}
			set {m_nFooterHeight = value;}
		}
		public int HeaderGap
		{
			get {return m_nHeaderGap;}
			set {m_nHeaderGap = value;}
		}
		public int FooterGap
		{
			get {return m_nFooterGap;}
			set {m_nFooterGap = value;}
		}
		

		public bool AdjustTo
		{
			get {return m_bAdjustTo;}
			set {m_bAdjustTo = value;}
		}
		public int Scalling
		{
			get {return m_nScalling;}
			set {m_nScalling = value;}
		}
		public Size FitToPages
		{
			get {return m_sizeFitToPages;}
			set {m_sizeFitToPages = value;}
		}
		public bool PrintOverThenDown
		{
			get {return m_bPrintOverThenDown;}
			set {m_bPrintOverThenDown = value;}
		}

		public bool PrintHeader
		{
			get {return m_bPrintHeader;}
			set {m_bPrintHeader = value;}
		}
		public bool PrintFooter
		{
			get {return m_bPrintFooter;}
			set {m_bPrintFooter = value;}
		}
		
		public bool PrintBackground
		{
			get {return m_bPrintBackground;}
			set {m_bPrintBackground = value;}
		}
		public bool PrintCellsBackground
		{
			get {return m_bPrintCellsBackground;}
			set {m_bPrintCellsBackground = value;}
		}

		public Size PageOverlapping
		{
			get {return m_sizePageOverlapping;}
			set {m_sizePageOverlapping = value;}
		}
		
		public bool PageRangeAll
		{
			get {return m_bPageRangeAll;}
			set {m_bPageRangeAll = value;}
		}
		public string PageRanges
		{
			get {return m_strPageRanges;}
			set {m_strPageRanges = value;}
		}

		/// <summary>
		/// Parses one comma-separated token: "7" gives 7 to 7 and "3-5" gives the range 3 to 5.
		/// m_bError marks an empty token, zero or negative pages, a reversed range or non-numeric
		/// text.
		/// </summary>
		private struct PageMinMax
		{
			public PageMinMax(string s)
			{
				m_bTwoBordersOperation = false;
				m_bError = true;
				m_nMin = m_nMax = 0;

				s = s.Trim();
				
				if (s.Length == 0) 
				{
					m_bError = true;
					return;
				}

				int nEquilPos = s.IndexOf('-', 0, s.Length);
				
				if (nEquilPos < 0)
				{
					// Only one page
					if (!int.TryParse(s, out m_nMin)) return;
					m_nMax = m_nMin;
					m_bTwoBordersOperation = false;
					m_bError = m_nMin <= 0;
					return;
				}

				string sFirst = s.Substring(0, nEquilPos);
				string sSecond = s.Substring(nEquilPos+1, s.Length - (nEquilPos+1));

				if (!int.TryParse(sSecond, out m_nMax)) return;
				if (!int.TryParse(sFirst, out m_nMin)) return;
				
				m_bError = m_nMin <= 0 || m_nMax <= 0 || m_nMax < m_nMin;
				if (m_bError) return;

				m_bTwoBordersOperation = true;
				m_bError = false;
			}

			public int m_nMin, m_nMax;
			public bool m_bTwoBordersOperation;
			public bool m_bError;
		}

		private void AddPagesIntoArray(string s, ArrayList arr)
		{
			if (s.Length == 0) return;

			PageMinMax  pmm = new PageMinMax(s);
			
			if (pmm.m_bError) return;
			if (!pmm.m_bTwoBordersOperation)
			{
				arr.Add(pmm.m_nMin);
				return;
			}

			for (int i = pmm.m_nMin; i<=pmm.m_nMax; i++)
			{
				arr.Add(i);
			}
		}

		/// <summary>
		/// Returns null when no ranges are set; otherwise splits on commas and keeps valid pages in
		/// typed order, duplicates included, silently dropping invalid tokens. Example: "1-3,
		/// 5,,9-8" gives 1, 2, 3, 5.
		/// </summary>
		public ArrayList GetPrintedPages()
		{
			if (PageRanges.Length == 0) return null;
			
			string s = "";
			ArrayList arr = new ArrayList();
			
			foreach (char c in PageRanges)
			{
				if (c == ',')
				{
					AddPagesIntoArray(s, arr);
					s = "";
				}
				else s+= c;
			}

			if (s.Length > 0)
			{
				AddPagesIntoArray(s, arr);
			}

			return arr;
		}
			
		// add only
		public int FirstPageNumber
		{
			get {return m_nFirstPageNumber;}
			set {m_nFirstPageNumber = value;}
		}

		/// <summary>
		/// With AdjustTo, Scalling 75 gives 0.75. Otherwise the smaller fit ratio wins: margins 700
		/// by 1000, FitToPages 1 by 1 and a 1400 by 1500 document give min(0.5, 0.667) = 0.5. A
		/// zero document side makes that ratio infinite, so the other governs.
		/// </summary>
		public float CalculateComplexPageScale (Size sizeDocument, Size sizeMargins)
		{
			if (AdjustTo) return Scalling/100F;
			else return
					Math.Min(
							(float)(sizeMargins.Width*FitToPages.Width) / (float)sizeDocument.Width,
							(float)(sizeMargins.Height*FitToPages.Height) / (float)sizeDocument.Height
						);
		}
	}
}
