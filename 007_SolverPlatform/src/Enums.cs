/*
 * The SDK's enumerations. Values follow the other engine's RSE/Tools.cs and Enums.cs where a
 * member is there too (APIerr, Optimize_Status, Solver_Type, the Variable_Type and Function_Type
 * bits); the native layer answers with these numbers.
 */
namespace SolverPlatform
{
	public enum APIerr
	{
		Success = 0,
		ProbPtr_Invalid = 3,
		Problem_Invalid = 9,
		Engine_NotSupported = 19,
		Optimize_ResultMissing = 21,
		Param_Missing = 25,
		Param_Value = 26,
		Collection_Index = 27,
		Variable_NotDefined = 31,
		Model_DistInvalid = 39,
		Save_Invalid = 40,
		Load_Invalid = 42,
		Array_Bounds = 43,
		Invalid_Value = 44,
		Feature_Readonly = 46,
		DifferentObjectTypes = 48,
		ObjectReinitialized = 49,
		WrongArraySize = 50,
		Unknown = 51,
	}

	/// <summary>
	/// rsFF_MODEL lets the engine tell the format from the file. XLStd and rsFF_XL are the same
	/// workbook format; JSON and rsFF_RASONv2 are RASON.
	/// </summary>
	public enum File_Format
	{
		rsFF_MODEL = 0,
		LP = 1,
		MPS = 2,
		OSIL = 3,
		XLStd = 4,
		rsFF_XL = 4,
		XLPSI = 5,
		XLWB = 6,
		JSON = 7,
		rsFF_X32 = 8,
		rsFF_RASONv2 = 9,
	}

	public enum Solver_Type
	{
		Simulate = 0,
		Minimize = 1,
		Maximize = 2,
		FindFeas = 3,
	}

	public enum Variable_Type
	{
		Variable_All = 0,
		Variable_Case_Var = 1,
		Variable_Uncertain_Var = 2,
		Variable_Result_Var = 4,
		Variable_Recourse_Var = 8,
	}

	public enum Function_Type
	{
		Function_All = 0,
		Function_Case = 1,
		Function_Uncertain = 2,
		Function_Objective = 4,
		Function_Constraint = 8,
		Function_SoftConst = 16,
		Function_Recourse = 32,
	}

	/// <summary>
	/// Feasible, OptimalInfeasible and LimitedSolution have no counterpart in the other engine's
	/// codes and are numbered after them.
	/// </summary>
	public enum Optimize_Status
	{
		Optimize_Status_NotExecuted = -10,
		Optimize_Status_Optimal = 0,
		Optimize_Status_Converged = 1,
		Optimize_Status_Iter_Limit = 3,
		Optimize_Status_Unbounded = 4,
		Optimize_Status_Infeasible = 5,
		Optimize_Status_Interpret_Err = 12,
		Optimize_Status_Api_Err = 13,
		Optimize_Status_Bounds_Conflict = 19,
		Optimize_Status_Feasible = 23,
		Optimize_Status_OptimalInfeasible = 24,
		Optimize_Status_LimitedSolution = 25,
	}

	public enum Simulate_Status
	{
		Simulate_Status_NotExecuted = -10,
		Simulate_Status_Exact = 0,
		Simulate_Status_Truncated = 1,
		Simulate_Status_Interpret_Err = 12,
		Simulate_Status_Api_Err = 13,
	}

	public enum Calc_Status
	{
		Calc_Status_NotExecuted = -10,
		Calc_Status_Ok = 0,
		Calc_Status_Error = 1,
	}
}
