/*
 * The problem's engine collection slot (Problem.m_pEngines); nothing in this assembly fills it.
 */
namespace SolverPlatform
{
	public sealed class EngineCollection
	{
		internal EngineCollection()
		{
		}
	}
}
