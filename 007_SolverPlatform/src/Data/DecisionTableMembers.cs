/*
 * The rest of DecisionTable: InternalDispose releases the native pointer its collection set.
 */
namespace SolverPlatform.Data
{
	public sealed partial class DecisionTable
	{
		internal unsafe void InternalDispose()
		{
			if (this.m_pdc != null)
			{
				Module1.Object_Delete(this.m_pdc);
			}
			this.m_pdc = null;
			if (this.m_pMemDF != null)
			{
				this.m_pMemDF.Dispose();
			}
			this.m_pMemDF = null;
		}
	}
}
