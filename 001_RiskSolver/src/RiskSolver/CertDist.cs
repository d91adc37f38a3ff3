/*
 * Holds one default numeric value and a set of descriptive text fields for a CertDist entry. The
 * string fields start empty rather than null, and nothing in the class fills or checks them.
 */
using System.Windows.Forms;

using RS;
using RiskSolver.RSE;

namespace RiskSolver
{
	/// <summary> Summary description for CertDist. </summary>
	internal class CertDist
	{
		internal double fDefaultVal;
		internal string strCDName = "";
		internal string strShortDesc = "";
		internal string strFullDesc = "";
		internal string strVersion = "";
		internal string strAuthor = "";
		internal string strCopyright = "";
		internal string strTrademark = "";
		internal string strHistory = "";

		public CertDist()
		{
		}

	} // class CertDist
} // namespace RiskSolver
