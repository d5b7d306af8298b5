/*
 * Message-only subtype of WebDAVException; any handler catching the base type also catches it.
 */
using System;

namespace RenbeRix.HelperClasses.WebDAV.Exceptions
{
	[Serializable]
	public class WebDAVBadCommandException : WebDAVException
	{
		public WebDAVBadCommandException(string message) : base(message)
		{
		}
	}
}
