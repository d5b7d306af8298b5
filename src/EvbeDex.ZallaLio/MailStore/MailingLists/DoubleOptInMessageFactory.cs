/*
 * Builds the confirmation message for a new mailing-list subscriber from the list's stored double
 * opt-in template. The body's #OptInUrl# placeholder is replaced first by the link to optin.aspx.
 * Then the subject and body are run through String.Format with the list address as {0}.
 */
#region

using System;
using ZallaLio.Config.MailingLists;

using EvbeDex.ZallaLio.MailStore.MailingLists.Data;

#endregion

namespace EvbeDex.ZallaLio.MailStore.MailingLists
{
	public class DoubleOptInMessageFactory
	{
		private readonly SystemMessageRepository systemMessageRepository;

		private DoubleOptInMessageFactory(SystemMessageRepository _systemMessageRepository)
		{
			systemMessageRepository = _systemMessageRepository;
		}

		public DoubleOptInMessageFactory(string domainPath)
			: this(new SystemMessageRepository(domainPath)) { }

		/// <summary>
		///     Generates the double opt-in message.
		/// </summary>
		/// <param name="subscriber">The subscriber.</param>
		/// <param name="list">The list.</param>
		/// <returns></returns>
		public SystemMessage GetDoubleOptInMessage(string domainName, ListSubscriber subscriber, MailingList list)
		{
			// The template object from the repository is edited in place and returned to the
			// caller.
			var message = systemMessageRepository.GetSystemMessage(list.ID, SystemMessageType.DoubleOptIn);
			message.Subject = String.Format(message.Subject, list.ListAddress);
			message.Value = message.Value.Replace("#OptInUrl#", GetDoubleOptInUrl(domainName, subscriber, list));
			message.Value = String.Format(message.Value, list.ListAddress);

			return message;
		}

		private static string GetDoubleOptInUrl(string domainName, ListSubscriber subscriber, MailingList list)
		{
			Mailman mailman = Mailman.Get();

			Domain domain;
			var url = String.Empty;
			// The domain's own base URL is used only when the domain is found and that setting is
			// enabled; otherwise the base is http plus the server's host name.
			if (!mailman.GetDomain(domainName, out domain) || !domain.settings.MailingListBaseUrlEnabled)
			{
				url = "http://" + mailman.settings.ServerSettings.hostName;
			}
			else
			{
				url = domain.settings.MailingListBaseUrl;
			}

			// A slash is added only when missing, so the base joins the path with exactly one. The
			// query carries the subscriber's bounce address as id, the list ID as ml, and the
			// domain name.
			if (!url.EndsWithInvariant("/"))
				url += "/";

			// The site's folder is Public: the link names it so on a case-sensitive file system.
			return string.Format("{0}Public/optin.aspx?id={1}&ml={2}&domain={3}", url, subscriber.BounceAddress, list.ID, domainName);
		}
	}
}
