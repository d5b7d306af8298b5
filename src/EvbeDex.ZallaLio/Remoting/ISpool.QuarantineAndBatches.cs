using ZallaLio.Config.Messages;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Spool members the newer web wrapper calls: the virus quarantine's copy of a spool message,
	/// and the messages of one sender, recipient or domain (the spool statistics' rows).
	/// </summary>
	public partial interface ISpool
	{
		MessageData GetQuarantinedMessage(string sessionStr, string fileName, string spoolName);
		void ResendQuarantineMessage(string sessionStr, string fileName, string spoolName);
		void DeleteSpoolMessages(string sessionStr, string search, global::ZallaLio.Common.RemoteInterface.DataClasses.SpoolStatType type);
		void MoveSpoolMessages(string sessionStr, string search, global::ZallaLio.Common.RemoteInterface.DataClasses.SpoolStatType type, string moveLocation);
	}
}
