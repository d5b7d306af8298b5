using System;
using System.Runtime.Serialization;

namespace ZallaLio.Config.Exceptions
{
	/// <summary>
	/// A mailing list subscriber named in a request is not on the list.
	/// </summary>
	[Serializable]
	public class SubscriberNotFoundException : Exception
	{
		public SubscriberNotFoundException() : base("The subscriber was not found") {}

		protected SubscriberNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
}
