using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer.ExchangeRetrieval;

namespace EvbeDex.ZallaLio.RelayServer.MessageRetrieval.Exchange
{
	/// <summary>
	/// A node for Exchange folders
	/// </summary>
	public class UnknownFolderNode : FolderTreeNode
	{
		/// <summary>
		/// Initializes a new instance of the UnknownFolderNode class
		/// </summary>
		/// <param name="containingTree">folder tree containing the node</param>
		/// <param name="exchangeClient">exchange client for interaction</param>
		/// <param name="user">user that this node belongs to</param>
		/// <param name="userEmailAddress">user's email address</param>
		/// <param name="logDelegate">log delegate for exchange interaction</param>
		public UnknownFolderNode(FolderTree containingTree, ExchangeClient exchangeClient, User user, string userEmailAddress, ExchangeRetrievalSessionLogDelegate logDelegate)
            : base(containingTree, exchangeClient, user, userEmailAddress, logDelegate)
		{ }
        /// <summary>
        /// Dummy out because unknown folder can not save or retrieve messages. 
        /// </summary>
        /// <param name="destinationPath">nothing</param>
        public override void DownloadAllItems(string destinationPath)
        { 
        }

        /// <summary>
        /// Dummy out because unknown folder can not save or retrieve messages. 
        /// </summary>
        public override void DeleteAllExistingItems() 
        { 
        }
	}
}
