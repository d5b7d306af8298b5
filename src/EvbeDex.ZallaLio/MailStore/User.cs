using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using ZallaLio.Config;
using ZallaLio.Config.AutoClean;
using ZallaLio.Config.ContentFilters;
using ZallaLio.Config.Security;
using ZallaLio.Config.Sharing;
using ZallaLio.Config.UserSettings;
using EvbeDex.Events;
using EvbeDex.ZallaLio.MailStore.Calendaring;
using EvbeDex.ZallaLio.MailStore.MessageRetrieval.Exchange;
using EvbeDex.ZallaLio.MailStore.MessageRetrieval.Gmail;
using EvbeDex.ZallaLio.MailStore.MessageRetrieval.POP;
using EvbeDex.ZallaLio.MailStore.Security;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A mail user of a domain. The account, its settings, contact card, share connectors and
	/// retrieval accounts are kept in userConfig.xml in the user's directory, which also holds
	/// the user's mailbox.
	/// </summary>
	public class User
	{
		private const string ConfigFileName = "userConfig.xml";

		private readonly string directory;
		private readonly string userName;
		private readonly string domainName;
		private string description = "";
		private bool isLoaded;
		private readonly object userLockObj = new object();
		private readonly List<ShareConnector> shareConnectors = new List<ShareConnector>();
		private AddressBook addressBook;
		private NoteCollection notes;

		public string Guid = System.Guid.NewGuid().ToString();
		public string Password = "";
		public SecurityFlags Security = new SecurityFlags();
		public MailSettings Settings = new MailSettings();
		public ContactInfo contactInformation = new ContactInfo();
		public int maxMailboxSize;
		public bool HiddenFromLDAP;
		public bool LockPassword;
		public bool enablePopRetrieval;
		public bool enableImapRetrieval;
		public string[] ForwardList = new string[0];
		public string[] contactCategories = new string[0];
		public Signatures.SignatureCollection signatureCollection = new Signatures.SignatureCollection();
		public global::ZallaLio.Config.Signatures.SignatureMap[] signatureMappings = new global::ZallaLio.Config.Signatures.SignatureMap[0];
		public PopAccountCollection popAccountCollection = new PopAccountCollection();
		public SmtpAccountCollection smtpAccountCollection = new SmtpAccountCollection();
		public IMAPAccountCollection imapAccountCollection = new IMAPAccountCollection();
		public GmailAccountCollection gmailAccountCollection = new GmailAccountCollection();
		public ExchangeAccountCollection exchangeAccountCollection = new ExchangeAccountCollection();

		/// <summary>
		/// Messages this user sent in the last hour (enterprise throttling).
		/// </summary>
		public ThrottleWatcher throttleWatcher_MessagesOut = new ThrottleWatcher();

		/// <summary>
		/// Bytes this user sent in the last hour (enterprise throttling).
		/// </summary>
		public ThrottleWatcher throttleWatcher_BandwidthOut = new ThrottleWatcher();

		/// <param name="directory">The user's directory (see Domain.GetUserDirectory)</param>
		/// <param name="userName">The user name, without the domain</param>
		/// <param name="domainName">The domain name</param>
		public User(string directory, string userName, string domainName)
		{
			this.directory = directory;
			this.userName = userName;
			this.domainName = domainName;
		}

		public string UserName
		{
			get { return userName; }
		}

		public bool IsLoaded
		{
			get { return isLoaded; }
		}

		public string Description
		{
			get { return description; }
			set { description = value ?? ""; }
		}

		/// <summary>
		/// The directory that holds the user's mailbox (root.cfg and its folders).
		/// </summary>
		public string MailboxPath
		{
			get { return directory; }
		}

		public ContactInfo ContactInformation
		{
			get { return contactInformation; }
		}

		public AddressBook AddressBook
		{
			get
			{
				if (addressBook == null)
					addressBook = LoadAddressBook();
				return addressBook;
			}
		}

		/// <summary>
		/// Reads addressBook.xml of the user's directory (the book AddressBook.Write writes); an
		/// empty book when there is none.
		/// </summary>
		private AddressBook LoadAddressBook()
		{
			string filePath = Path.Combine(directory, "addressBook.xml");
			if (File.Exists(filePath))
			{
				using (XmlTextReader reader = new XmlTextReader(filePath))
				{
					reader.XmlResolver = null;
					while (reader.Read())
					{
						AddressBook book = AddressBook.Read(reader, true);
						if (book != null)
							return book;
					}
				}
			}
			return new AddressBook(userName + "@" + domainName);
		}

		/// <summary>
		/// Writes the address book to addressBook.xml through a temporary file.
		/// </summary>
		public void SaveAddressBook()
		{
			string tempPath = Path.Combine(directory, "addressBook_temp.xml");
			lock (userLockObj)
			{
				using (XmlTextWriter writer = new XmlTextWriter(tempPath, System.Text.Encoding.UTF8))
				{
					writer.Formatting = Formatting.Indented;
					writer.WriteStartDocument();
					AddressBook.Write(writer, true);
					writer.WriteEndDocument();
				}
				DataManager.CommitTempFile(tempPath, Path.Combine(directory, "addressBook_bak.xml"), Path.Combine(directory, "addressBook.xml"));
			}
		}

		/// <summary>
		/// The user's notes, read once from notes.xml of the user's directory. A user has the one
		/// notes folder, "default".
		/// </summary>
		public NoteCollection GetNotes(string name)
		{
			lock (userLockObj)
			{
				if (notes == null)
				{
					// Kept only once loaded, so a notes.xml that fails to load is read again on the
					// next call rather than replaced by an empty collection.
					NoteCollection loadedNotes = new NoteCollection();
					if (File.Exists(Path.Combine(directory, "notes.xml")))
						loadedNotes.Load(Path.Combine(directory, "notes.xml"));
					notes = loadedNotes;
				}
				return notes;
			}
		}

		public void SaveNotes()
		{
			GetNotes("default").Save(directory);
		}

		public ShareConnector[] ShareConnectors
		{
			get
			{
				lock (userLockObj)
					return shareConnectors.ToArray();
			}
		}

		/// <summary>
		/// Adds the connector, or replaces the one of the same key and type.
		/// </summary>
		public void AddShareConnector(ShareConnector connector)
		{
			lock (userLockObj)
			{
				shareConnectors.RemoveAll(c => c.Key == connector.Key && c.Type == connector.Type);
				shareConnectors.Add(connector);
			}
		}

		public void RemoveShareConnector(string key)
		{
			lock (userLockObj)
				shareConnectors.RemoveAll(c => c.Key == key);
		}

		public bool HasAccessToService(UserServicePermissions service)
		{
			return new UserServiceAccess2(this).HasAccess(service);
		}

		/// <summary>
		/// Loads the task list of the named task folder; an empty name is the default list.
		/// </summary>
		public TaskData GetTaskList(string name)
		{
			TaskData taskData = new TaskData();
			taskData.MailboxTaskPath = Path.Combine(directory, name);
			taskData.UniqueID = name;
			taskData.Load();
			return taskData;
		}

		/// <summary>
		/// Loads the events of the named calendar; an empty name is the default calendar.
		/// </summary>
		public CalendarData GetCalendarEventList(string name)
		{
			CalendarData calendarData = new CalendarData();
			calendarData.MailboxCalendarPath = Path.Combine(directory, name);
			calendarData.Name = name;
			calendarData.Load();
			return calendarData;
		}

		public string GetHashKey()
		{
			return GetHashKey(userName);
		}

		/// <summary>
		/// The key of a user name in the domain's user table; user names do not differ by case.
		/// </summary>
		public static string GetHashKey(string userName)
		{
			return userName.ToUpperInvariant();
		}

		public override string ToString()
		{
			return userName;
		}

		/// <summary>
		/// Creates the user's directory and configuration file.
		/// </summary>
		/// <returns>True if the user was created</returns>
		public static bool Create(string directory, string userName, string fullName, string emailAddress, string password, SecurityFlags securityFlags, bool lockPassword, int maxMailboxSize, string description, out User user)
		{
			user = null;
			try
			{
				if (!Directory.Exists(directory))
					Directory.CreateDirectory(directory);

				int at = emailAddress.IndexOf('@');
				User newUser = new User(directory, userName, at >= 0 ? emailAddress.Substring(at + 1) : "");
				newUser.Password = password;
				newUser.Security = securityFlags ?? new SecurityFlags();
				newUser.LockPassword = lockPassword;
				newUser.maxMailboxSize = maxMailboxSize;
				newUser.description = description ?? "";
				newUser.contactInformation.Username = userName;
				newUser.contactInformation.EmailAddress = emailAddress;
				newUser.contactInformation.Name.DisplayAs = fullName ?? "";
				newUser.isLoaded = true;
				newUser.Save();
				user = newUser;
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Writes userConfig.xml through a temporary file.
		/// </summary>
		public void Save()
		{
			string filePath = Path.Combine(directory, ConfigFileName);
			string tempPath = Path.Combine(directory, "userConfig_temp.xml");
			string backupPath = Path.Combine(directory, "userConfig_bak.xml");

			lock (userLockObj)
			{
				if (!Directory.Exists(directory))
					Directory.CreateDirectory(directory);

				using (XmlTextWriter writer = new XmlTextWriter(tempPath, System.Text.Encoding.UTF8))
				{
					writer.Formatting = Formatting.Indented;
					writer.WriteStartDocument();
					writer.WriteStartElement("UserConfig");
					writer.WriteElementString("userName", userName);
					writer.WriteElementString("guid", Guid);
					writer.WriteElementString("password", Password);
					writer.WriteElementString("description", description);
					writer.WriteElementString("isSystemAdmin", Security.isSystemAdmin.ToString());
					writer.WriteElementString("isDomainAdmin", Security.isDomainAdmin.ToString());
					writer.WriteElementString("authType", Security.AuthType.ToString());
					writer.WriteElementString("authenticatingWindowsDomain", Security.AuthenticatingWindowsDomain);
					writer.WriteElementString("maxMailboxSize", maxMailboxSize.ToString());
					writer.WriteElementString("hiddenFromLDAP", HiddenFromLDAP.ToString());
					writer.WriteElementString("lockPassword", LockPassword.ToString());
					writer.WriteElementString("enablePopRetrieval", enablePopRetrieval.ToString());
					writer.WriteElementString("enableImapRetrieval", enableImapRetrieval.ToString());
					foreach (string address in ForwardList)
						writer.WriteElementString("forward", address);
					foreach (string category in contactCategories)
						writer.WriteElementString("contactCategory", category);

					contactInformation.Write(writer);
					WriteSettings(writer);
					signatureCollection.SaveToXml(writer);
					foreach (global::ZallaLio.Config.Signatures.SignatureMap map in signatureMappings)
						map.SaveToXml(writer);

					writer.WriteStartElement("ShareConnectors");
					foreach (ShareConnector connector in shareConnectors)
					{
						writer.WriteStartElement("ShareConnector");
						writer.WriteElementString("ownerUsername", connector.OwnerUsername);
						writer.WriteElementString("itemFriendlyName", connector.ItemFriendlyName);
						writer.WriteElementString("itemOriginalName", connector.ItemOriginalName);
						writer.WriteElementString("type", connector.Type.ToString());
						writer.WriteElementString("subscribed", connector.Subscribed.ToString());
						writer.WriteEndElement();
					}
					writer.WriteEndElement();

					popAccountCollection.SaveToXml(writer);
					smtpAccountCollection.SaveToXml(writer);
					imapAccountCollection.SaveToXml(writer);
					gmailAccountCollection.SaveToXml(writer);
					exchangeAccountCollection.SaveToXml(writer);

					writer.WriteEndElement();
					writer.WriteEndDocument();
				}

				DataManager.CommitTempFile(tempPath, backupPath, filePath);
			}
		}

		/// <summary>
		/// Reads userConfig.xml. A missing file leaves the defaults; the user counts as loaded either
		/// way.
		/// </summary>
		public void Load()
		{
			string filePath = Path.Combine(directory, ConfigFileName);

			lock (userLockObj)
			{
				if (File.Exists(filePath))
				{
					using (XmlTextReader reader = new XmlTextReader(filePath))
					{
						reader.XmlResolver = null;
						reader.WhitespaceHandling = WhitespaceHandling.None;
						List<string> forwards = new List<string>();
						List<string> categories = new List<string>();
						List<global::ZallaLio.Config.Signatures.SignatureMap> maps = new List<global::ZallaLio.Config.Signatures.SignatureMap>();
						while (reader.Read())
						{
							if (reader.NodeType != XmlNodeType.Element)
								continue;

							switch (reader.Name.ToLowerInvariant())
							{
								case "guid": Guid = ReadText(reader); break;
								case "password": Password = ReadText(reader); break;
								case "description": description = ReadText(reader); break;
								case "issystemadmin": Security.isSystemAdmin = bool.Parse(ReadText(reader)); break;
								case "isdomainadmin": Security.isDomainAdmin = bool.Parse(ReadText(reader)); break;
								case "authtype": Security.AuthType = (AuthenticationType)Enum.Parse(typeof(AuthenticationType), ReadText(reader), true); break;
								case "authenticatingwindowsdomain": Security.AuthenticatingWindowsDomain = ReadText(reader); break;
								case "maxmailboxsize": maxMailboxSize = int.Parse(ReadText(reader)); break;
								case "hiddenfromldap": HiddenFromLDAP = bool.Parse(ReadText(reader)); break;
								case "lockpassword": LockPassword = bool.Parse(ReadText(reader)); break;
								case "enablepopretrieval": enablePopRetrieval = bool.Parse(ReadText(reader)); break;
								case "enableimapretrieval": enableImapRetrieval = bool.Parse(ReadText(reader)); break;
								case "forward": forwards.Add(ReadText(reader)); break;
								case "contactcategory": categories.Add(ReadText(reader)); break;
								case "contact": contactInformation = ContactInfo.Read(reader, userName); break;
								case "settings": ReadSettings(reader); break;
								// A list written empty (<Signatures />, <PopRetrieval />) has no end
								// tag for its reader to stop at, so it is not read.
								case "signatures": if (!reader.IsEmptyElement) signatureCollection = Signatures.SignatureCollection.LoadFromXml(reader); break;
								case "signaturemap": maps.Add(global::ZallaLio.Config.Signatures.SignatureMap.LoadFromXml(reader)); break;
								case "shareconnector": shareConnectors.Add(ReadShareConnector(reader)); break;
								case "popretrieval": if (!reader.IsEmptyElement) popAccountCollection = PopAccountCollection.LoadFromXml(reader); break;
								case "smtpaccounts": if (!reader.IsEmptyElement) smtpAccountCollection = SmtpAccountCollection.LoadFromXml(reader); break;
								case "imapretrieval": if (!reader.IsEmptyElement) imapAccountCollection = IMAPAccountCollection.LoadFromXml(reader); break;
								case "gmailretrieval": if (!reader.IsEmptyElement) gmailAccountCollection = GmailAccountCollection.LoadFromXml(reader); break;
								case "exchangeretrieval": if (!reader.IsEmptyElement) exchangeAccountCollection = ExchangeAccountCollection.LoadFromXml(reader); break;
							}
						}
						ForwardList = forwards.ToArray();
						contactCategories = categories.ToArray();
						signatureMappings = maps.ToArray();
					}
				}
				isLoaded = true;
			}
		}

		/// <summary>
		/// Reads the text of the current element and leaves the reader on its end tag.
		/// </summary>
		private static string ReadText(XmlTextReader reader)
		{
			if (reader.IsEmptyElement)
				return "";
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			while (reader.Read() && reader.NodeType != XmlNodeType.EndElement)
			{
				if (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA)
					text.Append(reader.Value);
			}
			return text.ToString();
		}

		private static ShareConnector ReadShareConnector(XmlTextReader reader)
		{
			ShareConnector connector = new ShareConnector();
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "shareconnector")
					break;
				if (reader.NodeType != XmlNodeType.Element)
					continue;
				switch (reader.Name.ToLowerInvariant())
				{
					case "ownerusername": connector.OwnerUsername = ReadText(reader); break;
					case "itemfriendlyname": connector.ItemFriendlyName = ReadText(reader); break;
					case "itemoriginalname": connector.ItemOriginalName = ReadText(reader); break;
					case "type": connector.Type = (ShareType)Enum.Parse(typeof(ShareType), ReadText(reader), true); break;
					case "subscribed": connector.Subscribed = bool.Parse(ReadText(reader)); break;
				}
			}
			return connector;
		}

		/// <summary>
		/// True for the settings fields written as plain text elements.
		/// </summary>
		private static bool IsPlainField(FieldInfo field)
		{
			Type t = field.FieldType;
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(DateTime);
		}

		private void WriteSettings(XmlTextWriter writer)
		{
			writer.WriteStartElement("Settings");
			foreach (FieldInfo field in typeof(MailSettings).GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (!IsPlainField(field))
					continue;
				object value = field.GetValue(Settings);
				if (value is DateTime)
					writer.WriteElementString(field.Name, ((DateTime)value).ToBinary().ToString(CultureInfo.InvariantCulture));
				else if (value != null)
					writer.WriteElementString(field.Name, Convert.ToString(value, CultureInfo.InvariantCulture));
			}

			foreach (string group in Settings.eventGroups)
				writer.WriteElementString("eventGroup", group);
			foreach (string address in Settings.emailWhitelist.Addresses)
				writer.WriteElementString("whitelistAddress", address);

			writer.WriteStartElement("AutoResponder");
			writer.WriteElementString("restriction", Settings.autoResponder.restriction.ToString());
			writer.WriteElementString("name", Settings.autoResponder.name);
			writer.WriteElementString("subject", Settings.autoResponder.subject);
			writer.WriteElementString("body", Settings.autoResponder.body);
			writer.WriteElementString("ishtml", Settings.autoResponder.ishtml.ToString());
			writer.WriteEndElement();

			Settings.spamLevelLowAction.SaveToXml(writer, "spamLevelLowAction");
			Settings.spamLevelMedAction.SaveToXml(writer, "spamLevelMedAction");
			Settings.spamLevelHighAction.SaveToXml(writer, "spamLevelHighAction");
			ContentFilterGroup.SaveGroupsToXml(writer, Settings.contentFilterGroups);

			writer.WriteStartElement("AutoCleanOptions");
			foreach (AutoCleanSetting option in Settings.autoCleanUserSettings)
				option.SaveToXml(writer, "AutoCleanOption");
			writer.WriteEndElement();

			// Ensure a default alert profile exists before saving, as a domain's settings do
			if (Settings.alertProfiles.Count == 0)
				Settings.alertProfiles.Add(AlertProfile.GetDefaultAlertProfile());
			foreach (AlertProfile profile in Settings.alertProfiles)
				profile.ToXML(writer);
			foreach (PopupAlertItem item in Settings.popupAlerts)
				item.ToXML(writer);
			foreach (global::ZallaLio.Common.Config.ConnectedServices.ConnectedServiceAccount account in Settings.connectedServiceAccounts)
				account.ToXML(writer);
			foreach (FieldInfo field in typeof(MailSettings).GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (IsSerializedField(field))
					SerializerFor(field).Serialize(writer, field.GetValue(Settings), NoNamespaces);
			}

			writer.WriteEndElement();
		}

		private static readonly System.Xml.Serialization.XmlSerializerNamespaces NoNamespaces = new System.Xml.Serialization.XmlSerializerNamespaces(new[] { new XmlQualifiedName("", "") });

		/// <summary>
		/// True for the settings fields written whole by XmlSerializer, under their own names: the
		/// calendar settings (calendars, views, business hours) and the grid column lists.
		/// </summary>
		private static bool IsSerializedField(FieldInfo field)
		{
			return field.FieldType == typeof(List<global::ZallaLio.Config.GridColumn.GridColumnConfig>) || field.FieldType == typeof(global::ZallaLio.Config.Calendaring.CalendarSettings);
		}

		private static readonly Dictionary<string, System.Xml.Serialization.XmlSerializer> serializers = new Dictionary<string, System.Xml.Serialization.XmlSerializer>();

		/// <summary>
		/// The field's serializer, made once (making one takes milliseconds, and every save writes each field).
		/// </summary>
		private static System.Xml.Serialization.XmlSerializer SerializerFor(FieldInfo field)
		{
			lock (serializers)
			{
				System.Xml.Serialization.XmlSerializer serializer;
				if (!serializers.TryGetValue(field.Name, out serializer))
					serializers[field.Name] = serializer = new System.Xml.Serialization.XmlSerializer(field.FieldType, new System.Xml.Serialization.XmlRootAttribute(field.Name));
				return serializer;
			}
		}

		private void ReadSettings(XmlTextReader reader)
		{
			MailSettings settings = new MailSettings();
			settings.eventGroups.Clear();
			List<string> whitelist = new List<string>();
			List<AutoCleanSetting> autoClean = new List<AutoCleanSetting>();

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "settings")
					break;
				if (reader.NodeType != XmlNodeType.Element)
					continue;

				string name = reader.Name;
				switch (name.ToLowerInvariant())
				{
					case "eventgroup": settings.eventGroups.Add(ReadText(reader)); continue;
					case "whitelistaddress": whitelist.Add(ReadText(reader)); continue;
					case "autoresponder": settings.autoResponder = ReadAutoResponder(reader); continue;
					case "spamlevellowaction": settings.spamLevelLowAction = ContentFilterAction2.LoadFromXml(reader, "spamlevellowaction"); continue;
					case "spamlevelmedaction": settings.spamLevelMedAction = ContentFilterAction2.LoadFromXml(reader, "spamlevelmedaction"); continue;
					case "spamlevelhighaction": settings.spamLevelHighAction = ContentFilterAction2.LoadFromXml(reader, "spamlevelhighaction"); continue;
					case "contentfiltergroups": settings.contentFilterGroups = ContentFilterGroup.LoadGroupsFromXml(reader); continue;
					case "autocleanoption": autoClean.Add(AutoCleanSetting.LoadFromXml(reader, "autocleanoption")); continue;
					case "alertprofile": settings.alertProfiles.Add(AlertProfile.FromXML(reader)); continue;
					case "popupalertitem": settings.popupAlerts.Add(PopupAlertItem.FromXML(reader)); continue;
					case "connectedserviceaccount": settings.connectedServiceAccounts.Add(global::ZallaLio.Common.Config.ConnectedServices.ConnectedServiceAccount.FromXML(reader)); continue;
				}

				FieldInfo field = typeof(MailSettings).GetField(name, BindingFlags.Public | BindingFlags.Instance);
				if (field != null && IsSerializedField(field))
				{
					using (XmlReader element = reader.ReadSubtree())
						field.SetValue(settings, SerializerFor(field).Deserialize(element));
					continue;
				}
				if (field == null || !IsPlainField(field))
					continue;

				string text = ReadText(reader);
				try
				{
					if (field.FieldType == typeof(DateTime))
						field.SetValue(settings, DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture)));
					else if (field.FieldType.IsEnum)
						field.SetValue(settings, Enum.Parse(field.FieldType, text, true));
					else
						field.SetValue(settings, Convert.ChangeType(text, field.FieldType, CultureInfo.InvariantCulture));
				}
				catch (FormatException)
				{
				}
				catch (ArgumentException)
				{
				}
			}

			settings.emailWhitelist.SetList(whitelist.ToArray());
			settings.autoCleanUserSettings = autoClean.ToArray();
			if (settings.alertProfiles.Count == 0)
				settings.alertProfiles.Add(AlertProfile.GetDefaultAlertProfile());
			Settings = settings;
		}

		private static AutoResponder ReadAutoResponder(XmlTextReader reader)
		{
			AutoResponder responder = new AutoResponder();
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "autoresponder")
					break;
				if (reader.NodeType != XmlNodeType.Element)
					continue;
				switch (reader.Name.ToLowerInvariant())
				{
					case "restriction": responder.restriction = (AutoResponseRestrictionOptions)Enum.Parse(typeof(AutoResponseRestrictionOptions), ReadText(reader), true); break;
					case "name": responder.name = ReadText(reader); break;
					case "subject": responder.subject = ReadText(reader); break;
					case "body": responder.body = ReadText(reader); break;
					case "ishtml": responder.ishtml = bool.Parse(ReadText(reader)); break;
				}
			}
			return responder;
		}
	}
}
