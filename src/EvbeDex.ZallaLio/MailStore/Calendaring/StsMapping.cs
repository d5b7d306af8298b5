/*
 * Holds the StsLink records for one list, named by a guid string, together with a next-id counter,
 * a change counter and a format version, all guarded by one lock. LoadFromXml fills the object
 * once from a file. Update merges new, changed and deleted links and moves the counters forward.
 * SaveToXml writes everything to a temporary file, which DataManager.CommitTempFile then commits
 * alongside a backup path.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using ZallaLio.Config;

#endregion

namespace EvbeDex.ZallaLio.MailStore.Calendaring
{
	public class StsMapping
	{
		#region Variables

		/// <summary>
		/// Set after the first LoadFromXml attempt, even a failed one, so later calls return at
		/// once.
		/// </summary>
		private bool isLoaded;

		private List<StsLink> linkList = new List<StsLink>();

		private object stsMapLockObj = new object();

		#endregion Variables

		#region Constructors

		public StsMapping(string listGuid) { this.listGuid = listGuid; }

		#endregion Constructors

		#region Public Properties

		public string ListGuid
		{
			get { return listGuid; }
		}

		public int NextId
		{
			get { return nextId; }
		}

		public int ChangeVersion
		{
			get { return changeVersion; }
		}

		public StsVersion Version
		{
			get { return version; }
		}

		public StsLink[] Links
		{
			get
			{
				StsLink[] links;

				lock (stsMapLockObj)
				{
					links = linkList.ToArray();
				}
				return links;
			}
		}

		#endregion Public Properties

		#region Variables

		private string listGuid = "";

		/// <summary>
		/// Starting values kept until a file is loaded, both counters at 1.
		/// </summary>
		private int nextId = 1;

		private int changeVersion = 1;

		private StsVersion version = StsVersion.ver86;

		#endregion

		#region Public Methods

		/// <summary>
		/// Updates the data stored in the Linkmap with the provided data
		/// </summary>
		/// <param name="linksToUpdate">The new or updated links to add</param>
		/// <param name="deletedLinks">The links to be deleted</param>
		public void Update(StsLink[] linksToUpdate, StsLink[] deletedLinks)
		{
			lock (stsMapLockObj)
			{
			// Ends as the highest incoming id, or 1. For example, with nextId 5 and incoming ids 3
			// and 7 it reaches 7 and nextId becomes 8; with incoming ids 2 and 4, nextId stays 5.
			int nextIdToUse = 1;

			// Builds a new list and swaps it in at the end, so readers of Links
			// always see either the old or the new list whole.
			var newList = Links.Where(c => !ContainsId(deletedLinks, c.id)).ToList();
			// Indexes the kept links by id. An incoming link with a known id is copied into the
			// kept object in place through Copy; any other link is appended.
			var newListHT = new Dictionary<int, StsLink>();
			foreach (StsLink link in newList)
				newListHT[link.id] = link;

			foreach (StsLink l in linksToUpdate)
			{
				var isItemNotInDict = !newListHT.ContainsKey(l.id);
				if (isItemNotInDict)
				{
					newList.Add(l);
				}
				else
				{
					newListHT[l.id].Copy(l);
				}
				if (l.id > nextIdToUse)
					nextIdToUse = l.id;
			}
			if (nextId <= nextIdToUse)
				nextId = nextIdToUse + 1;

			// Rises by one per call that carries any link, whatever the count. For example, two
			// updates and one delete take it from 4 to 5. Both arrays must be non-null.
			if (linksToUpdate.Length + deletedLinks.Length > 0)
				changeVersion += 1;

			linkList = newList;
			}
		}

		/// <summary>
		/// Loads the Linkmap with data from an XML file
		/// </summary>
		/// <param name="xmlFilePath">The path to the file to load the data from</param>
		public void LoadFromXml(string xmlFilePath)
		{
			XmlTextReader xmlReader = null;
			StsLink nextLink = null;
			var tmpLinkList = new List<StsLink>();
			string l;

			lock (stsMapLockObj)
			{
				if (isLoaded) return;
				try
				{
					l = "";
					xmlReader = new XmlTextReader(xmlFilePath);
					while (xmlReader.Read())
					{
						if (xmlReader.NodeType == XmlNodeType.Element)
						{
							l = xmlReader.Name.ToLowerInvariant();
							switch (l)
							{
								case "stsmap":
									// int.TryParse sets the field to 0 when the attribute is
									// missing or not a number.
									int.TryParse(xmlReader.GetAttribute("NextId"), out nextId);
									int.TryParse(xmlReader.GetAttribute("ChangeVersion"), out changeVersion);
									try
									{
										// Enum.Parse throws on a missing or unknown value; the
										// catch keeps the current version.
										version = (StsVersion)Enum.Parse(typeof(StsVersion), xmlReader.GetAttribute("Version"));
									}
									catch { }
									break;
								case "link":
									nextLink = StsLink.Load(xmlReader);
									if (nextLink != null)
										tmpLinkList.Add(nextLink);
									break;
							}
						}
					}
					// linkList is replaced only after the whole file reads without error. On an
					// error the old links stay, but any counters already parsed keep their new
					// values.
					linkList = tmpLinkList;
				}
				catch { }
				finally
				{
					if (xmlReader != null)
						xmlReader.Close();
					isLoaded = true;
				}
			}
		}

		/// <summary>
		/// Saves the data in this Linkmap to the specified directory
		/// </summary>
		/// <param name="directory"></param>
		public void SaveToXml(string directory)
		{
			XmlTextWriter xmlWriter = null;

			var links = linkList.ToArray();

			var fileName = GetXmlFileName(listGuid);
			var filePath = Path.Combine(directory, fileName);
			// For a guid "{AB-12}" the target is StsMap_ab12.xml. It is written first as
			// StsMap_ab12_tmp.xml, with StsMap_ab12_bak.xml passed as the backup path.
			var tempFilePath = Path.Combine(directory, fileName.Replace(".xml", "_tmp.xml"));
			var backupFilePath = Path.Combine(directory, fileName.Replace(".xml", "_bak.xml"));

			lock (stsMapLockObj)
			{
				try
				{
					xmlWriter = new XmlTextWriter(tempFilePath, Encoding.UTF8);
					xmlWriter.Formatting = Formatting.Indented;
					xmlWriter.WriteStartDocument();
					xmlWriter.WriteStartElement("StsMap");
					xmlWriter.WriteAttributeString("NextId", nextId.ToString());
					xmlWriter.WriteAttributeString("ChangeVersion", changeVersion.ToString());
					xmlWriter.WriteAttributeString("Version", Version.ToString());
					foreach (StsLink l in links)
						l.Save(xmlWriter);
					xmlWriter.WriteEndElement();
					xmlWriter.WriteEndDocument();
					xmlWriter.Flush();
					xmlWriter.Close();
					// Closed and nulled before the commit so the temporary file is released. The
					// finally block then closes the writer only if writing threw; exceptions are
					// not caught here.
					xmlWriter = null;
					DataManager.CommitTempFile(tempFilePath, backupFilePath, filePath);
				}
				finally
				{
					if (xmlWriter != null)
					{
						xmlWriter.Close();
						xmlWriter = null;
					}
				}
			}
		}

		#endregion

		#region Private Methods

		private bool ContainsId(StsLink[] linksToCheck, int idToMatch)
		{
			foreach (var link in linksToCheck)
			{
				if (link.id == idToMatch)
					return true;
			}
			return false;
		}
		#endregion

		#region Static Methods

		public static string GetXmlFileName(string listGuid) { return String.Format("StsMap_{0}.xml", CleanGuid(listGuid)); }

		/// <summary>
		/// Drops braces and dashes, then trims and lowercases, so "{AB-12}" and "ab12" give the
		/// same file name.
		/// </summary>
		public static string CleanGuid(string guidStr) { return guidStr.Replace("{", "").Replace("}", "").Replace("-", "").Trim().ToLowerInvariant(); }

		#endregion
	}
}
