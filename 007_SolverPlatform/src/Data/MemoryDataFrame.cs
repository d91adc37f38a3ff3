/*
 * DataFrame over a native in-memory frame, as a decision table holds one.
 */
namespace SolverPlatform.Data
{
	public sealed class MemoryDataFrame : DataFrame
	{
		internal unsafe IDataFrame* m_pmdf;

		internal unsafe MemoryDataFrame(IDataFrame* pFrame)
		{
			this.m_pmdf = pFrame;
		}

		internal sealed override unsafe IDataFrame* GetInternalDataFrame()
		{
			return this.m_pmdf;
		}
	}
}
