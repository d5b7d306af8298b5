using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.MessageRetrieval;
using EvbeDex.ZallaLio.RelayServer.ExchangeRetrieval;
using EWS;
using ZallaLio.Config.Logging;

namespace EvbeDex.ZallaLio.RelayServer.MessageRetrieval.Exchange
{
	/// <summary>
	/// A folder of the Exchange mailbox: it downloads its items into the user's store, or deletes
	/// the user's items of its kind before an import. The ids of the items brought in are kept in
	/// exchangeImport.dat of the user's directory, so a second import skips them.
	/// </summary>
	public abstract class FolderTreeNode
	{
		protected readonly FolderTree containingTree;
		protected readonly ExchangeClient exchangeClient;
		protected readonly User user;
		protected readonly string userEmailAddress;
		protected readonly ExchangeRetrievalSessionLogDelegate logDelegate;

		public event EventHandler<ItemDownloadedEventArgs> ItemDownloaded;

		public string DisplayName { get; set; }

		public FolderTreeNode Parent { get; set; }

		public FolderIdType FolderId { get; set; }

		public List<FolderTreeNode> Children { get; private set; }

		protected FolderTreeNode(FolderTree containingTree, ExchangeClient exchangeClient, User user, string userEmailAddress, ExchangeRetrievalSessionLogDelegate logDelegate)
		{
			this.containingTree = containingTree;
			this.exchangeClient = exchangeClient;
			this.user = user;
			this.userEmailAddress = userEmailAddress;
			this.logDelegate = logDelegate;
			Children = new List<FolderTreeNode>();
		}

		public abstract void DownloadAllItems(string destinationPath);

		public abstract void DeleteAllExistingItems();

		public void AddChildNode(FolderTreeNode node, FolderIdType folderId)
		{
			node.Parent = this;
			node.FolderId = folderId;
			Children.Add(node);
		}

		/// <summary>
		/// This node and every node below it.
		/// </summary>
		public IEnumerable<FolderTreeNode> Descendants()
		{
			return new[] { this }.Concat(Children.SelectMany(c => c.Descendants()));
		}

		public static string ImportRecordPath(User user)
		{
			return Path.Combine(user.MailboxPath, "exchangeImport.dat");
		}

		/// <summary>
		/// The items of this folder that no import brought in yet, with all their properties.
		/// </summary>
		protected List<ItemType> GetNewItems()
		{
			string path = ImportRecordPath(user);
			HashSet<string> imported = new HashSet<string>(File.Exists(path) ? File.ReadAllLines(path) : new string[0]);
			ItemIdType[] ids = exchangeClient.Connection.FindItems(new BaseFolderIdType[] { FolderId }, null, null, string.Empty)
				.Select(i => i.ItemId).Where(id => !imported.Contains(RecordKey(id))).ToArray();
			AddLog(string.Format("Found {0} new items", ids.Length));
			return ids.Length == 0 ? new List<ItemType>() : exchangeClient.Connection.GetItems(ids, null);
		}

		protected void MarkImported(ItemType item)
		{
			File.AppendAllText(ImportRecordPath(user), RecordKey(item.ItemId) + Environment.NewLine);
		}

		private string RecordKey(ItemIdType id)
		{
			return string.Format("{0} {1} {2}", exchangeClient.ExchangeUrl, exchangeClient.Username, id.Id);
		}

		protected void RaiseItemDownloadedEvent(string itemType)
		{
			if (ItemDownloaded != null)
				ItemDownloaded(this, new ItemDownloadedEventArgs { type = itemType });
		}

		protected void AddLog(string logText)
		{
			if (logDelegate != null)
				logDelegate(logText, userEmailAddress, LogLevels.Detailed);
		}

		/// <summary>
		/// Adds the categories the user doesn't have yet to the user's categories.
		/// </summary>
		protected bool SyncCategories(string[] categories)
		{
			List<string> workingList = new List<string>(user.contactCategories);
			foreach (string category in categories)
				if (category != null && !workingList.Any(c => c.EqualsInvariant(category)))
					workingList.Add(category);
			if (workingList.Count == user.contactCategories.Length)
				return false;
			user.contactCategories = workingList.ToArray();
			user.Save();
			return true;
		}
	}
}
