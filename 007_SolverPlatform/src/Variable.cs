/*
 * One variable of the problem, by its position in the problem's variables. Its values are read from
 * the engine on each access: FinalValue after a solve, LowerBound and UpperBound (writable), and
 * after a simulation Statistics and Percentiles (one row per cell, percentiles 1 to 99).
 */
namespace SolverPlatform
{
	public sealed class Variable
	{
		private Problem m_pProblem;
		private int m_nIndex;

		internal Variable(Problem pProblem, int nIndex)
		{
			this.m_pProblem = pProblem;
			this.m_nIndex = nIndex;
		}

		public unsafe string Name
		{
			get
			{
				return Module1.Problem_ItemName(this.m_pProblem.InternalObject(), false, this.m_nIndex);
			}
		}

		public unsafe Variable_Type VariableType
		{
			get
			{
				return (Variable_Type)Module1.Problem_ItemType(this.m_pProblem.InternalObject(), false, this.m_nIndex);
			}
		}

		/// <summary>
		/// The number of cells.
		/// </summary>
		public unsafe int Size
		{
			get
			{
				return Module1.Problem_ItemSize(this.m_pProblem.InternalObject(), false, this.m_nIndex);
			}
		}

		public DoubleBufferRO FinalValue
		{
			get
			{
				return new DoubleBufferRO(this.m_pProblem, false, this.m_nIndex, DoubleBufferRO.FinalValue);
			}
		}

		public DoubleBuffer LowerBound
		{
			get
			{
				return new DoubleBuffer(this.m_pProblem, false, this.m_nIndex, DoubleBuffer.Lower);
			}
		}

		public DoubleBuffer UpperBound
		{
			get
			{
				return new DoubleBuffer(this.m_pProblem, false, this.m_nIndex, DoubleBuffer.Upper);
			}
		}

		public Statistics Statistics
		{
			get
			{
				return new Statistics(this.m_pProblem, false, this.m_nIndex);
			}
		}

		public unsafe DoubleMatrix Percentiles
		{
			get
			{
				double[,] arrValues;
				SolverException.Check(Module1.Problem_ItemPercentiles(this.m_pProblem.InternalObject(), false, this.m_nIndex, out arrValues));
				return new DoubleMatrix(arrValues);
			}
		}
	}
}
