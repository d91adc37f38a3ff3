/*
 * Declares single-method callback interfaces for running a simulation or an optimization, each
 * taking and returning an int.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.Versioning;

namespace RiskSolver.RSE
{
    public interface ISimEvaluator
    {
        int PerformSim(int nSim);
    }

    public interface IOptEvaluator
    {
        int PerformOpt(int nOpt);
    }
}
