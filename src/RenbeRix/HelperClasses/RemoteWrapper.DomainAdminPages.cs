using System.Collections.Generic;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.Config.MailingLists;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// The service calls of the domain administration pages (DomainAdmin/).
	/// </summary>
	public static partial class RemoteWrapper
	{
		/// <summary>
		/// Deletes message templates of the user's domain by id (the user owning them).
		/// </summary>
		public static void DeleteMailListMessageTemplates(UserData usr, List<int> idsToDelete)
		{
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.DeleteMailListMessageTemplates(sessionStr, usr.Domain, usr.UserName, idsToDelete));
		}

		/// <summary>
		/// Every message template of the user's domain, whoever owns it.
		/// </summary>
		public static List<MessageTemplate> GetAllMessageTemplates(UserData usr)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetAllMessageTemplates(sessionStr, usr.Domain));
		}

		/// <summary>
		/// The message templates of the user's domain that the user owns.
		/// </summary>
		public static List<MessageTemplate> GetMessageTemplatesForUser(UserData usr)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMessageTemplatesForUser(sessionStr, usr.Domain, usr.UserName));
		}

		/// <summary>
		/// The message template of the user's domain with the given id.
		/// </summary>
		public static MessageTemplate GetMessageTemplateForList(UserData usr, int templateId)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetMessageTemplateForList(sessionStr, usr.Domain, templateId));
		}

		/// <summary>
		/// Saves the subscriber of the user's domain with its fields and lists, as a regular
		/// (not digest) subscriber of each list.
		/// </summary>
		public static void SaveMailListSubscriberWithDetails(UserData usr, ListSubscriber subscriber)
		{
			SaveMailListSubscriberWithDetails(usr, usr.Domain, subscriber, ListSubscriberType.Subscriber);
		}

		/// <summary>
		/// Whether the DNS TXT record of selector._domainkey.domain holds the given public key.
		/// </summary>
		public static bool TestDomainKeyDns(UserData usr, string domain, string selector, string publicPemKey)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.TestDomainKeyDns(sessionStr, domain, selector, publicPemKey));
		}

		/// <summary>
		/// The domain's aliases matching the search string (all for an empty one), as the
		/// aliases grid lists them.
		/// </summary>
		public static List<AliasGridInfo> SearchAliases(UserData usr, string domain, string searchString)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SearchAliases(sessionStr, domain, searchString));
		}

		/// <summary>
		/// Makes the named alias the domain's catch-all ("" for none).
		/// </summary>
		public static void SetCatchAll(UserData usr, string domain, string catchAllAliasName)
		{
			DomainSettingsData settings = GetDomainSettings(usr, domain);
			settings.catchAll = catchAllAliasName;
			SetDomainSettings(usr, domain, settings);
		}

		/// <summary>
		/// How many users the whole server holds.
		/// </summary>
		public static int GetTotalServerUsers(UserData usr)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetTotalServerUsers(sessionStr));
		}

		/// <summary>
		/// Has the service build the domain's global address list again (after the settings of
		/// what it lists changed).
		/// </summary>
		public static void InvalidateDomainGAL(UserData usr, string domain)
		{
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.InvalidateDomainGAL(sessionStr, domain));
		}
	}
}
