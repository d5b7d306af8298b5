using System.Linq;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// The domain administrator's pages' calls: the spam checks a domain weights, kept in its settings,
	/// and the older mailing-list pages' digest settings, files and subscribers.
	/// </summary>
	public static partial class RemoteWrapper
	{
		public static SpamCheckData[] GetAvailableSpamChecks(UserData usr)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.mail.GetAvailableSpamChecks(s));
		}

		/// <summary>
		/// Gives the domain's check of that name (any case) the new weight, or adds the check.
		/// </summary>
		public static void AddOrSetDomainSpamCheck(UserData usr, string domain, SpamCheckData newCheck)
		{
			DomainSettingsData settings = GetDomainSettings(usr, domain);
			SpamCheckData existing = settings.spamChecks.FirstOrDefault(c => c.Name.ToLower() == newCheck.Name.ToLower());
			if (existing != null)
				existing.Weight = newCheck.Weight;
			else
				settings.spamChecks = settings.spamChecks.Concat(new[] { newCheck }).ToArray();
			SetDomainSettings(usr, domain, settings);
		}

		public static void RemoveDomainSpamCheck(UserData usr, string domain, string checkName)
		{
			DomainSettingsData settings = GetDomainSettings(usr, domain);
			settings.spamChecks = settings.spamChecks.Where(c => c.Name.ToLower() != checkName.ToLower()).ToArray();
			SetDomainSettings(usr, domain, settings);
		}

		// The older list pages name a list by its full address (list@domain).

		public static MailListDigestSettings GetMailListDigestSettings(UserData usr, string listAddress)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.GetMailListDigestSettings(s, listAddress));
		}

		public static void SetMailListDigestSettings(UserData usr, string listAddress, MailListDigestSettings settings)
		{
			SessionCallWithConnection(usr, s => RemoteMail.SetMailListDigestSettings(s, listAddress, settings));
		}

		public static string GetMailListFile(UserData usr, string listAddress, MailListFileType fileType)
		{
			return SessionCallWithConnection(usr, s => RemoteMail.GetMailListFile(s, listAddress, fileType));
		}

		public static void SetMailListFile(UserData usr, string listAddress, MailListFileType fileType, string text)
		{
			SessionCallWithConnection(usr, s => RemoteMail.SetMailListFile(s, listAddress, fileType, text));
		}

		public static string[] GetMailListSubscribers(UserData usr, string listAddress, ListTypes listType)
		{
			return GetMailListSubscribers(usr, listAddress.Substring(listAddress.IndexOf('@') + 1), listAddress, listType);
		}
	}
}
