/*
 * Managed root of a model: it holds the native problem pointer and slots, all starting null, for
 * the solver, engine, model, current case, the variable and function views, and the engine,
 * solver, evaluator, variable, function, case, input and parameter collections. Internal callers
 * get the native pointer through InternalObject, which runs InitInternal first. Static Lock,
 * Unlock and CTID forward straight to Module1. The integer-format Load and Save overloads cast to
 * File_Format and forward, and Dispose(true) runs Destruct.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace SolverPlatform
{
	public partial class Problem : IDisposable
	{
		internal unsafe CProblem* m_pProblem;
		private Solver m_pSolver;
		private Engine m_pEngine;
		private Model m_pModel;
		private Case m_pCase;
		private Variable m_pVarUncertain;
		private Function m_pFcnUncertain;
		private Variable m_pVarDecision;
		private Function m_pFcnConstraint;
		private Function m_pFcnObjective;
		private Variable m_pVarRecourse;
		private Variable m_pVarCase;
		private Function m_pFcnCase;
		private Function m_pFcnChance;
		private EngineCollection m_pEngines;
		private SolverCollection m_pSolvers;
		private EvaluatorCollection m_pEvaluators;
		private VariableCollection m_pVariables;
		private FunctionCollection m_pFunctions;
		private CaseCollection m_pCases;
		private InputDataCollection m_pInputs;
		private ParameterCollection m_pParameters;
		private Parameter m_pParameter;

		public Problem()
		{
			this.PrimaryInit();
		}

		/// <summary>
		/// InitInternal runs before every return, so internal code that goes through here never
		/// reads m_pProblem without that step.
		/// </summary>
		internal unsafe CProblem* InternalObject()
		{
			this.InitInternal();
			return this.m_pProblem;
		}

		/// <summary>
		/// Sets every slot, including the native pointer, to null without releasing what it held,
		/// so it fits an instance that holds nothing yet.
		/// </summary>
		protected unsafe void PrimaryInit()
		{
			this.m_pProblem = null;
			this.m_pSolver = null;
			this.m_pEngine = null;
			this.m_pModel = null;
			this.m_pCase = null;
			this.m_pVarUncertain = null;
			this.m_pFcnUncertain = null;
			this.m_pVarDecision = null;
			this.m_pFcnConstraint = null;
			this.m_pFcnObjective = null;
			this.m_pVarRecourse = null;
			this.m_pVarCase = null;
			this.m_pFcnCase = null;
			this.m_pFcnChance = null;
			this.m_pEngines = null;
			this.m_pSolvers = null;
			this.m_pEvaluators = null;
			this.m_pVariables = null;
			this.m_pFunctions = null;
			this.m_pCases = null;
			this.m_pInputs = null;
			this.m_pParameters = null;
			this.m_pParameter = null;
		}

		/// <summary>
		/// Lock and Unlock take an untyped pointer and cast it to CProblem* for Module1, so the
		/// pointer passed in must point to a problem.
		/// </summary>
		internal unsafe static void Lock(void* p)
		{
			Module1.Problem_Lock((CProblem*)p);
		}

		internal unsafe static void Unlock(void* p)
		{
			Module1.Problem_Unlock((CProblem*)p);
		}

		internal static uint CTID()
		{
			return Module1.Problem_CTID();
		}

		/// <summary>
		/// These int overloads cast nFileFormat straight to File_Format with no range check, so an
		/// undefined number is passed on as it is.
		/// </summary>
		public void Load(object ProblemSpecFile, int nFileFormat)
		{
			this.Load(ProblemSpecFile, (File_Format)nFileFormat);
		}

		public void Load(object ProblemSpecFile, int nFileFormat, string Parameters)
		{
			this.Load(ProblemSpecFile, (File_Format)nFileFormat, Parameters);
		}

		public void Save(string ProblemSpecFile, int nFileFormat)
		{
			this.Save(ProblemSpecFile, (File_Format)nFileFormat);
		}

		/// <summary>
		/// Virtual so that DAGProblem can release its own collections before this runs Destruct.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			if (A_0)
			{
				this.Destruct(true);
				GC.SuppressFinalize(this);
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
}
