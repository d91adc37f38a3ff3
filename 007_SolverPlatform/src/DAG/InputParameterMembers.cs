/*
 * The rest of InputParameter: InternalDispose releases the native pointer its collection set.
 */
namespace SolverPlatform.DAG
{
	public sealed partial class InputParameter
	{
		internal unsafe void InternalDispose()
		{
			if (this.m_pIP != null)
			{
				Module1.Object_Delete(this.m_pIP);
			}
			this.m_pIP = null;
			this.m_Value = null;
		}
	}
}
