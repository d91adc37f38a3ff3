/*
 * Simulation statistics of a variable or function, one value per cell; reading them before a
 * simulation throws SolverException.
 */
namespace SolverPlatform
{
	/// <summary>
	/// Each property makes a new DoubleBufferRO for the same problem, kind and position, and only
	/// the statistic selector differs. The class holds no values itself, so each read goes through
	/// the buffer that the property returns.
	/// </summary>
	public sealed class Statistics
	{
		private Problem m_pProblem;
		/// <summary>
		/// False selects the problem's variables, as Variable passes. True selects its functions.
		/// </summary>
		private bool m_bFunction;
		private int m_nIndex;

		internal Statistics(Problem pProblem, bool bFunction, int nIndex)
		{
			this.m_pProblem = pProblem;
			this.m_bFunction = bFunction;
			this.m_nIndex = nIndex;
		}

		public DoubleBufferRO Mean
		{
			get
			{
				// A new buffer comes back on every access, so two reads of Mean give two separate
				// objects.
				return new DoubleBufferRO(this.m_pProblem, this.m_bFunction, this.m_nIndex, DoubleBufferRO.StatMean);
			}
		}

		public DoubleBufferRO StdDev
		{
			get
			{
				return new DoubleBufferRO(this.m_pProblem, this.m_bFunction, this.m_nIndex, DoubleBufferRO.StatStdDev);
			}
		}

		public DoubleBufferRO Minimum
		{
			get
			{
				return new DoubleBufferRO(this.m_pProblem, this.m_bFunction, this.m_nIndex, DoubleBufferRO.StatMinimum);
			}
		}

		public DoubleBufferRO Maximum
		{
			get
			{
				return new DoubleBufferRO(this.m_pProblem, this.m_bFunction, this.m_nIndex, DoubleBufferRO.StatMaximum);
			}
		}
	}
}
