using System;
using System.IO;
using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer.ExchangeRetrieval;
using EWS;
using ZallaLio.Config.MailRetrieval;

namespace EvbeDex.ZallaLio.RelayServer.MessageRetrieval.Exchange
{
	/// <summary>
	/// A mail folder: its messages (their MIME content) go into the user's folder of the same
	/// path, made when missing.
	/// </summary>
	public class MailFolderNode : FolderTreeNode
	{
		public MailFolderNode(FolderTree containingTree, ExchangeClient exchangeClient, User user, string userEmailAddress, ExchangeRetrievalSessionLogDelegate logDelegate)
			: base(containingTree, exchangeClient, user, userEmailAddress, logDelegate)
		{
		}

		/// <summary>
		/// The folder's path in the user's mailbox: below its parent's when that is a mail folder.
		/// </summary>
		public string FolderPath
		{
			get { return Parent is MailFolderNode ? ((MailFolderNode)Parent).FolderPath + "/" + DisplayName : DisplayName; }
		}

		public override void DownloadAllItems(string destinationPath)
		{
			if ((containingTree.WhatToImport & MailboxImportItem.Email) != MailboxImportItem.Email)
				return;

			AddLog("Fetching mail folder " + FolderPath);
			Mailbox mailbox = GetMailbox(true);
			if (mailbox == null)
			{
				AddLog("Failed to open or make the folder " + FolderPath);
				return;
			}
			foreach (ItemType item in GetNewItems())
			{
				if (item.MimeContent == null)
					continue;
				string filePath = Path.Combine(destinationPath, Guid.NewGuid().ToString("N") + ".eml");
				File.WriteAllBytes(filePath, Convert.FromBase64String(item.MimeContent.Value));
				bool isRead = item is MessageType && ((MessageType)item).IsRead;
				MessageFlags flags = new MessageFlags(isRead, false, false, false, false, false, false);
				bool added = mailbox.AddMessageWithDate(filePath, flags, (int)new FileInfo(filePath).Length, item.DateTimeReceivedSpecified ? item.DateTimeReceived.ToLocalTime() : DateTime.Now);
				File.Delete(filePath);
				if (!added)
					break;
				MarkImported(item);
				RaiseItemDownloadedEvent("email");
			}
			AddLog("Done fetching mail folder " + FolderPath);

			Children.Each(ft => ft.DownloadAllItems(destinationPath));
		}

		public override void DeleteAllExistingItems()
		{
			Mailbox mailbox = GetMailbox(false);
			if (mailbox != null)
			{
				AddLog("Deleting all existing ZallaLio messages of " + FolderPath);
				mailbox.ClearMessages();
			}
		}

		private Mailbox GetMailbox(bool create)
		{
			MailboxManager mm;
			if (!Mailman.Get().GetMailboxManager(userEmailAddress, out mm))
				return null;
			Mailbox mailbox = mm.GetMailbox(FolderPath);
			if (mailbox == null && create && mm.CreateMailbox(FolderPath))
				mailbox = mm.GetMailbox(FolderPath);
			return mailbox;
		}
	}
}
