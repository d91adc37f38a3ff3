/*
 * The exception every SDK call throws when the engine refuses it: an APIerr code, and the engine's
 * message when it gave one. Check turns a native return code into this exception.
 */
using System;

namespace SolverPlatform
{
	public class SolverException : Exception
	{
		private APIerr m_nErr;

		public SolverException(APIerr nErr) : this(nErr, "Solver SDK error " + (int)nErr + " (" + nErr + ").")
		{
		}

		internal SolverException(APIerr nErr, string strMessage) : base(strMessage)
		{
			this.m_nErr = nErr;
		}

		public APIerr ExceptionType
		{
			get
			{
				return this.m_nErr;
			}
		}

		/// <summary>
		/// Zero is success; any other code throws with the text the native layer left for it.
		/// </summary>
		internal static void Check(int nErr)
		{
			if (nErr != 0)
			{
				string strText = Module1.Error_Text();
				throw strText != "" ? new SolverException((APIerr)nErr, strText) : new SolverException((APIerr)nErr);
			}
		}
	}
}
