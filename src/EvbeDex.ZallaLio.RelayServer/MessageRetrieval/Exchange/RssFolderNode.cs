using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer.ExchangeRetrieval;

namespace EvbeDex.ZallaLio.RelayServer.MessageRetrieval.Exchange
{
	/// <summary>
	/// The RSS feeds folder: its posts come in as messages, as a mail folder's do.
	/// </summary>
	public class RssFolderNode : MailFolderNode
	{
		public RssFolderNode(FolderTree containingTree, ExchangeClient exchangeClient, User user, string userEmailAddress, ExchangeRetrievalSessionLogDelegate logDelegate)
			: base(containingTree, exchangeClient, user, userEmailAddress, logDelegate)
		{
		}
	}
}
