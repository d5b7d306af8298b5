/*
 * Declares the remote operations on the message spool and the status codes a spooled message can
 * carry. Every operation takes a session string first. A single message is named by its file name
 * together with its spool name. Listing has three overloads, the widest adding a count with sort,
 * search and filter strings.
 */
using ZallaLio.Config.Messages;
using ZallaLio.Config.Gateway;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
	#region ISpool Interface
	public partial interface ISpool
	{
		SpoolListData GetSpoolMessages(string sessionStr);
		SpoolListData GetSpoolMessages(string sessionStr, int count);
		SpoolListData GetSpoolMessages(string sessionStr, int count, string sortStr, string search, string filter);
		
		/// <summary>
		/// Removing, pushing delivery, setting priority and reading recipients or content all need
		/// the same file and spool name pair.
		/// </summary>
		void RemoveMessage(string sessionStr, string fileName, string spoolName);
		void RemoveAllMessages(string sessionStr);
		void ResetAllMessages(string sessionStr);
		void PushMessageDelivery(string sessionStr, string fileName, string spoolName);
		void SetMessagePriority(string sessionStr, string fileName, string spoolName, int priority);
		SpoolMessageRecipient[] ListRecipients(string sessionStr, string fileName, string spoolName);
		MessageData GetSpoolMessage(string sessionStr, string fileName, string spoolName);
		void SendMailListDigest(string sessionStr, string listAddress);

		bool IsRunning(string sessionStr);

		void Reload(string sessionStr, int count);
		int GetSpoolMessageCount(string sessionStr, bool reload);
		int GetDecludeMessageCount(string sessionStr, bool reload);
		GatewayStats[] GetGatewaySpoolCounts(string sessionStr);
	}
	#endregion
	#region SpoolMessageXY Structures and enumerations
	/// <summary>
	/// Each status has an explicit number from 0 to 13, so reordering the names keeps every stored
	/// or transmitted value.
	/// </summary>
	public enum SpoolMessageStatus
	{
		Writing=0,
		Delay=1,
		SpoolExecutable=2,
		SpamCheck=3,
		LocalDelivery=4,
		RemoteDelivery=5,
		RemoteDeliveryProcessing=6,
		Spooled=7,
		Local=8,
		Remote=9,
		Gateway=10,
		Failing=11,
		Waiting=12,
		Sending=13
	}
	
	#endregion
}
