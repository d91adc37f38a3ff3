using RiskSolver.RSE;
using System.Windows.Forms;


namespace RiskSolver.UI.XPPane
{
	// Delegates
	internal delegate void ResizePanes(object sender, int nMaxHeight);
}
