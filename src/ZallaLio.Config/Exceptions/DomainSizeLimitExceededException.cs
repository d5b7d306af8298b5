using System;
using System.Runtime.Serialization;

namespace ZallaLio.Config.Exceptions
{
	/// <summary>
	/// Thrown by the remoting interface when a message would take a domain beyond its size limit.
	/// </summary>
	[Serializable]
	public class DomainSizeLimitExceededException : Exception
	{
		public DomainSizeLimitExceededException() : base("The domain's size limit has been reached") {}

		protected DomainSizeLimitExceededException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
}
