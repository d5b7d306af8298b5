/*
 * Message-only base exception that the other WebDAV exception types here derive from.
 */
using System;

namespace RenbeRix.HelperClasses.WebDAV.Exceptions
{
	[Serializable]
	public class WebDAVException : Exception
	{
		public WebDAVException(string message) : base(message)
		{
		}
	}
}
