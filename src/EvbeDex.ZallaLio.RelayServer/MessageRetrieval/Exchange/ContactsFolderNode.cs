using System;
using System.Linq;
using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.RelayServer.ExchangeRetrieval;
using EWS;
using ZallaLio.Config.MailRetrieval;

namespace EvbeDex.ZallaLio.RelayServer.MessageRetrieval.Exchange
{
	/// <summary>
	/// A contacts folder: its contacts go into the user's address book.
	/// </summary>
	public class ContactsFolderNode : FolderTreeNode
	{
		public ContactsFolderNode(FolderTree containingTree, ExchangeClient exchangeClient, User user, string userEmailAddress, ExchangeRetrievalSessionLogDelegate logDelegate)
			: base(containingTree, exchangeClient, user, userEmailAddress, logDelegate)
		{
		}

		public override void DownloadAllItems(string destinationPath)
		{
			if ((containingTree.WhatToImport & MailboxImportItem.Contacts) != MailboxImportItem.Contacts)
				return;
			Children.Each(ft => ft.DownloadAllItems(destinationPath));

			AddLog("Fetching contacts folder " + DisplayName);
			foreach (ContactItemType contact in GetNewItems().OfType<ContactItemType>())
			{
				ContactInfo info = new ContactInfo();
				info.ID = Guid.NewGuid().ToString();
				CompleteNameType name = contact.CompleteName ?? new CompleteNameType();
				info.Name = PersonName.GetPersonName(contact.DisplayName, contact.GivenName, contact.MiddleName, contact.Surname, name.Title, name.Suffix);
				info.Name.FullName = contact.DisplayName ?? "";
				info.EmailAddress = (contact.EmailAddresses ?? new EmailAddressDictionaryEntryType[0]).Select(e => e.Value).FirstOrDefault() ?? "";
				foreach (PhoneNumberDictionaryEntryType phone in contact.PhoneNumbers ?? new PhoneNumberDictionaryEntryType[0])
				{
					if (phone.Key == PhoneNumberKeyType.HomePhone)
						info.HomePhone = phone.Value;
					else if (phone.Key == PhoneNumberKeyType.MobilePhone)
						info.MobilePhone = phone.Value;
					else if (phone.Key == PhoneNumberKeyType.BusinessPhone)
						info.WorkPhone = phone.Value;
				}
				info.CompanyName = contact.CompanyName ?? "";
				info.BusinessTitle = contact.JobTitle ?? "";
				info.CompanyDepartment = contact.Department ?? "";
				info.Categories = contact.Categories ?? new string[0];
				info.LastModifiedUTC = DateTime.UtcNow;
				if (contact.Categories != null)
					SyncCategories(contact.Categories);
				lock (user.AddressBook)
				{
					user.AddressBook.Add(info);
					user.SaveAddressBook();
				}
				MarkImported(contact);
				RaiseItemDownloadedEvent("contacts");
			}
			AddLog("Done fetching contacts folder " + DisplayName);
		}

		public override void DeleteAllExistingItems()
		{
			AddLog("Deleting all existing ZallaLio contacts");
			lock (user.AddressBook)
			{
				foreach (ContactInfo info in user.AddressBook.GetContacts())
					user.AddressBook.Delete(info);
				user.SaveAddressBook();
			}
		}
	}
}
