/*
 * The rest of ExcelCustomData: InternalDispose releases the native pointer its collection set.
 */
namespace SolverPlatform.Data
{
	public sealed partial class ExcelCustomData
	{
		internal unsafe void InternalDispose()
		{
			if (this.m_pCustData != null)
			{
				Module1.Object_Delete(this.m_pCustData);
			}
			this.m_pCustData = null;
		}
	}
}
