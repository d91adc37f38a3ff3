/*
 * The rest of InputData: it is made by its collection around a native input handle, reads its
 * name and size from the engine, and InternalDispose releases the handle.
 */
namespace SolverPlatform
{
	public sealed partial class InputData
	{
		internal unsafe InputData(CInputData* pInputData, Problem pProblem) : this()
		{
			this.m_pInputData = pInputData;
			this.m_pProblem = pProblem;
		}

		internal unsafe CInputData* InternalObject()
		{
			if (this.m_pInputData == null)
			{
				throw new SolverException(APIerr.ProbPtr_Invalid, "The input data has been released.");
			}
			return this.m_pInputData;
		}

		public unsafe string Name
		{
			get
			{
				return Module1.InputData_Name(this.InternalObject());
			}
		}

		public unsafe int Rows
		{
			get
			{
				return Module1.InputData_Rows(this.InternalObject());
			}
		}

		public unsafe int Columns
		{
			get
			{
				return Module1.InputData_Columns(this.InternalObject());
			}
		}

		internal unsafe void InternalDispose()
		{
			if (this.m_pInputData != null)
			{
				Module1.InputData_Delete(this.m_pInputData);
			}
			this.m_pInputData = null;
		}
	}
}
