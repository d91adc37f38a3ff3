/*
 * The optimization engine the problem is solved with; Name throws SolverException when the model
 * has none, as a simulation model does.
 */
namespace SolverPlatform
{
	public sealed class Engine
	{
		private Problem m_pProblem;

		internal Engine(Problem pProblem)
		{
			this.m_pProblem = pProblem;
		}

		public unsafe string Name
		{
			get
			{
				string strName;
				SolverException.Check(Module1.Problem_EngineName(this.m_pProblem.InternalObject(), out strName));
				return strName;
			}
		}
	}
}
