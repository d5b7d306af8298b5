using System;
using System.Runtime.Serialization;

namespace ZallaLio.Config.Exceptions
{
	/// <summary>
	/// Thrown by the remoting interface for an addition beyond the limits set for the domain (users, aliases, lists).
	/// </summary>
	[Serializable]
	public class DomainLimitExceededException : Exception
	{
		public DomainLimitExceededException() : base("The domain's limit has been reached") {}

		protected DomainLimitExceededException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
}
