/*
 * Plain data for one Summary result row. Every field is public, numbers left unset stay zero, and
 * Bound starts empty rather than null.
 */
namespace RasonExceltest
{
    /// <summary>
    /// One of the Summary tab's result rows: a cell, its role, its value, and its
    /// statistics and percentiles where the model produces them.
    /// </summary>
    public class ResultRow
    {
        public string Cell;
        public string Role;
        public double Value;
        public double StdDev;
        public double Minimum;
        public double Maximum;
        public double P5;
        public double P50;
        public double P95;
        public string Bound = "";
    }
}
