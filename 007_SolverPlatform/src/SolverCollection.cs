/*
 * The problem's solver collection slot (Problem.m_pSolvers); nothing in this assembly fills it.
 */
namespace SolverPlatform
{
	public sealed class SolverCollection
	{
		internal SolverCollection()
		{
		}
	}
}
