using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer.ExchangeRetrieval;

namespace EvbeDex.ZallaLio.RelayServer.MessageRetrieval.Exchange
{
	/// <summary>
	/// The top of the folder tree, holding the folders whose parent the server did not list.
	/// </summary>
	public class RootFolderNode : FolderTreeNode
	{
		public RootFolderNode(FolderTree containingTree, ExchangeClient exchangeClient, User user, string userEmailAddress, ExchangeRetrievalSessionLogDelegate logDelegate)
			: base(containingTree, exchangeClient, user, userEmailAddress, logDelegate)
		{
		}

		public override void DownloadAllItems(string destinationPath)
		{
			Children.Each(ft => ft.DownloadAllItems(destinationPath));
		}

		/// <summary>
		/// Every folder of the tree deletes the user's items of its kind.
		/// </summary>
		public override void DeleteAllExistingItems()
		{
			foreach (FolderTreeNode node in Descendants())
				if (node != this)
					node.DeleteAllExistingItems();
		}
	}
}
