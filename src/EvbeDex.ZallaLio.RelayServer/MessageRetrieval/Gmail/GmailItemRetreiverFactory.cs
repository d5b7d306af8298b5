/*
 * Returns one retriever for contacts and one for calendar, both built with the same account,
 * import user, address and log callback.
 */
using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.RelayServer.MessageRetrieval.Gmail
{
	public static class GmailItemRetreiverFactory
	{
		public static List<GmailItemRetreiver> GetAll(ZallaLio.Config.MailRetrieval.GmailAccountConfig gmailAccount, User importUser, string zallaLioEmail, GmailRetrievalSessionLogDelegate logEvent)
		{
			return new List<GmailItemRetreiver>()
			       	{
						new ContactsRetreiver(gmailAccount,importUser,zallaLioEmail, logEvent),
						new CalendarRetreiver(gmailAccount,importUser,zallaLioEmail,logEvent)
			       	};
		}
	}
}
