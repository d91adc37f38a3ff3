/*
 * Runs the problem: Optimize and Simulate ask the engine and throw SolverException only when it
 * refuses to start; how a run ended is in the status and its text.
 */
namespace SolverPlatform
{
	public sealed class Solver
	{
		private Problem m_pProblem;

		internal Solver(Problem pProblem)
		{
			this.m_pProblem = pProblem;
		}

		public unsafe Solver_Type SolverType
		{
			get
			{
				return (Solver_Type)Module1.Problem_SolverType(this.m_pProblem.InternalObject());
			}
		}

		public unsafe void Optimize()
		{
			SolverException.Check(Module1.Problem_Optimize(this.m_pProblem.InternalObject()));
		}

		public unsafe Optimize_Status OptimizeStatus
		{
			get
			{
				string strText;
				return (Optimize_Status)Module1.Problem_OptimizeStatus(this.m_pProblem.InternalObject(), out strText);
			}
		}

		public unsafe string OptimizeStatusText
		{
			get
			{
				string strText;
				Module1.Problem_OptimizeStatus(this.m_pProblem.InternalObject(), out strText);
				return strText;
			}
		}

		public unsafe void Simulate()
		{
			SolverException.Check(Module1.Problem_Simulate(this.m_pProblem.InternalObject()));
		}

		public unsafe Simulate_Status SimulateStatus
		{
			get
			{
				string strText;
				return (Simulate_Status)Module1.Problem_SimulateStatus(this.m_pProblem.InternalObject(), out strText);
			}
		}

		public unsafe string SimulateStatusText
		{
			get
			{
				string strText;
				Module1.Problem_SimulateStatus(this.m_pProblem.InternalObject(), out strText);
				return strText;
			}
		}

		/// <summary>
		/// The trials the last simulation ran.
		/// </summary>
		public unsafe int NumTrials
		{
			get
			{
				return Module1.Problem_NumTrials(this.m_pProblem.InternalObject());
			}
		}
	}
}
