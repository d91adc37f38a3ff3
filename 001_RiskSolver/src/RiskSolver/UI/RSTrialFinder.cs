/*
 * Declares preview kinds, trial filters and navigation directions for stepping through trials,
 * plus a button callback.
 */
using System.Windows.Forms;

namespace RiskSolver.UI
{
	public enum PreviewType {None, Input, Output}
	public enum RSTrialType {All, Normal, Error, Mean}
	public enum RSTrialDirection {First, Previous, Next, Last}
	internal delegate void TrialButtonClickedEvent(object sender, TrialButtonEventArgs e);
}
