/*
 * Declares a scatter plot of variables or of functions, and a markers-changed callback.
 */
using System.Windows.Forms;

using RiskSolver.RSE;

namespace RiskSolver.UI.Charts
{
	public enum ScatterPlots { Vars, Fcns }
	// Delegates
	internal delegate void MarkersChangeEvent(object sender, MarkersEventArgs e);
}
