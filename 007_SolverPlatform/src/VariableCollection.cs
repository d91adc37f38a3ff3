/*
 * The problem's variables by position or by name; each access makes a Variable view of that position.
 */
using System;

namespace SolverPlatform
{
	/// <summary>
	/// Both indexers give a new Variable for the problem. The integer one checks the position
	/// against Count, which the engine is asked for each time. The name one uses the engine's
	/// lookup, where a negative position means no match.
	/// </summary>
	public sealed class VariableCollection
	{
		private Problem m_pProblem;

		internal VariableCollection(Problem pProblem)
		{
			this.m_pProblem = pProblem;
		}

		public unsafe int Count
		{
			get
			{
				return Module1.Problem_ItemCount(this.m_pProblem.InternalObject(), false);
			}
		}

		public Variable this[int nIndex]
		{
			get
			{
				// For example, with 3 variables positions 0 to 2 pass, while 3 or -1 throw
				// Collection_Index with the default message.
				if (nIndex < 0 || nIndex >= this.Count)
				{
					throw new SolverException(APIerr.Collection_Index);
				}
				return new Variable(this.m_pProblem, nIndex);
			}
		}

		public unsafe Variable this[string strName]
		{
			get
			{
				int nIndex = Module1.Problem_ItemFind(this.m_pProblem.InternalObject(), false, strName);
				// A name that is not found gives a negative position, and the exception message
				// then names it.
				if (nIndex < 0)
				{
					throw new SolverException(APIerr.Collection_Index, "The problem has no variable " + strName + ".");
				}
				return new Variable(this.m_pProblem, nIndex);
			}
		}
	}
}
