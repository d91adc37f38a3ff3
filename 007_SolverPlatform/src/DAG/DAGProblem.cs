/*
 * Extends Problem with slots for input parameter, stochastic info packet, cube and dimension
 * collections, all starting null. Disposing with true releases the input parameter, cube and
 * dimension collections, runs Destruct, and then lets Problem.Dispose(true) run from a finally
 * block; disposing with false calls only the base.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace SolverPlatform.DAG
{
	public sealed partial class DAGProblem : Problem
	{
		private InputParameterCollection m_pInpParamsColl;
		private DAGStochasticInfoPacketCollection m_pStochInfoPacketColl;
		private DAGCubeCollection m_pCubes;
		private DAGDimensionCollection m_pDimensions;

		/// <summary>
		/// Passes the solver type and the counts to the matching Problem constructor before
		/// clearing its own slots.
		/// </summary>
		public DAGProblem(Solver_Type nSolverType, int nNumVars, int nNumFcns) : base(nSolverType, nNumVars, nNumFcns)
		{
			this.m_pInpParamsColl = null;
			this.m_pStochInfoPacketColl = null;
			this.m_pCubes = null;
			this.m_pDimensions = null;
		}

		public DAGProblem()
		{
			this.m_pInpParamsColl = null;
			this.m_pStochInfoPacketColl = null;
			this.m_pCubes = null;
			this.m_pDimensions = null;
		}

		/// <summary>
		/// Each collection is disposed if present and then set to null, so a second call finds
		/// nulls and skips them.
		/// </summary>
		private void DisposeManaged()
		{
			DAGDimensionCollection dAGDimensionCollection;
			DAGCubeCollection dAGCubeCollection;
			if (this.m_pInpParamsColl != null)
			{
				InputParameterCollection inpParamsColl = this.m_pInpParamsColl;
				if (inpParamsColl != null)
				{
					inpParamsColl.Dispose();
				}
			}
			this.m_pInpParamsColl = null;
			if (this.m_pCubes != null)
			{
				dAGCubeCollection = this.m_pCubes;
				if (dAGCubeCollection != null)
				{
					dAGCubeCollection.Dispose();
				}
			}
			this.m_pCubes = null;
			if (this.m_pDimensions != null)
			{
				dAGDimensionCollection = this.m_pDimensions;
				if (dAGDimensionCollection != null)
				{
					dAGDimensionCollection.Dispose();
				}
			}
			this.m_pDimensions = null;
			this.Destruct(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The attribute lets this method's try/finally see corrupted-state exceptions raised from
		/// native code, so base.Dispose(true) in the finally still runs if releasing a collection
		/// fails that way.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			if (A_0)
			{
				try
				{
					this.DisposeManaged();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
