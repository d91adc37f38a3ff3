/*
 * The rest of DBDataFrame: the native database frame pointer, as it is.
 */
namespace SolverPlatform.Data
{
	public sealed partial class DBDataFrame
	{
		internal unsafe CDBDataFrame* InternalObject()
		{
			return this.m_pdf;
		}
	}
}
