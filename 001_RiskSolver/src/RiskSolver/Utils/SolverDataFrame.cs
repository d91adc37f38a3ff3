/*
 * One table of solver results on its way into the report model: the key it is known by, the name
 * of the table it becomes (TableWriter derives it from the key), its column names and its rows,
 * each row holding one value per column in colNames order.
 */
using System.Collections.Generic;

namespace RiskSolver.Utils {
	public class SolverDataFrame{
		public string name { get; set; }
		public string key { get; set; }
		public List<string> colNames { get; set; }
		public List<object[]> rows { get; set; }
	}
}
