using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Mail alias that expands to a list of addresses
	/// </summary>
	public class Alias
	{
		#region Member Declarations

		private string name = "";
		#endregion

		/// <summary>
		/// Gets if the Alias has been loaded
		/// </summary>
		public bool IsLoaded
		{
			get
			{
				return this.isLoaded;
			}
		}

		/// <summary>
		/// Gets or Sets if Greylist should be bypassed for alias
		/// </summary>
		public bool BypassGreylist
		{
			get
			{
				return this.bypassGreylist;
			}
			set
			{
				this.bypassGreylist = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the Alias
		/// </summary>
		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		/// <summary>
		/// Gets or sets the Alias's address list
		/// </summary>
		public string[] AliasTargetList
		{
			get
			{
				return this.aliasTargetList.ToArray();
			}
			set
			{
				this.aliasTargetList = new List<string>(value);
			}
		}

		private bool isLoaded;
		private string aliasPath = "";
		private List<string> aliasTargetList = new List<string>();
		private bool bypassGreylist = false;
		private bool enableForXmpp;
		private bool hideFromGAL;
		private bool internalOnly;
		private bool includeAllDomainUsers;
		object aliasLockObj = new object();

		/// <summary>Whether the alias is offered to chat (XMPP) clients.</summary>
		public bool EnableForXmpp { get { return this.enableForXmpp; } set { this.enableForXmpp = value; } }
		/// <summary>Whether the alias is left out of the domain's global address list.</summary>
		public bool HideFromGAL { get { return this.hideFromGAL; } set { this.hideFromGAL = value; } }
		/// <summary>Whether only senders of the domain may write to the alias.</summary>
		public bool InternalOnly { get { return this.internalOnly; } set { this.internalOnly = value; } }
		/// <summary>Whether the alias also reaches every user of the domain.</summary>
		public bool IncludeAllDomainUsers { get { return this.includeAllDomainUsers; } set { this.includeAllDomainUsers = value; } }
		/// <summary>Whether the alias is a user's disposable address, which exists until DisposeExpireTime.</summary>
		public bool IsDisposable { get; set; }
		public DateTime DisposeExpireTime { get; set; } = DateTime.MinValue;
		/// <summary>The folder the disposable address was made for.</summary>
		public string DisposeFolder { get; set; } = "";
		#region Functions

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">Alias's name</param>
		/// <param name="aliasPath">Directory path to alias</param>
		public Alias(string name, string aliasPath)
		{
			this.name = name;
			this.aliasPath = aliasPath;
			this.isLoaded = false;
		}

		/// <summary>
		/// Loads XMl file that contains info about the Alias
		/// </summary>
		public void Load()
		{
			// When already loaded, the file is not read again, and the in-memory list is left as
			// it is.
			if (!this.isLoaded)
			{
				this.aliasTargetList.Clear();
				XmlTextReader reader = null;
				try
				{
					// Any read or parse error is swallowed, so addresses read before the failure
					// are kept and the alias still counts as loaded.
					reader = new XmlTextReader(Path.Combine(this.aliasPath, "aliasList.xml"));
					// With no resolver set, external DTDs and entities in the file are never
					// fetched.
					reader.XmlResolver = null;
					while (reader.Read())
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							switch (reader.Name.ToLowerInvariant())
							{
								case "aliasconfig":
									this.LoadConfig(reader);
									break;

								case "address":
									this.LoadAddress(reader);
									break;
							}
						}
					}
				}
				catch { }
				finally
				{
					if (reader != null)
						reader.Close();
				}
			}
			this.isLoaded = true;
		}

		/// <summary>
		/// Reads info about an address that is listed in the alias
		/// </summary>
		/// <param name="reader">Reader to read xml</param>
		private void LoadAddress(XmlTextReader reader)
		{
			string address = reader.GetAttribute("address");
			if (address == null)
				address = reader.GetAttribute("d2p1:address");

			if (address == null)
				return;

			this.aliasTargetList.Add(address);
		}

		/// <summary>
		/// Reads alias config information
		/// </summary>
		/// <param name="reader">Reader to read xml</param>
		private void LoadConfig(XmlTextReader reader)
		{
			string prevElem = "";
			// Reads up to the closing AliasConfig tag. Text is assigned to the last opened
			// element, so each value has to sit directly inside its own element.
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "aliasconfig")
					break;
				if (reader.NodeType == XmlNodeType.Element)
					prevElem = reader.Name;
				else if (reader.NodeType == XmlNodeType.Text)
				{
					try
					{
						switch (prevElem.ToLowerInvariant())
						{
							case "name":
								this.name = reader.Value;
								break;
							case "bypassgreylist":
								// A value that bool.Parse cannot read is ignored, and the current
								// setting stays in place.
								this.bypassGreylist = bool.Parse(reader.Value);
								break;
							case "enableforxmpp":
								this.enableForXmpp = bool.Parse(reader.Value);
								break;
							case "hidefromgal":
								this.hideFromGAL = bool.Parse(reader.Value);
								break;
							case "internalonly":
								this.internalOnly = bool.Parse(reader.Value);
								break;
							case "includealldomainusers":
								this.includeAllDomainUsers = bool.Parse(reader.Value);
								break;
							case "isdisposable":
								this.IsDisposable = bool.Parse(reader.Value);
								break;
							case "disposeexpiretime":
								this.DisposeExpireTime = DateTime.FromBinary(long.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture));
								break;
							case "disposefolder":
								this.DisposeFolder = reader.Value;
								break;
						}
					}
					catch { }
				}
			}
		}

		/// <summary>
		/// Key that the alias is stored with in the hash table
		/// </summary>
		/// <returns>Key</returns>
		public string GetHashKey()
		{
			// Upper-casing the key makes alias lookups case-insensitive; this must stay in step
			// with the static GetHashKey.
			return this.name.ToUpperInvariant();
		}

		/// <summary>
		/// To string
		/// </summary>
		/// <returns>To string</returns>
		public override string ToString()
		{
			return this.name;
		}

		/// <summary>
		/// Saves the Alias to an XML file
		/// </summary>
		public void Save()
		{
			// Only serializes concurrent Save calls on this instance; Load does not take the lock.
			lock (this.aliasLockObj)
			{
				// Overwrites any existing aliasList.xml. If writing fails, the file can be left
				// truncated and the writer is not closed.
				XmlTextWriter writer = new XmlTextWriter(Path.Combine(this.aliasPath, "aliasList.xml"), System.Text.Encoding.UTF8);
				writer.Formatting = Formatting.Indented;
				writer.WriteStartDocument();
				writer.WriteStartElement("AliasList");
				writer.WriteStartElement("AliasConfig");
				writer.WriteElementString("name", this.name);
				writer.WriteElementString("bypassGreylist", this.bypassGreylist.ToString());
				writer.WriteElementString("enableForXmpp", this.enableForXmpp.ToString());
				writer.WriteElementString("hideFromGAL", this.hideFromGAL.ToString());
				writer.WriteElementString("internalOnly", this.internalOnly.ToString());
				writer.WriteElementString("includeAllDomainUsers", this.includeAllDomainUsers.ToString());
				writer.WriteElementString("isDisposable", this.IsDisposable.ToString());
				writer.WriteElementString("disposeExpireTime", this.DisposeExpireTime.ToBinary().ToString(System.Globalization.CultureInfo.InvariantCulture));
				writer.WriteElementString("disposeFolder", this.DisposeFolder ?? "");
				writer.WriteEndElement();
				foreach (string address in aliasTargetList)
				{
					writer.WriteStartElement("Address");
					writer.WriteAttributeString("address", address);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.WriteEndDocument();
				writer.Flush();
				writer.Close();
				writer = null;
			}
		}

		/// <summary>
		/// Gets a unique key to store in a hash table
		/// </summary>
		/// <param name="name">Alias name</param>
		/// <returns>Key</returns>
		public static string GetHashKey(string name)
		{
			return name.ToUpperInvariant();
		}

		/// <summary>
		/// Creates a new alias in the directory structure
		/// </summary>
		/// <param name="directory">Directory to make</param>
		/// <param name="name">Alias name</param>
		/// <param name="aliasTargetList">Addresses that the alias expands to</param>
		/// <param name="bypassGreylisting">True if mail sent to the alias should bypass greylisting</param>
		/// <param name="alias">Return of the created alias</param>
		/// <returns>True if successful, otherwise false</returns>
		public static bool Create(string directory, string name, string[] aliasTargetList, bool bypassGreylisting, out Alias alias)
		{
			alias = null;
			try
			{
				// Any failure, including a null target list, is reported as false and leaves alias
				// set to the partly built object.
				if (!Directory.Exists(directory))
					Directory.CreateDirectory(directory);
				alias = new Alias(name, directory);
				alias.bypassGreylist = bypassGreylisting;
				alias.name = name;
				foreach (string address in aliasTargetList)
					alias.aliasTargetList.Add(address);
				alias.Save();
			}
			catch { return false; }
			return true;
		}
		#endregion
	}
}
