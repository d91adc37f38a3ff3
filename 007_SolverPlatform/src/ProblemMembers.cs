/*
 * The rest of Problem: the native problem is created on first use (InitInternal) or by the
 * counted constructor, Load and Save go to the engine and throw SolverException on failure, and
 * the model, solver, engine, variable, function, input and parameter views are made once and kept.
 * Destruct releases the views and then the native problem, and may run more than once.
 */
using System;
using System.Runtime.InteropServices;

namespace SolverPlatform
{
	public partial class Problem
	{
		public unsafe Problem(Solver_Type nSolverType, int nNumVars, int nNumFcns)
		{
			this.PrimaryInit();
			this.m_pProblem = Module1.Problem_New((int)nSolverType, nNumVars, nNumFcns);
		}

		internal unsafe void InitInternal()
		{
			if (this.m_pProblem == null)
			{
				this.m_pProblem = Module1.Problem_New((int)Solver_Type.Minimize, 0, 0);
			}
		}

		protected unsafe void Destruct([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.ReleaseViews();
				if (this.m_pCases != null)
				{
					this.m_pCases.Dispose();
				}
				this.m_pCases = null;
				if (this.m_pProblem != null)
				{
					Module1.Problem_Delete(this.m_pProblem);
				}
				this.m_pProblem = null;
			}
		}

		/// <summary>
		/// The input and parameter collections hold native handles on the loaded model, so a new
		/// load drops them along with the other views.
		/// </summary>
		private void ReleaseViews()
		{
			if (this.m_pInputs != null)
			{
				this.m_pInputs.Dispose();
			}
			this.m_pInputs = null;
			if (this.m_pParameters != null)
			{
				this.m_pParameters.Dispose();
			}
			this.m_pParameters = null;
			this.m_pVariables = null;
			this.m_pFunctions = null;
		}

		public void Load(object ProblemSpecFile, File_Format nFileFormat)
		{
			this.Load(ProblemSpecFile, nFileFormat, "");
		}

		public unsafe void Load(object ProblemSpecFile, File_Format nFileFormat, string Parameters)
		{
			string strFile = ProblemSpecFile as string;
			if (strFile == null)
			{
				throw new SolverException(APIerr.Load_Invalid, "Solver SDK loads a model from a file name.");
			}
			this.ReleaseViews();
			SolverException.Check(Module1.Problem_Load(this.InternalObject(), strFile, (int)nFileFormat, Parameters));
			GC.KeepAlive(this);
		}

		public unsafe void Save(string ProblemSpecFile, File_Format nFileFormat)
		{
			SolverException.Check(Module1.Problem_Save(this.InternalObject(), ProblemSpecFile, (int)nFileFormat));
			GC.KeepAlive(this);
		}

		public unsafe string Name
		{
			get
			{
				return Module1.Problem_GetName(this.InternalObject());
			}
			set
			{
				Module1.Problem_SetName(this.InternalObject(), value);
			}
		}

		public unsafe InputDataCollection InputData
		{
			get
			{
				if (this.m_pInputs == null)
				{
					this.m_pInputs = new InputDataCollection(Module1.Problem_InputData(this.InternalObject()), this);
				}
				return this.m_pInputs;
			}
		}

		/// <summary>
		/// The model's parameters, read by Model.Params.
		/// </summary>
		internal unsafe ParameterCollection Parameters
		{
			get
			{
				if (this.m_pParameters == null)
				{
					this.m_pParameters = new ParameterCollection(Module1.Problem_Params(this.InternalObject()), this);
				}
				return this.m_pParameters;
			}
		}

		public Model Model
		{
			get
			{
				if (this.m_pModel == null)
				{
					this.m_pModel = new Model(this);
				}
				return this.m_pModel;
			}
		}

		public Solver Solver
		{
			get
			{
				if (this.m_pSolver == null)
				{
					this.m_pSolver = new Solver(this);
				}
				return this.m_pSolver;
			}
		}

		public Engine Engine
		{
			get
			{
				if (this.m_pEngine == null)
				{
					this.m_pEngine = new Engine(this);
				}
				return this.m_pEngine;
			}
		}

		public VariableCollection Variables
		{
			get
			{
				if (this.m_pVariables == null)
				{
					this.m_pVariables = new VariableCollection(this);
				}
				return this.m_pVariables;
			}
		}

		public FunctionCollection Functions
		{
			get
			{
				if (this.m_pFunctions == null)
				{
					this.m_pFunctions = new FunctionCollection(this);
				}
				return this.m_pFunctions;
			}
		}
	}
}
