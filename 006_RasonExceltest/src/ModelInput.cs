/*
 * Describes one model input range: its name, its size, the workbook's values, and a display form
 * of the name from CellNames.
 */
namespace RasonExceltest
{
    /// <summary>
    /// One input range of the model: where it is, how big, and the values it held.
    /// </summary>
    public class ModelInput
    {
        public string Name;
        public int Rows;
        public int Columns;
        public object[,] Original;   // the workbook's own cell values

        public string Display
        {
            get { return CellNames.Display(Name); }
        }
    }
}
