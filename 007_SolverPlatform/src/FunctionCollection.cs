/*
 * The problem's functions by position or by name; each access makes a Function view of that position.
 */
using System;

namespace SolverPlatform
{
	public sealed class FunctionCollection
	{
		private Problem m_pProblem;

		internal FunctionCollection(Problem pProblem)
		{
			this.m_pProblem = pProblem;
		}

		public unsafe int Count
		{
			get
			{
				return Module1.Problem_ItemCount(this.m_pProblem.InternalObject(), true);
			}
		}

		/// <summary>
		/// Position must lie in 0..Count-1, with Count asked of the engine on each call; the
		/// Function made here keeps only the problem and position, so nothing is cached.
		/// </summary>
		public Function this[int nIndex]
		{
			get
			{
				if (nIndex < 0 || nIndex >= this.Count)
				{
					throw new SolverException(APIerr.Collection_Index);
				}
				return new Function(this.m_pProblem, nIndex);
			}
		}

		public unsafe Function this[string strName]
		{
			get
			{
				// Passing true makes the lookup search functions; a negative index means no match
				// and becomes Collection_Index naming the function.
				int nIndex = Module1.Problem_ItemFind(this.m_pProblem.InternalObject(), true, strName);
				if (nIndex < 0)
				{
					throw new SolverException(APIerr.Collection_Index, "The problem has no function " + strName + ".");
				}
				return new Function(this.m_pProblem, nIndex);
			}
		}
	}
}
