/*
 * The rest of Parameter: made by its collection around a native parameter pointer; Value reads the
 * parameter's number from the engine and InternalDispose releases the pointer.
 */
using System;

namespace SolverPlatform
{
	public sealed partial class Parameter
	{
		internal unsafe Parameter(CParameter* pParameter, Problem pProblem, bool bAutoCreate)
		{
			this.m_pParameter = pParameter;
			this.m_pProblem = pProblem;
			this.m_bAutoCreate = bAutoCreate;
		}

		public unsafe string Name
		{
			get
			{
				return Module1.Parameter_Name(this.m_pParameter);
			}
		}

		public unsafe double Value
		{
			get
			{
				object value;
				SolverException.Check(Module1.Parameter_Value(this.m_pParameter, out value));
				return Convert.ToDouble(value);
			}
		}

		internal unsafe void InternalDispose()
		{
			if (this.m_pParameter != null)
			{
				Module1.Parameter_Delete(this.m_pParameter);
			}
			this.m_pParameter = null;
		}
	}
}
