using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// The flag changes to store on a message; a flag left at Leave keeps its value.
	/// </summary>
	[Serializable]
	public class MessageFlagsUpdateData
	{
		public MessageFlagUpdateType IsSeen = MessageFlagUpdateType.Leave;
		public MessageFlagUpdateType IsDeleted = MessageFlagUpdateType.Leave;
		public MessageFlagUpdateType IsFlagged = MessageFlagUpdateType.Leave;
		public MessageFlagUpdateType IsReplied = MessageFlagUpdateType.Leave;
		public MessageFlagUpdateType IsForwarded = MessageFlagUpdateType.Leave;
		public MessageFlagUpdateType IsReceiptChecked = MessageFlagUpdateType.Leave;
		public MessageFlagUpdateType IsAnswered = MessageFlagUpdateType.Leave;
		public MessageFlagUpdateType IsDraft = MessageFlagUpdateType.Leave;
	}
}
