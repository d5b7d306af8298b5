using System;

namespace ZallaLio.Common.RemoteInterface.DataClasses.EWS
{
	/// <summary>
	/// One notification of a streaming subscription, with EWS item and folder ids; ids an event
	/// kind does not use stay empty, and unreadCount is -1 when not reported.
	/// </summary>
	[Serializable]
	public class EwsStreamingEvent
	{
		public DateTime timeStamp;
		public EWSModificationType modificationType;
		public string itemId = "";
		public string parentFolderId = "";
		public string folderId = "";
		public string oldItemId = "";
		public string oldParentFolderId = "";
		public int unreadCount = -1;
	}
}
