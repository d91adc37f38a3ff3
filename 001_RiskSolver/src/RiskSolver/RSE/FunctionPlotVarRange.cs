/*
 * Indexes the plot object's variable ranges by position as Excel Range objects; it shares the
 * plot's COM object, and its Dispose does nothing and does not call the base.
 */
using System;

namespace RiskSolver.RSE
{
    internal class FunctionPlotVarRange : RSEObject
    {
        #region Constructor/Destructor
        internal FunctionPlotVarRange(object comClass)
            : base(comClass)
        {
        }
        public override void  Dispose()
        {
        }
        #endregion

        #region Properties

        internal Microsoft.Office.Interop.Excel.Range this[int Index]
        {
            get
            {
                // Each read fetches VarRange with the index as its argument, and the result is
                // cast to an Excel Range.
                return (Microsoft.Office.Interop.Excel.Range)GetProperty("VarRange", Index);
            }
        }

        #endregion // Properties
    }
}
