/*
 * The rest of InputDataCollection: the model's inputs by position or name, each InputData made
 * once and kept in the Hashtable by position; Destruct releases them and the native collection.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace SolverPlatform
{
	public sealed partial class InputDataCollection
	{
		private Problem m_pProblem;

		internal unsafe InputDataCollection(CInputDataCollection* pCollection, Problem pProblem)
		{
			this.m_pInputDataCollection = pCollection;
			this.m_pProblem = pProblem;
			// Keyed by the boxed position; a missing key reads back as null, which marks an input
			// not yet wrapped.
			this.m_phInputDatas = new Hashtable();
		}

		public unsafe int Count
		{
			get
			{
				return Module1.InputDataCollection_Count(this.m_pInputDataCollection);
			}
		}

		public unsafe InputData this[int nIndex]
		{
			get
			{
				if (nIndex < 0 || nIndex >= this.Count)
				{
					throw new SolverException(APIerr.Collection_Index);
				}
				// The first access wraps the native item and caches it, so later calls with the
				// same position return the same InputData object.
				InputData pInput = (InputData)this.m_phInputDatas[nIndex];
				if (pInput == null)
				{
					pInput = new InputData(Module1.InputDataCollection_Item(this.m_pInputDataCollection, nIndex), this.m_pProblem);
					this.m_phInputDatas[nIndex] = pInput;
				}
				return pInput;
			}
		}

		public unsafe InputData this[string strName]
		{
			get
			{
				int nIndex = Module1.InputDataCollection_Find(this.m_pInputDataCollection, strName);
				if (nIndex < 0)
				{
					throw new SolverException(APIerr.Collection_Index, "The model has no input " + strName + ".");
				}
				// Resolving the name to a position and reusing the position indexer keeps one
				// cached object per input: if the input is at position 2, this returns the same
				// object as this[2].
				return this[nIndex];
			}
		}

		private unsafe void Destruct([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				// Cached inputs are disposed before the native collection is deleted; clearing the
				// table and nulling the pointer keep a repeated Destruct from releasing either
				// again.
				foreach (InputData pInput in this.m_phInputDatas.Values)
				{
					pInput.Dispose();
				}
				this.m_phInputDatas.Clear();
				if (this.m_pInputDataCollection != null)
				{
					Module1.InputDataCollection_Delete(this.m_pInputDataCollection);
				}
				this.m_pInputDataCollection = null;
			}
		}
	}
}
