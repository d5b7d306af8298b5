using System;
using System.Collections;
using System.Text;
using System.Xml;
using EvbeDex.IO;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// This provides ways to search for and store domain information
	/// </summary>
	public class DomainList
	{
		#region Fields

		/// <summary>
		/// Serializes writers of the XML file in Save, so two saves never write the same path at
		/// once; it does not guard the in-memory lists.
		/// </summary>
		private object domainListFileLockObj = new Object();

		/// <summary>
		/// Guards domainList and domainHT together; the list keeps insertion order and the table
		/// gives lookup by key, so both must change under one lock.
		/// </summary>
		private object domainLockObj = new Object();
		private ArrayList domainList = new ArrayList();
		private Hashtable domainHT = new Hashtable();

		/// <summary>
		/// Guards domainAliasList and domainAliasHT, kept in step the same way as the domain pair.
		/// </summary>
		private object domainAliasLockObj = new Object();
		private ArrayList domainAliasList = new ArrayList();
		private Hashtable domainAliasHT = new Hashtable();

		#endregion

		#region Methods

		/// <summary>
		/// Adds a domain to the list
		/// </summary>
		/// <param name="name">Domain name</param>
		/// <param name="directory">The main domain path for that domain</param>
		public void AddDomain(string name, string directory)
		{
			this.AddDomain(new DomainListDomainItem(name, directory));
		}

		/// <summary>
		/// Adds a domain to the list
		/// </summary>
		/// <param name="domainItem">Domain item to add</param>
		public void AddDomain(DomainListDomainItem domainItem)
		{
			// The key comes from the item itself, so removal and lookup must use the matching
			// static GetHashKey on the name to find it again.
			string key = domainItem.GetHashKey();

			lock (domainLockObj)
			{
				// A name may live in only one table: a domain is skipped if the key is already a
				// domain or an alias. A duplicate is dropped without error. Only domainLockObj is
				// held while the alias table is read.
				if (!(domainHT.Contains(key) || domainAliasHT.Contains(key)))
				{
					domainHT.Add(key, domainItem);
					domainList.Add(domainItem);
				}
			}
		}

		/// <summary>
		/// Removes a domain from the list
		/// </summary>
		/// <param name="domainName">Name of the domain to remove</param>
		public void RemoveDomain(string domainName)
		{
			string key = DomainListDomainItem.GetHashKey(domainName);
			int i;
			DomainListDomainItem item;

			lock (domainLockObj)
			{
				domainHT.Remove(key);
				// Walks backwards so RemoveAt does not shift items not yet visited, and removes
				// every list entry with this key.
				for (i = this.domainList.Count -1; i >= 0; i--)
				{
					item = (DomainListDomainItem)this.domainList[i];
					if (item.GetHashKey() == key)
						this.domainList.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Returns a domain item based on the domain name
		/// </summary>
		/// <param name="name">Name of the domain</param>
		/// <returns>Domain item</returns>
		public DomainListDomainItem GetDomain(string name)
		{
			string key = DomainListDomainItem.GetHashKey(name);

			DomainListDomainItem domainItem = null;
			lock (domainLockObj)
			{
				domainItem = (DomainListDomainItem)domainHT[key];
			}
			return domainItem;
		}

		/// <summary>
		/// Returns a list of domains from the supplied search string
		/// </summary>
		/// <param name="searchStr">The search string</param>
		/// <returns>A collection of the domains that match the search string</returns>
		public DomainListDomainItem[] SearchDomains(string searchStr)
		{
			// Matching is a case-insensitive substring test on the trimmed text, so an empty or
			// all-space search returns every domain.
			searchStr = searchStr.Trim().ToLowerInvariant();
			ArrayList tmpList = new ArrayList();
			lock (domainLockObj)
			{
				// Works on a copy so the match loop runs outside the lock and cannot see the list
				// change mid-enumeration.
				tmpList = (ArrayList)this.domainList.Clone();
			}

			ArrayList retList = new ArrayList();

			foreach (DomainListDomainItem domainItem in tmpList)
				if (domainItem.name.ToLowerInvariant().IndexOf(searchStr) != -1)
					retList.Add(domainItem);

			return (DomainListDomainItem[])retList.ToArray(typeof(DomainListDomainItem));
		}

		#endregion

		#region Domain Alias Methods

		/// <summary>
		/// Adds a domain alias to the list
		/// </summary>
		/// <param name="name">Alias name</param>
		/// <param name="domainName">Domain the alias should be added to</param>
		public void AddDomainAlias(string name, string domainName)
		{
			this.AddDomainAlias(new DomainListAliasItem(name, domainName));
		}

		/// <summary>
		/// Adds a domain alias to the list
		/// </summary>
		/// <param name="aliasItem">Domain alias item to add</param>
		public void AddDomainAlias(DomainListAliasItem aliasItem)
		{
			string key = aliasItem.GetHashKey();

			lock (domainAliasLockObj)
			{
				// Mirror of the check in AddDomain: an alias is not added when its key is already
				// an alias or a domain.
				if (!(domainAliasHT.Contains(key) || domainHT.Contains(key)))
				{
					domainAliasHT.Add(key, aliasItem);
					domainAliasList.Add(aliasItem);
				}
			}
		}

		/// <summary>
		/// Removes a domain alias from the list
		/// </summary>
		/// <param name="aliasName">Name of the domain alias to remove</param>
		public void RemoveDomainAlias(string aliasName)
		{
			string key = DomainListAliasItem.GetHashKey(aliasName);
			int i;
			DomainListAliasItem item;

			lock (domainAliasLockObj)
			{
				domainAliasHT.Remove(key);
				for (i = this.domainAliasList.Count -1; i >= 0; i--)
				{
					item = (DomainListAliasItem)this.domainAliasList[i];
					if (item.GetHashKey() == key)
						this.domainAliasList.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Returns a domain alias item based on the alias name
		/// </summary>
		/// <param name="name">Name of the alias</param>
		/// <returns>Domain alias item</returns>
		public DomainListAliasItem GetDomainAlias(string name)
		{
			string key = DomainListAliasItem.GetHashKey(name);
			
			DomainListAliasItem aliasItem = null;
			lock (domainAliasLockObj)
			{
				aliasItem = (DomainListAliasItem)domainAliasHT[key];
			}
			return aliasItem;
		}

		/// <summary>
		/// Gets a list of domain aliases that are aliasing the supplied domain
		/// </summary>
		/// <param name="domainName">The domain name to find aliases for</param>
		/// <returns>A collection of the domain aliases for the domain</returns>
		public DomainListAliasItem[] GetDomainAliasesByDomain(string domainName)
		{
			string searchStr = domainName.Trim().ToLowerInvariant();
			ArrayList aliasList = new ArrayList();
			// Takes domainLockObj, not domainAliasLockObj; DomainAliasList already returns a copy,
			// and the loop below runs on that copy.
			lock (domainLockObj)
			{
				aliasList = (ArrayList)this.DomainAliasList.Clone();
			}

			ArrayList retList = new ArrayList();

			foreach (DomainListAliasItem alias in aliasList)
				if (alias.domainName.Trim().ToLowerInvariant() == searchStr)
					retList.Add(alias);

			return (DomainListAliasItem[])retList.ToArray(typeof(DomainListAliasItem));
		}

		/// <summary>
		/// Returns a list of domain aliases from the supplied search string
		/// </summary>
		/// <param name="searchStr">The search string</param>
		/// <returns>A collection of the domain aliases that match the search string</returns>
		public DomainListAliasItem[] SearchDomainAliases(string searchStr)
		{
			searchStr = searchStr.Trim().ToLowerInvariant();
			ArrayList tmpList = new ArrayList();
			lock (domainAliasLockObj)
			{
				tmpList = (ArrayList)this.domainAliasList.Clone();
			}

			ArrayList retList = new ArrayList();

			foreach (DomainListAliasItem domainItem in tmpList)
				if (domainItem.name.ToLowerInvariant().IndexOf(searchStr) != -1)
					retList.Add(domainItem);

			return (DomainListAliasItem[])retList.ToArray(typeof(DomainListAliasItem));
		}
		#endregion
		#region Properties

		/// <summary>
		/// Collection of the domains in the list
		/// </summary>
		public ArrayList DomainsList
		{
			get
			{
				// Returns a shallow copy, so callers can enumerate it but changes to it do not
				// reach the registry.
				return (ArrayList)domainList.Clone();
			}
		}

		/// <summary>
		/// Collection of the domain aliases in the list
		/// </summary>
		public ArrayList DomainAliasList
		{
			get
			{
				return (ArrayList)domainAliasList.Clone();
			}
		}

		#endregion

		#region ToString Override
		/// <summary>
		/// Returns a string holding information about the domain list
		/// </summary>
		/// <returns>A string with state information about this domain list</returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			// Aliases are listed before domains, the same order Save writes them.
			foreach (DomainListAliasItem alias in DomainAliasList)
				sb.AppendFormat("{0}\r\n", alias.ToString());
			
			foreach (DomainListDomainItem domain in DomainsList)
				sb.AppendFormat("{0}\r\n", domain.ToString());

			return sb.ToString();
		}
		#endregion

		#region Save & Load
		/// <summary>
		/// Reads in an XML file holding the domain list
		/// </summary>
		/// <param name="domainListXmlPath">The domain list XML file path</param>
		public void Load(string domainListXmlPath)
		{
			XmlTextReader reader = null;
			
			try
			{
				reader = new XmlTextReader(domainListXmlPath);
				// Stops the reader from resolving external entities or DTDs named in the file.
				reader.XmlResolver = null;
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
						switch (reader.Name.ToLowerInvariant())
						{
							case "domain":
								this.LoadDomain(reader);
								break;
							case "domainalias":
								this.LoadDomainAlias(reader);
								break;
							case "alias":
								this.LoadV2DomainAlias(reader);
								break;
							default:
								break;
						}
					}
				}
			}
			catch {}
			finally
			{
				if (reader != null)
					reader.Close();
			}
		}
		
		private void LoadDomain(XmlTextReader reader)
		{
			string name			= reader.GetAttribute("name");
			string directory	= reader.GetAttribute("directory");
			if (name == null || directory == null)
			{
				// Falls back to attributes carrying the d2p1 prefix when the plain names are
				// absent; a domain lacking either value is skipped.
				name = reader.GetAttribute("d2p1:name");
				directory = reader.GetAttribute("d2p1:directory");
			}
			if (name == null || directory == null)
				return;
			
			this.AddDomain(
				name,
				directory);
		}

		private void LoadDomainAlias(XmlTextReader reader)
		{

			string name			= reader.GetAttribute("name");
			string domainName	= reader.GetAttribute("domain");
			if (name == null || domainName == null)
				return;

			this.AddDomainAlias(
				name,
				domainName);
		}

		/// <summary>
		/// Reads an alias whose name and domain are child elements rather than attributes,
		/// consuming nodes up to the closing alias tag.
		/// </summary>
		private void LoadV2DomainAlias(XmlTextReader reader)
		{
			string name = null;
			string domainName = null;
			string xmlTag = "";
			
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "alias")
					break;
				if (reader.NodeType == XmlNodeType.Element)
					xmlTag = reader.Name;
				else if (reader.NodeType == XmlNodeType.Text)
				{
					

					switch (xmlTag.ToLowerInvariant())
					{
						case "name":
							name = reader.Value;
							break;
						case "domain":
							domainName = reader.Value;
							break;
						default:
							break;
					}
				}
			}

			// Both child values must be present, else nothing is added.
			if (name == null || domainName == null)
				return;

			this.AddDomainAlias(name, domainName);
		}

		/// <summary>
		/// Writes out the entire domain list
		/// </summary>
		/// <param name="accountListXmlPath">XML file to save the domain list</param>
		public void Save(string accountListXmlPath)
		{
			// The lists are copied under their own locks and written after release, so adds and
			// removes are not blocked during file I/O.
			ArrayList cloneDomainList = null;
			lock (domainLockObj)
			{
				cloneDomainList = (ArrayList)domainList.Clone();
			}
			
			ArrayList cloneDomainAliasList = null;
			lock (domainAliasLockObj)
			{
				cloneDomainAliasList = (ArrayList)domainAliasList.Clone();
			}


			lock (this.domainListFileLockObj)
			{
				// Overwrites any existing file at this path with UTF-8 output.
				XmlTextWriter xmlAccountWriter = new XmlTextWriter(accountListXmlPath, System.Text.Encoding.UTF8);
				xmlAccountWriter.Formatting = Formatting.Indented;
				xmlAccountWriter.WriteStartDocument();
				xmlAccountWriter.WriteStartElement("DomainList");
				// Writes aliases as attribute-form DomainAlias elements, the form LoadDomainAlias
				// reads back.
				foreach (DomainListAliasItem alias in cloneDomainAliasList)
				{
					xmlAccountWriter.WriteStartElement("DomainAlias");
					xmlAccountWriter.WriteAttributeString("name", alias.name );
					xmlAccountWriter.WriteAttributeString("domain", alias.domainName );
					xmlAccountWriter.WriteEndElement();
				}

				foreach (DomainListDomainItem domain in cloneDomainList)
				{
					xmlAccountWriter.WriteStartElement("Domain");
					xmlAccountWriter.WriteAttributeString("name", domain.name );
					xmlAccountWriter.WriteAttributeString("directory", domain.directory );
					xmlAccountWriter.WriteEndElement();
				}
				
				xmlAccountWriter.WriteEndElement();
				xmlAccountWriter.WriteEndDocument();
				xmlAccountWriter.Flush();
				xmlAccountWriter.Close();
				xmlAccountWriter = null;
			}			
		}
		#endregion
	}
}
