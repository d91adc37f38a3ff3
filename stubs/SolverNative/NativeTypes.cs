// Stands in for the native solver engine's unmanaged object types that 007_SolverPlatform holds
// pointers to (CProblem*, CInputData*, CJSONCalculator* ...). Each is a struct with one handle
// field; Handles maps the handle to the managed engine object behind it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public struct CProblem { internal int m_nHandle; }
public struct CInputData { internal int m_nHandle; }
public struct CInputDataCollection { internal int m_nHandle; }
public struct CParameter { internal int m_nHandle; }
public struct CParameterCollection { internal int m_nHandle; }
public struct CCaseCollection { internal int m_nHandle; }
public struct CJSONCalculator { internal int m_nHandle; }
public struct CInputParameter { internal int m_nHandle; }
public struct CInputParameterCollection { internal int m_nHandle; }
public struct CDAGStochasticInfoPacket { internal int m_nHandle; }
public struct CDAGStochasticInfoPacketCollection { internal int m_nHandle; }
public struct CDBDataFrame { internal int m_nHandle; }
public struct CDecisionTable { internal int m_nHandle; }
public struct CDecisionTableCollection { internal int m_nHandle; }
public struct CExcelCustomData { internal int m_nHandle; }
public struct CExcelCustomDataCollection { internal int m_nHandle; }
public struct CExcelDataFrame { internal int m_nHandle; }
public struct IDataFrame { internal int m_nHandle; }

namespace SolverNative
{
	/// <summary>
	/// The handle table: every pointer handed out is a small block of unmanaged memory whose
	/// first int is a key into this table. Free removes the key and releases the block.
	/// </summary>
	internal static unsafe class Handles
	{
		static readonly Dictionary<int, object> s_objects = new Dictionary<int, object>();
		static int s_nNext;

		internal static T* New<T>(object obj) where T : unmanaged
		{
			int nHandle;
			lock (s_objects)
			{
				nHandle = ++s_nNext;
				s_objects[nHandle] = obj;
			}
			T* p = (T*)Marshal.AllocHGlobal(sizeof(T));
			*(int*)p = nHandle;
			return p;
		}

		internal static T Get<T>(void* p) where T : class
		{
			if (p == null)
				throw new EngineException(3, "The object has been released.");
			lock (s_objects)
			{
				object obj;
				if (!s_objects.TryGetValue(*(int*)p, out obj))
					throw new EngineException(3, "The object has been released.");
				T result = obj as T;
				if (result == null)
					throw new EngineException(48, "The object is not a " + typeof(T).Name + ".");
				return result;
			}
		}

		internal static void Free(void* p)
		{
			if (p == null)
				return;
			lock (s_objects)
				s_objects.Remove(*(int*)p);
			Marshal.FreeHGlobal((IntPtr)p);
		}
	}

	/// <summary>An engine error: an API error code (SolverPlatform's APIerr) and its text.</summary>
	internal sealed class EngineException : Exception
	{
		internal readonly int Code;
		internal EngineException(int nCode, string strMessage) : base(strMessage) { Code = nCode; }
	}
}
