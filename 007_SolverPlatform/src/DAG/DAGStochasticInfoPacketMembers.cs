/*
 * The rest of DAGStochasticInfoPacket: InternalDispose releases the native pointer its collection set.
 */
namespace SolverPlatform.DAG
{
	public sealed partial class DAGStochasticInfoPacket
	{
		internal unsafe void InternalDispose()
		{
			if (this.m_pSIP != null)
			{
				Module1.Object_Delete(this.m_pSIP);
			}
			this.m_pSIP = null;
		}
	}
}
