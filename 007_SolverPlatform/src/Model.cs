/*
 * The loaded model as the engine sees it: how many variables and functions of each type it has
 * (counted in cells), and its parameters such as OptModel, SimModel and FileFormat.
 */
namespace SolverPlatform
{
	public sealed class Model
	{
		private Problem m_pProblem;

		internal Model(Problem pProblem)
		{
			this.m_pProblem = pProblem;
		}

		public ModelNumVariables NumVariables
		{
			get
			{
				return new ModelNumVariables(this.m_pProblem);
			}
		}

		public ModelNumFunctions NumFunctions
		{
			get
			{
				return new ModelNumFunctions(this.m_pProblem);
			}
		}

		public ParameterCollection Params
		{
			get
			{
				return this.m_pProblem.Parameters;
			}
		}
	}

	/// <summary>
	/// Model.NumVariables[type]: Variable_All counts every variable cell.
	/// </summary>
	public sealed class ModelNumVariables
	{
		private Problem m_pProblem;

		internal ModelNumVariables(Problem pProblem)
		{
			this.m_pProblem = pProblem;
		}

		public unsafe int this[Variable_Type nType]
		{
			get
			{
				return Module1.Problem_NumVariables(this.m_pProblem.InternalObject(), (int)nType);
			}
		}
	}

	/// <summary>
	/// Model.NumFunctions[type]: Function_All counts every function cell.
	/// </summary>
	public sealed class ModelNumFunctions
	{
		private Problem m_pProblem;

		internal ModelNumFunctions(Problem pProblem)
		{
			this.m_pProblem = pProblem;
		}

		public unsafe int this[Function_Type nType]
		{
			get
			{
				return Module1.Problem_NumFunctions(this.m_pProblem.InternalObject(), (int)nType);
			}
		}
	}
}
