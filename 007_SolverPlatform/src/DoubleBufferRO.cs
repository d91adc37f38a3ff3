/*
 * Read-only cells of one property of a variable or function (its final values or a statistic),
 * read from the engine by cell index on every access.
 */
namespace SolverPlatform
{
	public sealed class DoubleBufferRO
	{
		/// <summary>
		/// The property numbers the native layer reads.
		/// </summary>
		internal const int FinalValue = 0, StatMean = 3, StatStdDev = 4, StatMinimum = 5, StatMaximum = 6;

		private Problem m_pProblem;
		private bool m_bFunction;
		private int m_nIndex;
		private int m_nProperty;

		internal DoubleBufferRO(Problem pProblem, bool bFunction, int nIndex, int nProperty)
		{
			this.m_pProblem = pProblem;
			this.m_bFunction = bFunction;
			this.m_nIndex = nIndex;
			this.m_nProperty = nProperty;
		}

		public unsafe double this[int nCell]
		{
			get
			{
				double fValue;
				SolverException.Check(Module1.Problem_ItemValue(this.m_pProblem.InternalObject(), this.m_bFunction, this.m_nIndex, this.m_nProperty, nCell, out fValue));
				return fValue;
			}
		}
	}
}
