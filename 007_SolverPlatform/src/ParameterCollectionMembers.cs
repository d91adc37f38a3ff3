/*
 * The rest of ParameterCollection: the model's parameters by position or name. Each Parameter is
 * made once, flagged as auto-created and kept in the Hashtable; Destruct releases those and then
 * the native collection.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SolverPlatform
{
	public sealed partial class ParameterCollection
	{
		private Problem m_pProblem;

		internal unsafe ParameterCollection(CParameterCollection* pCollection, Problem pProblem)
		{
			this.m_pParameterCollection = pCollection;
			this.m_pProblem = pProblem;
			// Cache of Parameter wrappers keyed by boxed position; an absent key yields null.
			this.m_phParameters = new Hashtable();
		}

		public unsafe int Count
		{
			get
			{
				return Module1.ParameterCollection_Count(this.m_pParameterCollection);
			}
		}

		public unsafe Parameter this[int nIndex]
		{
			get
			{
				if (nIndex < 0 || nIndex >= this.Count)
				{
					throw new SolverException(APIerr.Collection_Index);
				}
				Parameter pParameter = (Parameter)this.m_phParameters[nIndex];
				if (pParameter == null)
				{
					// The true argument is stored as the parameter's m_bAutoCreate flag; the
					// wrapper is cached so every later request for this position returns the same
					// object.
					pParameter = new Parameter(Module1.ParameterCollection_Item(this.m_pParameterCollection, nIndex), this.m_pProblem, true);
					this.m_phParameters[nIndex] = pParameter;
				}
				return pParameter;
			}
		}

		public unsafe Parameter this[string strName]
		{
			get
			{
				int nIndex = Module1.ParameterCollection_Find(this.m_pParameterCollection, strName);
				if (nIndex < 0)
				{
					// A missing name raises Param_Missing, not Collection_Index as the position
					// indexer does; a found name goes through the position indexer so it shares
					// its cache.
					throw new SolverException(APIerr.Param_Missing, "There is no parameter " + strName + ".");
				}
				return this[nIndex];
			}
		}

		private unsafe void Destruct([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				// Each cached parameter is released through DisposeAutoCreated before the native
				// collection is deleted; clearing the table and nulling the pointer mean a second
				// Destruct releases neither again.
				foreach (Parameter pParameter in this.m_phParameters.Values)
				{
					pParameter.DisposeAutoCreated();
				}
				this.m_phParameters.Clear();
				if (this.m_pParameterCollection != null)
				{
					Module1.ParameterCollection_Delete(this.m_pParameterCollection);
				}
				this.m_pParameterCollection = null;
			}
		}
	}
}
