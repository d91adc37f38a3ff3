/*
 * Builds a simulation model from a workbook in two passes. First a Problem is initialised from the
 * workbook and fills the inputs, outputs and statistics, then it is disposed. Then every worksheet
 * is searched for cells with PSI functions, and those that hold correlations are fed to the
 * correlation collection between ParseStart and ParseEnd. Getters expose the four results.
 */
namespace RiskSolver.SimModel
{
    using System;
    using RSE;
    using Excel = Microsoft.Office.Interop.Excel;

    /// <summary>
    /// Summary description for SimModel.
    /// </summary>
    internal class SimModel
    {
        private RiskInputs _Inputs;
        private RiskOutputs _Outputs;
        private RiskStatistics _Statistics;
        private CorrelationCollection _Correlations;

        public SimModel(Excel.Workbook wkb)
        {
            _Inputs = new RiskInputs();
            _Outputs = new RiskOutputs();
            _Statistics = new RiskStatistics();

            // The Problem lives only for the three Init calls, which run after RSInit has read the
            // same workbook.
            using (Problem problem = new Problem())
            {
                problem.RSInit(wkb);

                _Inputs.Init(problem, false);
                _Outputs.Init(problem);
                _Statistics.Init(problem);
            }

            _Correlations = new CorrelationCollection((Excel._Workbook)wkb);
            _Correlations.ParseStart();

            foreach (Excel._Worksheet wrkSheet in wkb.Worksheets)
            {
                Excel.Range pRange = (Excel.Range)Global.RiskUtils.FindPSIFuncs(wrkSheet.Cells);
                string firstFind = "";     // for overwrite test

                // FindNext wraps round to the first match, so the loop stops when the first
                // address found turns up again. The external address includes the workbook and
                // sheet, so each cell's address is distinct. A sheet with no match gives null and
                // is skipped.
                while (pRange != null)
                {
                    string cellAddress = pRange.get_Address(true, true, Excel.XlReferenceStyle.xlA1, true, System.Type.Missing);

                    if (cellAddress == firstFind) break;   // overwrite!
                    if (firstFind == "") firstFind = cellAddress;

                    if (CorrelationCollection.IsCorrelation(pRange))
                    {
                        _Correlations.ParseCorrelation(pRange);
                    }

                    pRange = wrkSheet.Cells.FindNext(pRange);
                }
            }

            _Correlations.ParseEnd();
        }

        public RiskInputs Inputs
        {
            get { return _Inputs; }
        }

        public RiskOutputs Outputs
        {
            get { return _Outputs; }
        }

        public RiskStatistics Statistics
        {
            get { return _Statistics; }
        }

        public CorrelationCollection Correlations
        {
            get { return _Correlations; }
        }
    }
}
