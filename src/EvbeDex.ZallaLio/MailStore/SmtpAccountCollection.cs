using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using ZallaLio.Config.SmtpAccount;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Class that contains a collection of SmtpAccountConfig objects.
	/// Class is thread-safe
	/// </summary>
	public class SmtpAccountCollection
	{
		/// <summary>
		/// Every access to the list goes through the lock below; the properties return copies or
		/// counts taken under it.
		/// </summary>
		private List<SmtpAccountConfig> smtpAccountList = new List<SmtpAccountConfig>();
		private object smtpAccountListLockObj = new object();

		/// <summary>
		/// Gets a copy of the smtp account collection
		/// </summary>
		public SmtpAccountConfig[] SmtpAccounts
		{
			get
			{
				SmtpAccountConfig[] smtpAccountConfigList;
				lock (smtpAccountListLockObj)
				{
					smtpAccountConfigList = smtpAccountList.ToArray();
				}
				return smtpAccountConfigList;
			}
		}

		/// <summary>
		/// Gets the number of relay accounts
		/// </summary>
		public int Count
		{
			get
			{
				int count;
				lock (smtpAccountListLockObj)
				{
					count = smtpAccountList.Count;
				}
				return count;
			}
		}

		/// <summary>
		/// Gets a relay account from the collection based on the given guid
		/// </summary>
		/// <param name="guid">Guid of the desired smtp account</param>
		/// <returns>SmtpAccount if found, null otherwise</returns>
		public SmtpAccountConfig GetSmtpAccount(string guid)
		{
			string guidVal;

			lock (smtpAccountListLockObj)
			{
				guidVal = guid.Trim().ToLowerInvariant();
				for (int i = smtpAccountList.Count - 1; i >= 0; i--)
				{
					if (guidVal == smtpAccountList[i].guid.Trim().ToLowerInvariant())
					{
						return smtpAccountList[i];
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Adds an smtp account to the collection
		/// </summary>
		/// <param name="smtpAccount">SmtpAccount to add</param>
		public void AddSmtpAccount(SmtpAccountConfig smtpAccount)
		{
			lock (smtpAccountListLockObj)
			{
				// An account with an empty guid gets a new 32-hex-digit guid in "N" form, so it
				// can be looked up later.
				if (smtpAccount.guid.Length == 0)
				{
					smtpAccount.guid = Guid.NewGuid().ToString("N");
				}

				smtpAccountList.Add(smtpAccount);
			}
		}

		/// <summary>
		/// Updates an smtp account in the collection based on the passed in config guid
		/// </summary>
		/// <param name="smtpAccount">SmtpAccount to update</param>
		public void UpdateSmtpAccount(SmtpAccountConfig smtpAccount)
		{
			string guid;

			lock (smtpAccountListLockObj)
			{
				guid = smtpAccount.guid.Trim().ToLowerInvariant();
				for (int i = smtpAccountList.Count - 1; i >= 0; i--)
				{
					if (guid == smtpAccountList[i].guid.Trim().ToLowerInvariant())
					{
						smtpAccountList[i] = smtpAccount;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Removes an smtp account from the collection
		/// </summary>
		/// <param name="guid">Guid of the desired smtp account to remove</param>
		public void RemoveSmtpAccount(string guid)
		{
			string guidVal;

			lock (smtpAccountListLockObj)
			{
				guidVal = guid.Trim().ToLowerInvariant();
				for (int i = smtpAccountList.Count - 1; i >= 0; i--)
				{
					if (guidVal == smtpAccountList[i].guid.Trim().ToLowerInvariant())
					{
						smtpAccountList.RemoveAt(i);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Saves this collection of smtp accounts to an Xml file represented by the
		/// passed in <see cref="XmlTextWriter">XmlTextWriter</see>
		/// </summary>
		/// <param name="xmlWriter"><see cref="XmlTextWriter">XmlTextWriter</see> to save this collection to</param>
		public void SaveToXml(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("SmtpAccounts");

			// Iterates over a snapshot copy, so the writes run outside the lock.
			foreach (SmtpAccountConfig smtpAccount in SmtpAccounts)
			{
				smtpAccount.SaveToXml(xmlWriter);
			}

			xmlWriter.WriteEndElement();
		}

		/// <summary>
		/// Loads an instance of this class from the passed in xml.
		/// </summary>
		/// <param name="xmlReader">Xml reader</param>
		/// <returns>Instance of this class</returns>
		public static SmtpAccountCollection LoadFromXml(XmlTextReader xmlReader)
		{
			SmtpAccountCollection tempCollection = new SmtpAccountCollection();

			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "smtpaccounts")
				{
					break;
				}

				if (xmlReader.NodeType == XmlNodeType.Element)
				{
					string nodeName = xmlReader.Name.ToLowerInvariant();

					switch (nodeName)
					{
						case "smtpaccount":
							SmtpAccountConfig smtpAccountConfig = SmtpAccountConfig.LoadFromXml(xmlReader);
							if (smtpAccountConfig != null)
							{
								tempCollection.AddSmtpAccount(smtpAccountConfig);
							}
							break;
					}
				}
			}

			return tempCollection;
		}
	}
}
