/*
 * Defines a small exception hierarchy: a base WebDAV exception that carries only a message, and
 * two subclasses for invalid paths and bad commands, which callers can catch individually or
 * together through the base type.
 */
using System;

namespace ZallaLio.WebDAV.Exceptions
{
	#region WebDAVException
	public class WebDAVException : Exception
	{
		/// <summary>
		/// This is the only constructor, so an inner exception cannot be attached when wrapping
		/// another failure.
		/// </summary>
		public WebDAVException(string message) : base(message)
		{
		}
	}
	#endregion //WebDAVException

	#region WebDAVInvalidPathException
	public class WebDAVInvalidPathException : WebDAVException
	{
		public WebDAVInvalidPathException(string message) : base(message)
		{
		}
	}
	#endregion //WebDAVInvalidPathException

	#region WebDAVBadCommandException
	public class WebDAVBadCommandException : WebDAVException
	{
		public WebDAVBadCommandException(string message) : base(message)
		{
		}
	}
	#endregion //WebDAVBadCommandException
}
