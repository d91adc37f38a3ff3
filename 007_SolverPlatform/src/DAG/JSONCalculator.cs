/*
 * Wraps a native JSON calculator and keeps references to input parameter, model parameter,
 * observation and input data collections. The constructor sets the native pointer, m_pParams,
 * m_ModelParams and m_pInputDataCol to null and clears m_bAutoCreate. Integer-format Open and Save
 * overloads cast to File_Format and forward, and disposal goes through InternalDispose.
 */
using System;
using System.Runtime.InteropServices;

namespace SolverPlatform.DAG
{
	public sealed partial class JSONCalculator : IDisposable
	{
		internal unsafe CJSONCalculator* m_pjc;
		internal InputParameterCollection m_pParams;
		internal ModelParamCollection m_ModelParams;
		internal DAGObservationCollection m_ObsCol;
		internal InputDataCollection m_pInputDataCol;
		/// <summary>
		/// Left false by the public constructor.
		/// </summary>
		internal bool m_bAutoCreate;

		public unsafe JSONCalculator()
		{
			this.m_pjc = null;
			this.m_pParams = null;
			this.m_ModelParams = null;
			this.m_pInputDataCol = null;
			this.m_bAutoCreate = false;
		}

		private void Destruct([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.InternalDispose();
			}
		}

		/// <summary>
		/// Each of these overloads only casts nFileFormat to File_Format and forwards, so the
		/// values accepted are whatever the File_Format overloads accept.
		/// </summary>
		public void Open(string fileName, string strLoadParams, int nFileFormat)
		{
			this.Open(fileName, strLoadParams, (File_Format)nFileFormat);
		}

		public void Open(string fileName, int nFileFormat)
		{
			this.Open(fileName, (File_Format)nFileFormat);
		}

		public void Save(string strFileName, int nFileFormat)
		{
			this.Save(strFileName, (File_Format)nFileFormat);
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
