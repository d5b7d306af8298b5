using System;
using System.Runtime.Serialization;

namespace ZallaLio.Config.Exceptions
{
	/// <summary>
	/// Thrown by the remoting interface for an addition beyond the limits of the licence (domains, users).
	/// </summary>
	[Serializable]
	public class SystemLimitExceededException : Exception
	{
		public SystemLimitExceededException() : base("The system's limit has been reached") {}

		protected SystemLimitExceededException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
}
