/*
 * One case of the problem, by its position in the problem's case collection; InternalDispose lets
 * go of the collection.
 */
namespace SolverPlatform
{
	public sealed class Case
	{
		private CaseCollection m_pCollection;
		private int m_nIndex;

		internal Case(CaseCollection pCollection, int nIndex)
		{
			this.m_pCollection = pCollection;
			this.m_nIndex = nIndex;
		}

		internal void InternalDispose()
		{
			this.m_pCollection = null;
		}
	}
}
