/*
 * Exceptions of the grid: UserException carries a message meant for the user, which the grid
 * shows in a message box; ObjectIsReadOnlyException is thrown by setters of frozen objects.
 */
using System;

namespace BrireVel
{
	public class UserException : ApplicationException
	{
		public UserException(string message)
			: base(message)
		{
		}
	}

	public class ObjectIsReadOnlyException : Exception
	{
		public ObjectIsReadOnlyException(string message)
			: base(message)
		{
		}
	}
}
