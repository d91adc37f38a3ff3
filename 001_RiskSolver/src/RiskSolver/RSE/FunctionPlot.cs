/*
 * Wraps the engine's function plot settings: the function to plot, which variables or parameters
 * vary and over what ranges, how many points to compute, constraint sides and relation, and the
 * plot's results and error text. Most properties read and write straight through to the engine on
 * every access. Three child objects are cached. VarRange shares this object's own COM reference
 * and indexes it by variable. Groups and CalculatedSensitivity are each kept as one wrapper that
 * is re-attached to a freshly fetched value on every read. Init takes a worksheet and
 * InitByParameters a workbook.
 */
using System;

namespace RiskSolver.RSE
{
    internal class FunctionPlot : RSEObject
    {
        #region Members
        /// <summary>
        /// Built from _comClass itself rather than from a fetched property, so it wraps this same
        /// engine object.
        /// </summary>
        FunctionPlotVarRange _VarRange;
        FunctionPlotGroups  _FcnPlotGroups;
        DoubleMatrix _CalculatedSensitivity;
        #endregion
        #region Constructor/Destructor
        /// <summary>
        /// The parameterless form asks Global.ResourceLocator to create the underlying plot object.
        /// </summary>
        internal FunctionPlot()
            : base(Global.ResourceLocator.CreateFunctionPlotObject())
        {
        }
        internal FunctionPlot(object comClass)
            : base(comClass)
        {
        }
        #endregion
        #region Functions
        internal void Init(object Worksheet)
        {
            Procedure("Init",Worksheet);
        }
        internal void InitByParameters(object Workbook)
        {
            Procedure("InitByParameters", Workbook);
        }
        #endregion
        #region Properties

        internal Microsoft.Office.Interop.Excel.Range OptFunction
        {
            get
            {
                // The value is cast to an Excel Range, so any other returned type throws
                // InvalidCastException.
                return (Microsoft.Office.Interop.Excel.Range)GetProperty("OptFunction");
            }
            set
            {
                SetProperty("OptFunction", value);
            }
        }
        internal int VarCount
        {
            get
            {
                return (int)GetProperty("VarCount");
            }
        }
        internal FunctionPlotVarRange VarRange
        {
            // Created once; FunctionPlotVarRange's Dispose does nothing, so disposing this wrapper
            // leaves the shared COM object alone.
            get
            {
                if (_VarRange == null)
                {
                    _VarRange = new FunctionPlotVarRange(_comClass);
                }
                return _VarRange;
            }
        }

        internal int PointsCount
        {
            get
            {
                return (int)GetProperty("PointsCount");
            }
            set
            {
                SetProperty("PointsCount", value);
            }
        }

        internal double[] VarLower
        {
            get
            {
                // Read-only here; ranges are changed through SetVarRange or SetVarRanges.
                return (double[])GetProperty("VarLower");
            }
        }

        internal double[] VarUpper
        {
            get
            {
                return (double[])GetProperty("VarUpper");
            }
        }

        internal void Plot()
        {
            // Any value the engine returns is discarded.
            Function("Plot");
        }

        internal void SetVarRange(int Index, double A, double B)
        {
            Procedure("SetVarRange", Index, A, B);
        }

        internal void SetVarRanges(double []A, double[] B)
        {
            // Both arrays are passed to the engine whole, in one call.
            Procedure("SetVarRanges", A, B);
        }

        internal bool NoEval
        {
            get
            {
                return (bool)GetProperty("NoEval");
            }

            set
            {
                SetProperty("NoEval", value);
            }
        }

        internal bool KeepModel
        {
            get
            {
                return (bool)GetProperty("KeepModel");
            }

            set
            {
                SetProperty("KeepModel", value);
            }
        }

        internal void ReleaseModel()
        {
            Procedure("ReleaseModel");
        }
        internal string[] VarRanges
        {
            get
            {
                return (string[])GetProperty("VarRanges");
            }
        }

        internal PlotVariable A
        {
            get
            {
                // A and B are both PlotVariable values exchanged with the engine as int.
                return (PlotVariable)(int)GetProperty("A");
            }
            set
            {
                SetProperty("A", (int)value);
            }
        }

        internal PlotVariable B
        {
            get
            {
                return (PlotVariable)(int)GetProperty("B");
            }
            set
            {
                SetProperty("B", (int)value);
            }
        }

        internal string LHS
        {
            get
            {
                return (string)GetProperty("LHS");
            }
            set
            {
                SetProperty("LHS", value);
            }
        }

        internal string RHS
        {
            get
            {
                return (string)GetProperty("RHS");
            }
            set
            {
                SetProperty("RHS", value);
            }
        }

        internal int Relation
        {
            get
            {
                return (int)GetProperty("Relation");
            }
            set
            {
                SetProperty("Relation", value);
            }
        }
        internal FunctionPlotGroups Groups
        {
            get
            {
                // The wrapper is kept, but each read re-attaches it to a newly fetched Groups
                // value, so the buffers it hands out follow the engine's current groups.
                if (_FcnPlotGroups == null)
                {
                    _FcnPlotGroups = new FunctionPlotGroups(GetProperty("Groups"));
                }
                else
                {
                    _FcnPlotGroups.Attach(GetProperty("Groups"));
                }
                return _FcnPlotGroups;
            }
        }

        internal int ZVar
        {
            get
            {
                return (int)GetProperty("ZVar");
            }
            set
            {
                SetProperty("ZVar", value);
            }
        }

        internal double[] ZVarValues
        {
            get
            {
                return (double[])GetProperty("ZVarValues");
            }
        }

        internal string Par1
        {
            get
            {
                return (string)GetProperty("Par1");
            }
            set
            {
                SetProperty("Par1", value);
            }
        }

        internal string Par2
        {
            get
            {
                return (string)GetProperty("Par2");
            }
            set
            {
                SetProperty("Par2", value);
            }
        }

        internal int MajorAxisPoints
        {
            get
            {
                return (int)GetProperty("MajorAxisPoints");
            }
            set
            {
                SetProperty("MajorAxisPoints", value);
            }
        }

        internal int MinorAxisPoints
        {
            get
            {
                return (int)GetProperty("MinorAxisPoints");
            }
            set
            {
                SetProperty("MinorAxisPoints", value);
            }
        }

        internal DoubleMatrix CalculatedSensitivity
        {
            get
            {
                // The same re-attach pattern as Groups: one wrapper, refreshed from the engine on
                // every read.
                if (_CalculatedSensitivity == null)
                {
                    _CalculatedSensitivity = new DoubleMatrix(GetProperty("CalculatedSensitivity"));
                }
                else
                {
                    _CalculatedSensitivity.Attach(GetProperty("CalculatedSensitivity"));
                }
                return _CalculatedSensitivity;
            }
        }

        #endregion // Properties

        internal string[] VaryParameters
        {
            get
            {
                return (string[])GetProperty("VaryParameters");
            }
            set
            {
                SetProperty("VaryParameters", value);
            }
        }

        internal VaryParametersType VaryParametersType
        {
            get
            {
                return (VaryParametersType)(int)GetProperty("VaryParametersType");
            }
            set
            {
                SetProperty("VaryParametersType", value);
            }
        }

        internal string PlotError
        {
            get
            {
                return (string)GetProperty("PlotError");
            }
        }

        public override void Dispose()
        {
            // Only the Dispose calls are guarded; each field is set to null regardless, and the
            // base Dispose runs last.
            if (_VarRange != null) _VarRange.Dispose();                 _VarRange = null;
            if (_FcnPlotGroups != null) _FcnPlotGroups.Dispose();       _FcnPlotGroups = null;
            if (_CalculatedSensitivity != null) _CalculatedSensitivity.Dispose();       _CalculatedSensitivity = null;
            base.Dispose();
        }
    }
}
