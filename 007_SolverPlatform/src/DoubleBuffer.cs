/*
 * Writable cells of one property of a variable or function (a bound): reads and writes go to the
 * engine by cell index.
 */
namespace SolverPlatform
{
	public sealed class DoubleBuffer
	{
		/// <summary>
		/// The property numbers the native layer reads and writes.
		/// </summary>
		internal const int Lower = 1, Upper = 2;

		private Problem m_pProblem;
		private bool m_bFunction;
		private int m_nIndex;
		private int m_nProperty;

		internal DoubleBuffer(Problem pProblem, bool bFunction, int nIndex, int nProperty)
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
			set
			{
				SolverException.Check(Module1.Problem_ItemSetValue(this.m_pProblem.InternalObject(), this.m_bFunction, this.m_nIndex, this.m_nProperty, nCell, value));
			}
		}
	}
}
