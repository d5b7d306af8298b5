using System;
using ZallaLio.Config.Messages;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The quarantine and batch calls the newer web wrapper makes through RemoteSpool.
	/// </summary>
	public partial class RemoteSpool
	{
		public static MessageData GetQuarantinedMessage(string sessionStr, string fileName, string spoolName)
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			return spool.GetQuarantinedMessage(sessionStr, fileName, spoolName);
		}

		public static void ResendQuarantineMessage(string sessionStr, string fileName, string spoolName)
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			spool.ResendQuarantineMessage(sessionStr, fileName, spoolName);
		}

		public static void DeleteSpoolMessages(string sessionStr, string search, global::ZallaLio.Common.RemoteInterface.DataClasses.SpoolStatType type)
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			spool.DeleteSpoolMessages(sessionStr, search, type);
		}

		public static void MoveSpoolMessages(string sessionStr, string search, global::ZallaLio.Common.RemoteInterface.DataClasses.SpoolStatType type, string moveLocation)
		{
			if( !IsConnected ) throw new Exception( "Not connected to remote server." );
			spool.MoveSpoolMessages(sessionStr, search, type, moveLocation);
		}
	}
}
