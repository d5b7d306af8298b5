using System;

namespace ZallaLio.Config.Messages
{
	/// <summary>
	/// One attachment of a message.
	/// </summary>
	[Serializable]
	public class AttachmentData
	{
	}
}
