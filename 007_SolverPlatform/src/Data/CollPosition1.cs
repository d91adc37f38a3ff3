/*
 * Holds one untyped native position pointer, null until assigned.
 */
namespace SolverPlatform.Data
{
	internal sealed class CollPosition1
	{
		internal unsafe void* m_pPos;

		internal unsafe CollPosition1()
		{
			this.m_pPos = null;
		}
	}
}
