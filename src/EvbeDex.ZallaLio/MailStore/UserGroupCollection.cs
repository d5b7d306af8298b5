using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// The user groups of a domain, kept in the domain's userGroups.xml. Besides the custom groups
	/// there are the built-in Everyone and Administrator groups, found by their fixed ids.
	/// </summary>
	public class UserGroupCollection
	{
		private readonly List<CustomUserGroup> customUserGroups = new List<CustomUserGroup>();
		private readonly EveryoneUserGroup everyoneGroup = new EveryoneUserGroup();
		private readonly AdministratorUserGroup administratorGroup = new AdministratorUserGroup();

		public CustomUserGroup[] CustomUserGroups
		{
			get
			{
				lock (customUserGroups)
					return customUserGroups.ToArray();
			}
		}

		/// <summary>
		/// Returns the group with the id, ignoring case, or null.
		/// </summary>
		public UserGroup GetUserGroup(string guid)
		{
			if (guid == null)
				return null;
			if (string.Equals(guid, everyoneGroup.Guid, StringComparison.OrdinalIgnoreCase))
				return everyoneGroup;
			if (string.Equals(guid, administratorGroup.Guid, StringComparison.OrdinalIgnoreCase))
				return administratorGroup;

			foreach (CustomUserGroup group in CustomUserGroups)
			{
				if (string.Equals(guid, group.Guid, StringComparison.OrdinalIgnoreCase))
					return group;
			}
			return null;
		}

		public void Add(CustomUserGroup group)
		{
			lock (customUserGroups)
				customUserGroups.Add(group);
		}

		public void Remove(string guid)
		{
			lock (customUserGroups)
				customUserGroups.RemoveAll(g => string.Equals(guid, g.Guid, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Adds the custom groups of a userGroups.xml file.
		/// </summary>
		public void Load(string filePath)
		{
			List<CustomUserGroup> loaded = new List<CustomUserGroup>();
			using (XmlTextReader reader = new XmlTextReader(filePath))
			{
				reader.XmlResolver = null;
				string guid = null, name = null;
				List<string> userNames = null;
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element && reader.Name == "UserGroup")
					{
						guid = reader.GetAttribute("guid");
						name = reader.GetAttribute("name");
						userNames = new List<string>();
						if (reader.IsEmptyElement)
						{
							loaded.Add(new CustomUserGroup(guid, name, userNames.ToArray()));
							userNames = null;
						}
					}
					else if (reader.NodeType == XmlNodeType.Element && reader.Name == "User" && userNames != null)
					{
						userNames.Add(reader.ReadString());
					}
					else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "UserGroup" && userNames != null)
					{
						loaded.Add(new CustomUserGroup(guid, name, userNames.ToArray()));
						userNames = null;
					}
				}
			}

			lock (customUserGroups)
				customUserGroups.AddRange(loaded);
		}

		/// <summary>
		/// Writes userGroups.xml in the directory through a temporary file.
		/// </summary>
		public void Save(string directory)
		{
			string filePath = Path.Combine(directory, "userGroups.xml");
			string tempPath = Path.Combine(directory, "userGroups_temp.xml");
			string backupPath = Path.Combine(directory, "userGroups_bak.xml");

			using (XmlTextWriter writer = new XmlTextWriter(tempPath, System.Text.Encoding.UTF8))
			{
				writer.Formatting = Formatting.Indented;
				writer.WriteStartDocument();
				writer.WriteStartElement("UserGroups");
				foreach (CustomUserGroup group in CustomUserGroups)
				{
					writer.WriteStartElement("UserGroup");
					writer.WriteAttributeString("guid", group.Guid);
					writer.WriteAttributeString("name", group.Name);
					foreach (string userName in group.UserNames)
						writer.WriteElementString("User", userName);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}

			DataManager.CommitTempFile(tempPath, backupPath, filePath);
		}
	}
}
