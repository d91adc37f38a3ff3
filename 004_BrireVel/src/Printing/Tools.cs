/*
 * Page layout arithmetic for printing controls whose fixed headers are repeated on every page.
 */
using System.Drawing;

namespace BrireVel.Printing
{
	public class Tools
	{
		internal Tools() {}

		/// <summary>
		/// Size a control takes when printed on pages of sizePage with its headers repeated on each
		/// page. Per axis, a page holds the header plus (page - header) of body, so the body needs
		/// n pages and the printed size grows by one header for each page after the first.
		/// Example: width 1000 with header 100 on pages 500 wide: body 900, 400 per page, 3 pages,
		/// printed width 1000 + 2 * 100 = 1200. A header as wide as the page adds nothing.
		/// </summary>
		public static Size CalculateControlSizeWithHeaders(Size sizeControl, Size sizePage, Size sizeHeaders)
		{
			return new Size(
				LengthWithHeaders(sizeControl.Width, sizePage.Width, sizeHeaders.Width),
				LengthWithHeaders(sizeControl.Height, sizePage.Height, sizeHeaders.Height));
		}

		private static int LengthWithHeaders(int nControl, int nPage, int nHeader)
		{
			int nBodyPerPage = nPage - nHeader;
			int nBody = nControl - nHeader;
			if (nHeader <= 0 || nBodyPerPage <= 0 || nBody <= nBodyPerPage)
				return nControl;
			int nPages = (nBody + nBodyPerPage - 1) / nBodyPerPage;
			return nControl + (nPages - 1) * nHeader;
		}
	}
}
