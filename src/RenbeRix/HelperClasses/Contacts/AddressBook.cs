/*
 * Keeps one owner's contacts and groups in memory and writes them back through RemoteWrapper. Two
 * case-insensitive dictionaries hold them, and every read or write takes that dictionary's
 * FullLock, one dictionary at a time. A book is built by LoadUserAddressBook or LoadDomainAB,
 * which call Fill. It is then changed through the Add and Delete methods. Save sends both whole
 * collections back, replacing the server's copy. GetSimilarContacts and GetUIDFromEmail search a
 * copy taken by GetContacts.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using ZallaLio.Config;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.ExtensionMethods;

#endregion

namespace RenbeRix.HelperClasses.Contacts
{
	[Serializable]
	public class AddressBook : IRename, IShare, IDelete
	{
		readonly Dictionary<string, ContactData> _contactDatas;
		readonly Dictionary<string, ContactGroupData> _contactGroupDatas;
		readonly string _owner;
		/// <summary>
		/// Set only by LoadUserAddressBook after a failed load, and checked by Save.
		/// </summary>
		[NonSerialized]
		bool _loadFailed;

		internal AddressBook(string owner)
		{
			SharingEnabled = true;
			RenamingEnabled = false;
			DeletingEnabled = false;

			_owner = owner;
			
			// Case-insensitive keys, so contact ids that differ only in case name the same entry.
			_contactDatas = new Dictionary<string, ContactData>(StringComparer.InvariantCultureIgnoreCase);
			_contactGroupDatas = new Dictionary<string, ContactGroupData>(StringComparer.InvariantCultureIgnoreCase);
		}

		public bool DeletingEnabled { get; private set; }

		public bool RenamingEnabled { get; private set; }

		public bool SharingEnabled { get; private set; }

		/// <summary>
		/// How many contacts the book holds in all.
		/// </summary>
		public int TotalCount
		{
			get
			{
				using (_contactDatas.FullLock())
					return _contactDatas.Count;
			}
		}

		public ContactData GetContact(string id)
		{
			using (_contactDatas.FullLock())
				return _contactDatas.GetValueOrDefault(id);
		}

		public ContactData[] GetContacts()
		{
			using (_contactDatas.FullLock())
				return _contactDatas.Values.ToArray();
		}

		/// <summary>
		/// A null contact gives null, not an empty array.
		/// </summary>
		public ContactGroupData[] GetGroups(ContactData contact)
		{
			return contact != null
				? GetGroups(contact.Guid.ToLowerInvariant())
				: null;
		}

		/// <summary>
		/// Matches ContactIDs with ==, which is case-sensitive, so the stored ids must be lowercase
		/// to match the lowercased Guid passed in.
		/// </summary>
		private ContactGroupData[] GetGroups(string contactID)
		{
			using (_contactGroupDatas.FullLock())
				return _contactGroupDatas.Values.Where(p => p.ContactIDs.Any(cid => cid == contactID)).ToArray();
		}

		public ContactGroupData GetGroup(string id)
		{
			using (_contactGroupDatas.FullLock())
				return _contactGroupDatas.GetValueOrDefault(id);
		}

		public void AddContact(ContactData contact)
		{
			// Removing the entry first makes the stored key take this Guid's spelling. Assigning
			// through the indexer to an existing key would keep the old key's casing. The removal
			// and the insert take the lock separately.
			DeleteContact(contact);

			using (_contactDatas.FullLock())
				_contactDatas[contact.Guid] = contact;
		}

		public void DeleteContact(ContactData contact)
		{
			DeleteContact(contact.Guid.ToLowerInvariant());
		}

		public void DeleteContact(string id)
		{
			using (_contactDatas.FullLock())
				_contactDatas.Remove(id);
		}

		public void AddGroup(ContactGroupData group)
		{
			DeleteGroup(group);

			using (_contactGroupDatas.FullLock())
				_contactGroupDatas[group.ID] = group;
		}

		private void DeleteGroup(ContactGroupData group)
		{
			DeleteGroup(group.ID);
		}

		private void DeleteGroup(string id)
		{
			using (_contactGroupDatas.FullLock())
				_contactGroupDatas.Remove(id);
		}

		/// <summary>
		/// Puts the loaded contacts and groups in the book, each under its own lock.
		/// </summary>
		private void Fill(ContactData[] contactDatas, ContactGroupData[] groupDatas)
		{
			// Entries are added over what is already there, without clearing it. A later item with
			// the same key overwrites an earlier one.
			using (_contactDatas.FullLock())
				foreach (ContactData cd in contactDatas)
					_contactDatas[cd.Guid] = cd;

			using (_contactGroupDatas.FullLock())
				foreach (ContactGroupData cg in groupDatas)
					_contactGroupDatas[cg.ID] = cg;
		}

		/// <summary>
		/// Any failure while loading yields an empty book for the same owner instead of an
		/// exception; Save then leaves the server's book alone.
		/// </summary>
		public static AddressBook LoadUserAddressBook(string email)
		{
			try
			{
				var book = new AddressBook(email);
				ContactData[] contactDatas;
				ContactGroupData[] groupDatas;
				ContactGroupData noGroup;
				// The no-group value is received and not used. The owner passed is the email
				// given.
				RemoteWrapper.GetAddressBook(Global.CurrentUser, book._owner, out contactDatas, out groupDatas, out noGroup);
				book.Fill(contactDatas, groupDatas);

				return book;
			}
			catch {}

			var emptyBook = new AddressBook(email);
			emptyBook._loadFailed = true;
			return emptyBook;
		}

		/// <summary>
		/// The domain's address book (its global address list); like LoadUserAddressBook, a failure
		/// yields an empty book.
		/// </summary>
		public static AddressBook LoadDomainAB(string domain)
		{
			// Built before the try, so this same book is returned whether or not the remote call
			// succeeds.
			var book = new AddressBook(domain);
			try
			{
				ContactData[] contactDatas;
				ContactGroupData[] groupDatas;
				RemoteWrapper.GetDomainAddressBook(Global.CurrentUser, domain, out contactDatas, out groupDatas);
				book.Fill(contactDatas, groupDatas);
			}
			catch {}

			return book;
		}

		/// <summary>
		/// Both dictionaries are copied under their own locks, then sent together, replacing the
		/// server's address book; a book whose load failed sends nothing.
		/// </summary>
		public void Save()
		{
			if (_loadFailed)
				return;

			ContactData[] cds;
			ContactGroupData[] cgs;
			using (_contactDatas.FullLock())
				cds = _contactDatas.Values.ToArray();
			using (_contactGroupDatas.FullLock())
				cgs = _contactGroupDatas.Values.ToArray();

			RemoteWrapper.SetAddressBook(Global.CurrentUser, _owner, cds, cgs, null);
		}

		public string GetUIDFromEmail(string email)
		{
			// Compares the stored address against the argument, treating a null address as "".
			// Because IsEqualTrimmed needs a non-blank first argument, a blank stored address
			// never matches. Returns "" when no contact matches.
			ContactData contact = GetContacts().FirstOrDefault(p => p.EmailAddressList.Any(q => IsEqualTrimmed(q ?? "", email)));
			return contact != null
				? contact.Guid.ToLowerInvariant()
				: "";
		}

		public ContactData[] GetSimilarContacts(ContactData contact)
		{
			var items = new List<ContactData>();
			// The first test that applies decides each contact. If both contacts have a non-empty
			// first address, only the full address lists are compared, in order, and the name
			// tests are skipped. So ["a@x"] and ["b@x"] are not similar even with the same
			// FullName. If the contact is itself in the book, it matches itself.
			foreach (ContactData c in GetContacts())
				if (IsEqualTrimmed(contact.DisplayAs, c.DisplayAs))
					items.Add(c);
				else if (contact.EmailAddressList.Count > 0 && c.EmailAddressList.Count > 0 && contact.EmailAddressList[0] != "" && c.EmailAddressList[0] != "")
				{
					if (contact.EmailAddressList.SequenceEqual(c.EmailAddressList))
						items.Add(c);
				}
				else if (IsEqualTrimmed(contact.FullName, c.FullName))
					items.Add(c);
				else if (IsEqualTrimmed(contact.FirstName, c.FirstName) && IsEqualTrimmed(contact.LastName, c.LastName))
					items.Add(c);

			return items.ToArray();
		}

		/// <summary>
		/// Null for either argument throws on Trim. A blank a never counts as equal, so two empty
		/// names are not a match.
		/// </summary>
		private bool IsEqualTrimmed(string a, string b)
		{
			a = a.Trim();
			b = b.Trim();

			return a.Length > 0 && a.EqualsInvariant(b);
		}
	}
}
