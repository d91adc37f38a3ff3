/*
 * The problem's evaluator collection slot (Problem.m_pEvaluators); nothing in this assembly fills it.
 */
namespace SolverPlatform
{
	public sealed class EvaluatorCollection
	{
		internal EvaluatorCollection()
		{
		}
	}
}
