/*
 * Wraps one native input-data object linked to a Problem, and offers element and value views that
 * both point back to this instance. The native pointer and the problem start null, and disposal
 * goes through InternalDispose.
 */
using System;
using System.Runtime.InteropServices;

namespace SolverPlatform
{
	public sealed partial class InputData : IDisposable
	{
		private unsafe CInputData* m_pInputData;
		private Problem m_pProblem;
		private InputDataElementCollection m_pElements;
		private InputDataValueCollection m_pValues;

		public unsafe InputData()
		{
			this.m_pInputData = null;
			this.m_pProblem = null;
			// Both views are built here in the constructor, so _Element and Value return the same
			// non-null objects for the life of this instance.
			this.m_pElements = new InputDataElementCollection(this);
			this.m_pValues = new InputDataValueCollection(this);
		}

		/// <summary>
		/// Releases nothing unless disposing is true.
		/// </summary>
		private void Destruct([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.InternalDispose();
			}
		}

		public InputDataElementCollection _Element
		{
			get
			{
				return this.m_pElements;
			}
		}

		public InputDataValueCollection Value
		{
			get
			{
				return this.m_pValues;
			}
		}

		protected void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			if (A_0)
			{
				this.InternalDispose();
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
