/*
 * Declares two tree popup panes on XPPane.XPTreePane, each passing its own tree control, trials or
 * multiselection, to the base constructor.
 */
using System.Windows.Forms;

using RiskSolver.SimModel;
using RiskSolver.RSE;

namespace RiskSolver.UI
{
    class XPTrialTreePane : XPPane.XPTreePane
    {
        public XPTrialTreePane()
            : base(new TrialsTreeControl())
        {
        }
    }

    class XPVarFcnPopupPane : XPPane.XPTreePane
    {
        public XPVarFcnPopupPane()
            : base(new Teldazo.UI.MultiselectionTree())
        {
        }
    }
}
