using System;
using System.Runtime.Serialization;

namespace ZallaLio.Config.Throttling
{
	/// <summary>
	/// Thrown by the remoting interface when a sender has sent more than its throttling allows.
	/// </summary>
	[Serializable]
	public class ThrottledException : Exception
	{
		public ThrottledException() : base("The sender is throttled") {}

		protected ThrottledException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
}
