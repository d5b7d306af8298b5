using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using System.Linq;

namespace ZallaLio.Config.Calendaring
{
	[Serializable]
	public class CalendarLookup
	{
		/// <summary>
		/// The lock object is static, so every CalendarLookup instance serializes on the same lock
		/// even though each has its own dictionary.
		/// </summary>
		private static readonly object _calendarLookupLockObj = new object();
		private bool isLoaded;

		/// <summary>
		/// Threadsafe getter which returns a clone of the Calendar lookup data list 
		/// </summary>
		public List<CalendarLookupData> CalendarLookupDataList
		{
			get
			{
				List<CalendarLookupData> retVal;

				lock (_calendarLookupLockObj)
					retVal = Enumerable.ToList<CalendarLookupData>(_lookup.Values);

				return retVal;
			}
		}

		private Dictionary<string, CalendarLookupData> _lookup = new Dictionary<string, CalendarLookupData>();
		/// <summary>
		/// The local directory that contains the calendar data
		/// </summary>
		public string directory = "";

		/// <summary>
		/// Constructs an empty calendar lookup file
		/// </summary>
		public CalendarLookup()
		{

		}

		/// <summary>
		/// Constructs the calendar lookup, loading it from disk at the directory given
		/// </summary>
		/// <param name="directory"></param>
		public CalendarLookup(string directory)
		{
			this.directory = directory;
			Load();
		}

		/// <summary>
		/// Given a lookup's GUID, return the data associated with it
		/// </summary>
		/// <param name="lookupGuid"></param>
		/// <returns></returns>
		public CalendarLookupData Get(string lookupGuid)
		{
			CalendarLookupData data;

			lock (_calendarLookupLockObj)
			{
				if (_lookup.TryGetValue(CleanGuid(lookupGuid), out data))
					return data;
			}

			return null;
		}
		
		
		/// <summary>
		/// Add a lookup for later searches
		/// </summary>
		/// <param name="cld"></param>
		public void Add(CalendarLookupData cld)
		{
			lock (_calendarLookupLockObj)
				_lookup[CleanGuid(cld.guid)] = cld;
		}

		/// <summary>
		/// Update a lookup for later search
		/// </summary>
		/// <param name="cld"></param>
		public void Update(CalendarLookupData cld)
		{
			lock (_calendarLookupLockObj)
				_lookup[CleanGuid(cld.guid)] = cld;
		}

		/// <summary>
		/// Delete a lookup entry
		/// </summary>
		/// <param name="lookupGuid"></param>
		public void Delete(string lookupGuid)
		{
			lock (_calendarLookupLockObj)
				_lookup.Remove(CleanGuid(lookupGuid));
		}

		/// <summary>
		/// Keys are normalized so "{AB-CD}" and "abcd" find the same entry. A null guid throws
		/// here, so Get, Add, Update and Delete all require a non-null guid.
		/// </summary>
		private string CleanGuid(string guid)
		{
			return guid.Replace("{", "").Replace("}", "").Replace("-", "").Trim().ToLowerInvariant();
		}

		/// <summary>
		/// Load the calendar lookup data from disk automatically specified by the directory variable
		/// </summary>
		private void Load()
		{
			lock(_calendarLookupLockObj)
			{   
                // Only load the lookup file if we have not already
                if (isLoaded)
                    return;

                // Entries are read into a fresh dictionary so readers never see a half-loaded
                // lookup; a later "calendar" element with the same cleaned guid replaces the
                // earlier one.
                Dictionary<string, CalendarLookupData> newLookupDictionary = new Dictionary<string, CalendarLookupData>();
				string xmlFile = Path.Combine(directory, "calendarLookup.xml");

				// A missing file is not an error and leaves the lookup empty but marked as loaded.
				if (File.Exists(xmlFile))
				{
					string currentTag = "";

					using (XmlTextReader reader = new XmlTextReader(xmlFile))
					{
						while (reader.Read())
						{
							if (reader.NodeType == XmlNodeType.Element)
							{
								currentTag = reader.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture);

								switch (currentTag)
								{
									case "calendar":
										CalendarLookupData entry = CalendarLookupData.LoadFromXml(reader);
										if (entry != null)
											newLookupDictionary[CleanGuid(entry.guid)] = entry;
										break;
								}
							}
						}
					}
				}

                // Swap in the complete dictionary with all of its entries in one atomic operation
                _lookup = newLookupDictionary;
                isLoaded = true;
			}
		}

		/// <summary>
		/// Save the Calendar lookup data to disk automatically into the directory given during construction
		/// </summary>
		public void Save()
		{
			lock(_calendarLookupLockObj)
			{
				string xmlFile = Path.Combine(directory, "calendarLookup.xml");
				// Replace acts on every ".xml" in the path, so a directory name containing ".xml"
				// also changes the backup and temp paths.
				string backupFile = xmlFile.Replace(".xml", "_bak.xml");
				string tempFile = xmlFile.Replace(".xml", "_temp.xml");

				// Writing to a temp file first means a failure while writing leaves the existing
				// file untouched until CommitTempFile runs.
				using (XmlTextWriter writer = new XmlTextWriter(tempFile, Encoding.UTF8))
				{
					writer.Formatting = Formatting.Indented;
					writer.WriteStartDocument();
					writer.WriteStartElement("CalendarLookup");

					foreach (CalendarLookupData clData in _lookup.Values)
						clData.SaveToXml(writer);

					writer.WriteEndElement();
					writer.WriteEndDocument();
				}

				FileHelper.CommitTempFile(tempFile, backupFile, xmlFile);
			}
		}
	}
}
