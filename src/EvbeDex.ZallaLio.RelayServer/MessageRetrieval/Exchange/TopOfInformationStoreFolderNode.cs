/*
 * Defines the tree's top folder node, whose download and delete overrides do nothing, so neither
 * call fetches items from Exchange or changes the user's stored data.
 */
using Exc = EWS;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer.ExchangeRetrieval;

namespace EvbeDex.ZallaLio.RelayServer.MessageRetrieval.Exchange
{
	public class TopOfInformationStoreFolderNode : FolderTreeNode
	{
		public TopOfInformationStoreFolderNode(FolderTree containingTree, ExchangeClient exchangeClient, User user, string userEmailAddress, ExchangeRetrievalSessionLogDelegate logDelegate)
			: base(containingTree, exchangeClient, user, userEmailAddress, logDelegate)
		{
		}

		/// <summary>
		/// Left empty on purpose: this node only holds child folders.
		/// </summary>
		public override void DownloadAllItems(string destinationPath)
		{
		}

		/// <summary>
		/// Leaves existing stored items untouched when called on this node.
		/// </summary>
		public override void DeleteAllExistingItems()
		{
		}


	}
}
