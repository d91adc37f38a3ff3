/*
 * Holds the settings for fitting a distribution to a worksheet range: the data range, whether the
 * sample is continuous, the significance level and the statistic used to rank fits. Callers load
 * values with ShowData, which suspends events while it pushes the fields into the controls, and
 * then read results back through the properties. User edits reach the fields through the event
 * handlers, which also set DirtyProtected unless events are suspended. SetControls keeps the
 * statistic choices consistent with the data type.
 */
using System;
using System.Windows.Forms;
using System.Web;
using Microsoft.Office.Interop.Excel;
using Teldazo.Controls;
using Teldazo.UI;

using RiskSolver.Validation;
using RiskSolver.Globals;
using RiskSolver.RSE;
using System.Management;

namespace RiskSolver.Fitting
{
	internal partial class ucFitOptions : RiskSolver.Globals.ucPrefsBase
	{
        #region Instance variables
        private string _range;
        public bool _sampleIsCont;
        private FittingMethod _fitMethod;
        private double _sigLevel;
        #endregion

        public ucFitOptions()
		{
            _fitMethod = FittingMethod.AutoFit;
            InitializeComponent();
            // Wired after InitializeComponent because refEditData exists only once that has run.
            this.refEditData.RefEditValidate += new Teldazo.UI.RefEditValidateHandler(refEditData_RefEditValidate);
        }

        /// <summary>
        /// Accepts every entry by returning true; it only records the address and marks the panel
        /// dirty, while the empty check happens in custRange_Validating.
        /// </summary>
        private bool refEditData_RefEditValidate(RefEditControl sender, string strNew)
        {
            if (EventsSuspended) return true;
            _range = refEditData.Address;
            DirtyProtected = true;
            return true;
        }

        /// <summary>
        /// Serves both radio buttons because it reads rbCont.Checked rather than the sender, so
        /// either event gives the same result. Choosing continuous selects Kolmogorov-Smirnov as
        /// the statistic, while choosing discrete lets SetControls force AIC/BIC.
        /// </summary>
        private void rbCont_CheckedChanged(object sender, EventArgs e)
        {
            if (EventsSuspended) return;
            _sampleIsCont = rbCont.Checked;
            DirtyProtected = true;
            SetControls();
            if (_sampleIsCont)
                rbKS.Checked = true;
        }

        private void rbDiscr_CheckedChanged(object sender, EventArgs e)
        {
            rbCont_CheckedChanged(sender, e);
        }

        /// <summary>
        /// Stores the values in the fields and then reuses the parameterless ShowData to push them
        /// into the controls.
        /// </summary>
        public void ShowData(string range, bool sampleIsCont, double sigLevel, bool shift)
        {
            _range = range;
            _sampleIsCont = sampleIsCont;
            _sigLevel = sigLevel;
            cbApplyShift.Checked = shift;
            ShowData();
        }

        public void ShowData()
        {
            try
            {
                // Suspending events keeps the assignments below from running the change handlers,
                // which would mark the panel dirty and reselect KS; the finally block restores
                // events even if the range lookup throws.
                SuspendEvents();
                if (refEditData.Enabled)
                    refEditData.Address = _range;
                rbCont.Checked = _sampleIsCont;
                rbDiscr.Checked = !_sampleIsCont;
                SetControls();
                // Cleared after loading so that values shown from the caller do not count as user
                // edits.
                DirtyProtected = false;
                if (refEditData.Enabled)
                {
                    // The independence test is switched off above 50,000 cells: a range of 60,000
                    // cells unchecks it, while one of exactly 50,000 leaves it checked.
                    Range oRng = Global.Application.get_Range(_range, Type.Missing);
                    if (oRng.Cells.Count > 50000)
                        cbSampleTest.Checked = false;
                    else
                        cbSampleTest.Checked = true;
                }
            }
            finally
            {
                RestoreEvents();
            }
        }
        
        /// <summary>
        /// For discrete data, KS and AD are disabled and AIC/BIC is forced on if not already
        /// selected, so a discrete sample never keeps a disabled statistic selected.
        /// </summary>
        private void SetControls()
        {
            if (rbDiscr.Checked && !rbAICBIC.Checked)
                rbAICBIC.Checked = true;
            rbKS.Enabled =
                rbAD.Enabled = !rbDiscr.Checked;
        }

        /// <summary>
        /// Checks run in a fixed order and the first checked button wins; AD is returned when none
        /// of the earlier buttons is checked.
        /// </summary>
        public DistFit_SortType SortType
        {
            get
            {
                if (rbAICBIC.Checked)
                    return DistFit_SortType.AIC;
                if (rbChiSquare.Checked)
                    return DistFit_SortType.CS;
                if (rbKS.Checked)
                    return DistFit_SortType.KS;
                if (rbBIC.Checked)
                    return DistFit_SortType.BIC;
                if (rbAICc.Checked)
                    return DistFit_SortType.AICc;
                if (rbBICc.Checked)
                    return DistFit_SortType.BICc;
                if (rbML.Checked)
                    return DistFit_SortType.ML;

                return DistFit_SortType.AD;
            }
            set
            {
                // A value not listed here leaves the current selection unchanged.
                switch(value)
                {
                    default:
                        break;
                    case RiskSolver.RSE.DistFit_SortType.CS:
                        rbChiSquare.Checked = true;
                        break;
                    case RiskSolver.RSE.DistFit_SortType.KS:
                        rbKS.Checked = true;
                        break;
                    case RiskSolver.RSE.DistFit_SortType.AD:
                        rbAD.Checked = true;
                        break;
                    case RiskSolver.RSE.DistFit_SortType.AIC:
                        rbAICBIC.Checked = true;
                        break;
                    case RiskSolver.RSE.DistFit_SortType.BIC:
                        rbBIC.Checked = true;
                        break;
                    case RiskSolver.RSE.DistFit_SortType.AICc:
                        rbAICc.Checked = true;
                        break;
                    case RiskSolver.RSE.DistFit_SortType.BICc:
                        rbBICc.Checked = true;
                        break;
                    case RiskSolver.RSE.DistFit_SortType.ML:
                            rbML.Checked = true;
                        break;
                }
            }
        }

        public bool Shift
        {
            get { return cbApplyShift.Checked; }
            set { cbApplyShift.Checked = value; }
        }

        public bool Sampletest
        {
            get { return cbSampleTest.Checked; }
            set { cbSampleTest.Checked = value; }
        }

        public string Range
        {
            get { return _range; }
            // Writes both the field and the control with events suspended, so AddressChanged does
            // not mark the panel dirty.
            set
            {
                try
                {
                    SuspendEvents();
                    _range = refEditData.Address = value;
                }
                finally
                {
                    RestoreEvents();
                }
            }
        }

        public bool RefEditEnabled
        {
            get { return refEditData.Enabled; }
            set { refEditData.Enabled = value; }
        }
       
        public bool SampleDataIsContnuous
        {
            get { return _sampleIsCont; }
        }

        public FittingMethod FitMethod
        {
            get { return _fitMethod; }
        }

        public double SigLevel
        {
            get { return _sigLevel; }
        }

        private void txtSigLevel_TextChanged(object sender, EventArgs e)
    	{
			if (EventsSuspended) return;
			DirtyProtected = true;
		}

        private void custRange_Validating(object sender, CustomValidator.ValidatingCancelEventArgs e)
        {
            // Passes for any non-empty address; whether it names a real range is not checked here.
            e.Valid = (refEditData.Address != null && refEditData.Address != String.Empty);
        }

        /// <summary>
        /// Keeps _range in step with the control as the user types or selects, like
        /// RefEditValidate.
        /// </summary>
        private void refEditData_AddressChanged(object sender, EventArgs e)
        {
            if (EventsSuspended) return;
            _range = refEditData.Address;
            DirtyProtected = true;
        }
	}
}
