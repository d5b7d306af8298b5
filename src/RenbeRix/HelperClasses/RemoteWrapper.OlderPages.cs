using System;
using System.Collections;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// The statistics, domain forwarding, mailing list and spool calls of the older SOAP services
	/// (WebServices/*.cs) and root pages.
	/// </summary>
	public static partial class RemoteWrapper
	{
		public static StatisticData StatSearch(UserData usr, string email, DateTime dateStart, DateTime dateEnd)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.StatSearch(s, email, dateStart, dateEnd));
		}

		public static StatisticData DomainStatSearch(UserData usr, string domainName, DateTime dateStart, DateTime dateEnd)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.DomainStatSearch(s, domainName, dateStart, dateEnd));
		}

		public static DomainForwardingData GetDomainForwarding(UserData usr, bool includeDomains)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.GetDomainForwarding(s, includeDomains));
		}

		public static DomainForwardingBlockData GetDomainForwardingBlock(UserData usr, int blockID)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.GetDomainForwardingBlock(s, blockID));
		}

		public static void SetDomainForwardingBlock(UserData usr, int blockID, string targetAddress, string[] domains)
		{
			SessionCallWithConnection(usr, s => RemoteMail.SetDomainForwardingBlock(s, blockID, targetAddress, domains));
		}

		public static void AddDomainForwardingBlock(UserData usr, string targetAddress, string[] domains)
		{
			SessionCallWithConnection(usr, s => RemoteMail.AddDomainForwardingBlock(s, targetAddress, domains));
		}

		public static void DeleteDomainForwardingBlock(UserData usr, int blockID)
		{
			SessionCallWithConnection(usr, s => RemoteMail.DeleteDomainForwardingBlock(s, blockID));
		}

		public static MailListBaseSettings GetMailListMainSettings(UserData usr, string listAddress)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.GetMailListMainSettings(s, listAddress));
		}

		public static void SetMailListMainSettings(UserData usr, string listAddress, MailListBaseSettings settings)
		{
			SessionCallWithConnection(usr, s => RemoteMail.SetMailListMainSettings(s, listAddress, settings));
		}

		public static void AddMailList(UserData usr, string domainName, string listName, string moderatorEmail, string description)
		{
			SessionCallWithConnection(usr, s => RemoteMail.AddMailList(s, domainName, listName, moderatorEmail, description));
		}

		public static void DeleteMailList(UserData usr, string listAddress)
		{
			SessionCallWithConnection(usr, s => RemoteMail.DeleteMailList(s, listAddress));
		}

		public static ArrayList SystemStatSearchByDomain(UserData usr, DateTime dateStart, DateTime dateEnd)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.SystemStatSearchByDomain(s, dateStart, dateEnd));
		}

		public static SpoolListData GetSpoolMessages(UserData usr, int count)
		{
			return SessionCall(usr, s => RemoteSpool.GetSpoolMessages(s, count));
		}

		public static void RemoveAllSpoolMessages(UserData usr)
		{
			SessionCall(usr, s => RemoteSpool.RemoveAllMessages(s));
		}
	}
}
