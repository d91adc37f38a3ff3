/*
 * The rest of JSONCalculator: the native calculator is created on first use; Open and Save go to
 * the engine and throw SolverException on failure; Calculate evaluates the model's formulas, and
 * Status, StatusText and SaveResults report them. InternalDispose releases the collections and
 * then the native calculator.
 */
using System;

namespace SolverPlatform.DAG
{
	public sealed partial class JSONCalculator
	{
		internal unsafe CJSONCalculator* InternalObject()
		{
			if (this.m_pjc == null)
			{
				this.m_pjc = Module1.JSONCalculator_New();
			}
			return this.m_pjc;
		}

		public void Open(string fileName)
		{
			this.Open(fileName, File_Format.rsFF_MODEL);
		}

		public void Open(string fileName, File_Format nFileFormat)
		{
			this.Open(fileName, "", nFileFormat);
		}

		public unsafe void Open(string fileName, string strLoadParams, File_Format nFileFormat)
		{
			// The inputs of a model opened before belong to that model.
			if (this.m_pInputDataCol != null)
			{
				this.m_pInputDataCol.Dispose();
			}
			this.m_pInputDataCol = null;
			SolverException.Check(Module1.JSONCalculator_Open(this.InternalObject(), fileName, strLoadParams, (int)nFileFormat));
			GC.KeepAlive(this);
		}

		public unsafe void Save(string strFileName, File_Format nFileFormat)
		{
			SolverException.Check(Module1.JSONCalculator_Save(this.InternalObject(), strFileName, (int)nFileFormat));
		}

		public unsafe string Name
		{
			get
			{
				return Module1.JSONCalculator_GetName(this.InternalObject());
			}
			set
			{
				Module1.JSONCalculator_SetName(this.InternalObject(), value);
			}
		}

		public unsafe InputDataCollection InputData
		{
			get
			{
				if (this.m_pInputDataCol == null)
				{
					this.m_pInputDataCol = new InputDataCollection(Module1.JSONCalculator_InputData(this.InternalObject()), null);
				}
				return this.m_pInputDataCol;
			}
		}

		public ModelParamCollection ModelParams
		{
			get
			{
				if (this.m_ModelParams == null)
				{
					this.m_ModelParams = new ModelParamCollection(this);
				}
				return this.m_ModelParams;
			}
		}

		public unsafe void Calculate()
		{
			SolverException.Check(Module1.JSONCalculator_Calculate(this.InternalObject()));
		}

		public unsafe Calc_Status Status
		{
			get
			{
				string strText;
				return (Calc_Status)Module1.JSONCalculator_Status(this.InternalObject(), out strText);
			}
		}

		public unsafe string StatusText
		{
			get
			{
				string strText;
				Module1.JSONCalculator_Status(this.InternalObject(), out strText);
				return strText;
			}
		}

		/// <summary>
		/// Writes the last calculation's results as RASON JSON.
		/// </summary>
		public unsafe void SaveResults(string strFileName)
		{
			SolverException.Check(Module1.JSONCalculator_SaveResults(this.InternalObject(), strFileName));
		}

		internal unsafe void InternalDispose()
		{
			if (this.m_pParams != null)
			{
				this.m_pParams.Dispose();
			}
			this.m_pParams = null;
			if (this.m_pInputDataCol != null)
			{
				this.m_pInputDataCol.Dispose();
			}
			this.m_pInputDataCol = null;
			this.m_ModelParams = null;
			this.m_ObsCol = null;
			if (this.m_pjc != null)
			{
				Module1.JSONCalculator_Delete(this.m_pjc);
			}
			this.m_pjc = null;
		}
	}
}
