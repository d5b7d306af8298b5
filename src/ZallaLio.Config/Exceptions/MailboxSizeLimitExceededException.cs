using System;
using System.Runtime.Serialization;

namespace ZallaLio.Config.Exceptions
{
	/// <summary>
	/// Thrown by the remoting interface when a message would take a mailbox beyond its size limit.
	/// </summary>
	[Serializable]
	public class MailboxSizeLimitExceededException : Exception
	{
		public MailboxSizeLimitExceededException() : base("The mailbox's size limit has been reached") {}

		protected MailboxSizeLimitExceededException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
}
