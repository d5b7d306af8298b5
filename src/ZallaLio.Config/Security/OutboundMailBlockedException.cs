using System;
using System.Runtime.Serialization;

namespace ZallaLio.Config.Security
{
	/// <summary>
	/// Thrown by the remoting interface when the sender's outbound mail is blocked.
	/// </summary>
	[Serializable]
	public class OutboundMailBlockedException : Exception
	{
		public OutboundMailBlockedException() : base("Outbound mail is blocked") {}

		protected OutboundMailBlockedException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
}
