/*
 * Declares callback types for correlation-matrix change notifications and row/column cell reads.
 */
using RiskSolver.RSE;

namespace RiskSolver.SimModel
{
	internal delegate void AddresChangedEvent(CorrelationMatrix cm);
	internal delegate double GetCellValueEvent(int row, int col);
	internal delegate void ParameterChangedEvent(CorrelationMatrix cm);
}
