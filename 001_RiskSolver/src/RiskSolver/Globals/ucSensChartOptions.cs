/*
 * Fills the parameter-type combo with four labels that map by position to ParamKind values. The
 * ParamKind property converts between the combo selection and those values. FirstInit is raised
 * when the control loads, and LoadParams populates the controls only once an immediate load has
 * run.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RiskSolver.RSE;

namespace RiskSolver.Globals
{
  partial class ucSensChartOptions : ucParamsBase
  {
    #region [ Fields ]


    #endregion

    #region [ cTor ]

    public ucSensChartOptions()
    {
      InitializeComponent();
      InitSenType();
    }

    void InitSenType()
    {
      cmbSenType.Items.AddRange(
        new object[] 
        {
          "Sensitivity", 
          "Optimization", 
          "Simulation", 
          "Calculation" 
        });
        // This array runs parallel to the combo items, so combo index i means _parKinds[i]; both
        // lists must keep the same order and length.
        _parKinds = new ParamKind[]
        {
          ParamKind.Sen, 
          ParamKind.Opt, 
          ParamKind.Sim, 
          ParamKind.Calc
        };
    }
    #endregion

    #region [ Public Events ]

    public event EventHandler FirstInit;

    #endregion

    #region [ Overrides ]

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      if (FirstInit != null)
        FirstInit(this,new EventArgs());
    }
    #endregion

    #region [ Methods ]

    public void Init(List<string> arrNames, List<System.Drawing.Color> arrColors)
    {
    }
    void SetControls()
    {
    }
    #endregion

    #region [ Public Properties ]

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    public ParamKind ParamKind
    {
      get
      {
        // No selection (SelectedIndex -1) or an index past the array yields ParamKind.Lock.
        if (_parKinds != null && _parKinds.Length > cmbSenType.SelectedIndex && cmbSenType.SelectedIndex >= 0) 
          return _parKinds[cmbSenType.SelectedIndex];
        return ParamKind.Lock;
      }
      set
      {
        // The search runs from the end, so with duplicates the last match wins; a value not in the
        // list selects index 0, "Sensitivity".
        for (int i = _parKinds.Length - 1; i >= 0; i--)
        {
          if (_parKinds[i] == value)
          {
            cmbSenType.SelectedIndex = i;
            return;
          }
        }
        cmbSenType.SelectedIndex = 0;
      }
    }

    ParamKind[] _parKinds = null;
    bool _bFirstInit = false;
    const ChartBinsDensity CUSTOM_DENSITY = ChartBinsDensity.Custom;


    #endregion

    #region [ Events ]

    public override void LoadParams(bool bImmediate)
    {
      // Calls that are not immediate are ignored until one immediate load has run; after that,
      // every call reloads.
      if (!_bFirstInit && !bImmediate) return;

      _bInLoad = true;
      SetControls();
      _bInLoad = false;
      _bFirstInit = true;
    }

    #endregion
  }
}
