/*
 * Keeps a domain's user, alias and mailing-list account names in memory. Each kind has a list that
 * keeps insertion order and a dictionary keyed by the item's hash key, and each kind has its own
 * lock. Adding takes all three locks, so one hash key can belong to only one account of any kind.
 * Removal, lookups and snapshots take one lock at a time. Load fills the collections from an
 * address XML file and then from the mailing-list database beside it, and Save writes snapshots
 * back out as XML.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

using ZallaLio.Config.MailingLists;

using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.MailingLists.Data;

#endregion

namespace EvbeDex.ZallaLio.MailStore
{
	public class AccountList
	{
		#region Variables

		/// <summary>
		/// Lowercased names of user accounts only; AddAccount appends here in the same step that
		/// fills userHT and userList.
		/// </summary>
		public List<string> UserAccountList = new List<string>();

		// INFO: A user AND an alias cannot share the same name!

		private readonly object accountListFileLockObj = new object();

		private readonly object aliasLockObj = new object();

		private readonly List<AccountItem> aliasList = new List<AccountItem>();

		/// <summary>
		/// Holds the same items as aliasList; AddAccount and RemoveAccount change both under
		/// aliasLockObj. The list and dictionary pairs for users and lists work the same way.
		/// </summary>
		private readonly Dictionary<string, AccountItem> aliasHT = new Dictionary<string, AccountItem>();

		private readonly object listLockObj = new object();

		private readonly List<AccountItem> listList = new List<AccountItem>();

		private readonly Dictionary<string, AccountItem> listHT = new Dictionary<string, AccountItem>();

		private readonly object userLockObj = new object();

		private readonly List<AccountItem> userList = new List<AccountItem>();

		private readonly Dictionary<string, AccountItem> userHT = new Dictionary<string, AccountItem>();

		#endregion Variables

		#region Public Properties

		public List<AccountItem> UserList
		{
			// Returns copies, taken under the matching lock.
			get { lock (userLockObj) { return userList.Clone(); } }
		}

		public List<AccountItem> AliasList
		{
			get { lock (aliasLockObj) { return aliasList.Clone(); } }
		}

		public List<AccountItem> ListList
		{
			get { lock (listLockObj) { return listList.Clone(); } }
		}

		#endregion Public Properties

		#region Overrides of Object

		/// <summary>
		/// Writes users, then aliases, then lists, one per CRLF-ended line. Each kind comes from
		/// its own snapshot, so the three parts need not be from the same instant.
		/// </summary>
		public override string ToString()
		{
			var sb = new StringBuilder();

			foreach (var userItem in UserList)
			{
				sb.AppendFormat("{0}\r\n", userItem);
			}

			foreach (var aliasItem in AliasList)
			{
				sb.AppendFormat("{0}\r\n", aliasItem);
			}

			foreach (var listItem in ListList)
			{
				sb.AppendFormat("{0}\r\n", listItem);
			}

			return sb.ToString();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Adds a user account
		/// </summary>
		/// <param name="name">The name of the user account</param>
		public void AddUser(string name) { AddAccount(name, AccountType.User); }

		/// <summary>
		/// Adds an alias account
		/// </summary>
		/// <param name="name">the name of the alias account</param>
		public void AddAlias(string name) { AddAccount(name, AccountType.Alias); }

		/// <summary>
		/// Adds a mailing list account
		/// </summary>
		/// <param name="name">the name of the mailing list account</param>
		public void AddList(string name) { AddAccount(name, AccountType.List); }

		public void AddAccount(string name, AccountType type) { AddAccount(new AccountItem(name, type)); }

		/// <summary>
		/// An item whose hash key is already in any of the three dictionaries is dropped with no
		/// error. The key is computed once, before any lock is taken, and used for all three
		/// checks.
		/// </summary>
		public void AddAccount(AccountItem accountItem)
		{
			var hashKey = accountItem.GetHashKey();

			// Each kind takes all three locks, always in the same order, so a name is checked and
			// added while no account of another kind is added or removed.
			switch (accountItem.type)
			{
				case AccountType.User:
					lock (userLockObj)
					lock (aliasLockObj)
					lock (listLockObj)
					{
						// add it to the account list only if a user, list, or alias account with matching name doesn't already exist
						if (!userHT.ContainsKey(hashKey) && !listHT.ContainsKey(hashKey) && !aliasHT.ContainsKey(hashKey))
						{
							UserAccountList.Add(accountItem.name.ToLowerInvariant());
							userHT.Add(hashKey, accountItem);
							userList.Add(accountItem);
						}
					}
					break;

				case AccountType.Alias:
					lock (userLockObj)
					lock (aliasLockObj)
					lock (listLockObj)
					{
						// add it to the account list only if a user, list, or alias account with matching name doesn't already exist
						if (!userHT.ContainsKey(hashKey) && !listHT.ContainsKey(hashKey) && !aliasHT.ContainsKey(hashKey))
						{
							aliasHT.Add(hashKey, accountItem);
							aliasList.Add(accountItem);
						}
					}
					break;

				case AccountType.List:
					lock (userLockObj)
					lock (aliasLockObj)
					lock (listLockObj)
					{
						// add it to the account list only if a user, list, or alias account with matching name doesn't already exist
						if (!userHT.ContainsKey(hashKey) && !listHT.ContainsKey(hashKey) && !aliasHT.ContainsKey(hashKey))
						{
							listHT.Add(hashKey, accountItem);
							listList.Add(accountItem);
						}
					}
					break;
			}
		}

		public void RemoveUser(string name) { RemoveAccount(name, AccountType.User); }

		public void RemoveAlias(string name) { RemoveAccount(name, AccountType.Alias); }

		public void RemoveList(string name) { RemoveAccount(name, AccountType.List); }

		/// <summary>
		/// Only the collections of the given kind are touched, so removing an absent name, or a
		/// name under the wrong kind, does nothing. The list is walked backwards so that RemoveAt
		/// never shifts an entry not yet checked, and every entry with a matching key is dropped.
		/// </summary>
		public void RemoveAccount(string name, AccountType accountType)
		{
			var hashKey = AccountItem.GetHashKey(name);
			switch (accountType)
			{
				case AccountType.User:
					lock (userLockObj)
					{
						userHT.Remove(hashKey);
						for (var i = userList.Count - 1; i >= 0; i--)      
						{
							var account = userList[i];
							if (account.GetHashKey() == hashKey)
								userList.RemoveAt(i);
						}
					}
					break;

				case AccountType.Alias:
					lock (aliasLockObj)
					{
						aliasHT.Remove(hashKey);
						for (var i = aliasList.Count - 1; i >= 0; i--)      
						{
							var account = aliasList[i];
							if (account.GetHashKey() == hashKey)
								aliasList.RemoveAt(i);
						}
					}
					break;

				case AccountType.List:
					lock (listLockObj)
					{
						listHT.Remove(hashKey);
						for (var i = listList.Count - 1; i >= 0; i--)       
						{
							var account = listList[i];
							if (account.GetHashKey() == hashKey)
								listList.RemoveAt(i);
						}
					}
					break;
			}
		}

		public string[] SearchUsers(string searchStr)
		{
			return SearchAccountList(searchStr, UserList);
		}

		public string[] SearchAliases(string searchStr)
		{
			return SearchAccountList(searchStr, AliasList);
		}

		public string[] SearchLists(string searchStr)
		{
			return SearchAccountList(searchStr, ListList);
		}

		/// <summary>
		/// Matches by substring after trimming and lowercasing both sides, and returns the names as
		/// stored. For example, a search of " Jo " becomes "jo" and matches "John" and "Mojo". "*"
		/// returns every name, and so does an empty or blank search, because IndexOf of an empty
		/// string is 0. searchStr must not be null.
		/// </summary>
		private string[] SearchAccountList(string searchStr, IEnumerable<AccountItem> accountListToSearch)
		{
			var foundList = new List<string>();
			var trimmedLowerSearch = searchStr.Trim().ToLowerInvariant();
			string trimmedLowerName;
			foreach (AccountItem accountItem in accountListToSearch)
			{
				trimmedLowerName = accountItem.name.Trim().ToLowerInvariant();
				if (trimmedLowerName.IndexOf(trimmedLowerSearch) != -1 || trimmedLowerSearch == "*")
					foundList.Add(accountItem.name);
			}
			return foundList.ToArray();
		}

		/// <summary>
		/// Checks users, then aliases, then lists, each under its own lock that is released before
		/// the next check. It returns true at the first dictionary holding the key.
		/// </summary>
		public bool Exists(string name)
		{
			var hashKey = AccountItem.GetHashKey(name);

			lock (userLockObj)
			{
				if (userHT.ContainsKey(hashKey))
					return true;
			}

			lock (aliasLockObj)
			{
				if (aliasHT.ContainsKey(hashKey))
					return true;
			}

			lock (listLockObj)
			{
				if (listHT.ContainsKey(hashKey))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Adds to the current accounts rather than replacing them, and AddAccount drops any name
		/// already present. A read error ends the XML pass silently but keeps the accounts added so
		/// far, and the database step still runs.
		/// </summary>
		public void Load(string accountListXmlPath)
		{
			XmlTextReader xmlReader = null;
			string name;
			string type;

			try
			{
				using (xmlReader = new XmlTextReader(accountListXmlPath))
				{
					while (xmlReader.Read())
					{
						if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name.ToLowerInvariant() == "address")
						{
							name = xmlReader.GetAttribute("name");
							type = xmlReader.GetAttribute("type");

							// If either plain attribute is missing, both are read again with the
							// d2p1 prefix, overwriting any plain value found.
							if (name == null || type == null)
							{
								name = xmlReader.GetAttribute("d2p1:name");
								type = xmlReader.GetAttribute("d2p1:type");
							}

							if (name != null && type != null)
							{
								// "user" and "mailbox" both add a user. Any other type, including
								// the List type that Save writes, is skipped here; mailing lists
								// are added from the database below instead.
								switch (type.Trim().ToLowerInvariant())
								{
									case "user":
										AddUser(name);
										break;
									case "mailbox":
										AddUser(name);
										break;
									case "alias":
										AddAlias(name);
										break;
								}
							}
						}
					}
				}
			}
			catch
			{
				//well, we tried.
			}

			try
			{
				// The database is looked for as mailinglist.db in the XML file's directory. Each
				// stored list's address becomes a List account, and errors here are swallowed as
				// well.
				var domainPath = Path.GetDirectoryName(accountListXmlPath);
				var path = Path.Combine(domainPath, "mailinglist.db");

				if (File.Exists(path))
				{
					var repository = new MailingListRepository(domainPath);
					var lists = repository.GetAll();
					foreach (MailingList list in lists)
						this.AddList(list.ListAddress);
				}
			}
			catch
			{

			}
		}

		/// <summary>
		/// Each kind is copied under its own lock, and the file is then written with no account
		/// lock held. The file lock stops two Save calls on this instance from writing at the same
		/// moment. The output has an AddressList root with one Address element per account: users
		/// first, then aliases, then lists.
		/// </summary>
		public void Save(string accountListXmlPath)
		{
			List<AccountItem> userListCopy = null;
			List<AccountItem> aliasListCopy = null;
			List<AccountItem> listListCopy = null;

			lock (userLockObj)
			{
				userListCopy = userList.Clone();
			}
			lock (aliasLockObj)
			{
				aliasListCopy = aliasList.Clone();
			}
			lock (listLockObj)
			{
				listListCopy = listList.Clone();
			}

			lock (accountListFileLockObj)
			{
				using (var writer = new XmlTextWriter(accountListXmlPath, Encoding.UTF8))
				{
					writer.Formatting = Formatting.Indented;
					writer.WriteStartDocument();
					writer.WriteStartElement("AddressList");
					WriteAddressList(writer, userListCopy);
					WriteAddressList(writer, aliasListCopy);
					WriteAddressList(writer, listListCopy);
					writer.WriteEndElement();
					writer.WriteEndDocument();
					writer.Flush();
					writer.Close();
				}
			}
		}

		/// <summary>
		/// The type attribute is the AccountType enum name, so after lowercasing Load reads users
		/// and aliases back as "user" and "alias".
		/// </summary>
		private void WriteAddressList(XmlWriter writer, IEnumerable<AccountItem> addressList)
		{
			foreach (AccountItem account in addressList)
			{
				writer.WriteStartElement("Address");
				writer.WriteAttributeString("type", account.type.ToString());
				writer.WriteAttributeString("name", account.name);
				writer.WriteEndElement();
			}
		}
		#endregion
	}
}
