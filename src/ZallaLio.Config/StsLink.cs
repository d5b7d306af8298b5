/*
 * Holds a link record (guid, numeric id, version, last-modified time and version-history strings)
 * and moves it to and from attributes of a Link element. A link is usable only with a non-empty
 * guid and a non-negative id: Save writes nothing otherwise, and Load returns null.
 */
using System;
using System.Xml;
using EvbeDex.Standards;

namespace ZallaLio.Config
{
	/// <summary>
	/// StsLink
	/// </summary>
	[Serializable]
	public class StsLink
	{
		public string guid = "";
		public int id = -1;
		public int version = 1;
		public DateTime lastModifiedUtc = DateTime.MinValue;
		public string versionHistory = "";
		public string versionHistoryGuid = "";

		/// <summary>
		/// Copies values from a different StsLink instance
		/// </summary>
		/// <param name="srcLink"></param>
		public void Copy(StsLink srcLink)
		{
			guid = srcLink.guid;
			id = srcLink.id;
			version = srcLink.version;
			lastModifiedUtc = srcLink.lastModifiedUtc;
			versionHistory = srcLink.versionHistory;
            // This is the only conditional copy: when HasValue is false for the source, the
            // current versionHistoryGuid is kept, while every other field is overwritten.
            if (srcLink.versionHistoryGuid.HasValue())
			    versionHistoryGuid = srcLink.versionHistoryGuid;
		}

		/// <summary>
		/// Writes settings to xml
		/// </summary>
		/// <param name="writer"></param>
		public void Save(XmlWriter writer)
		{
			if (string.IsNullOrEmpty(guid) || id < 0)
				return;

			writer.WriteStartElement("Link");
			writer.WriteAttributeString("guid", guid);
			writer.WriteAttributeString("id", id.ToString());
			writer.WriteAttributeString("version", version.ToString());
			// Raw ticks are written, and Load turns them back into a date with
			// DateTime.FromBinary.
			writer.WriteAttributeString("lastModifiedUtc", lastModifiedUtc.Ticks.ToString());
			writer.WriteAttributeString("versionHistory", versionHistory);
			writer.WriteAttributeString("versionHistoryGuid", versionHistoryGuid);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Loads a link from xml
		/// </summary>
		/// <param name="reader"></param>
		/// <returns></returns>
		public static StsLink Load(XmlTextReader reader)
		{
			string guid = "";
			int id = -1;
			int version = 1; // Legacy links were all version 1
			DateTime lastModified = DateTime.MinValue;
			string versionHistory = "";
			string versionGuid = "";

			guid = reader.GetAttribute("guid");
			// TryParse sets id to 0 on failure, so it is reset to -1 here, which marks the link
			// invalid. A missing attribute fails the same way.
			if (!int.TryParse(reader.GetAttribute("id"), out id))
				id = -1;
			// A missing or unparsable version falls back to 1.
			if (!int.TryParse(reader.GetAttribute("version"), out version))
				version = 1;		// Legacy links...
			versionHistory = reader.GetAttribute("versionHistory") ?? "";
			versionGuid = reader.GetAttribute("versionHistoryGuid") ?? "";
			long lastModifiedTicks;
			if (long.TryParse(reader.GetAttribute("lastModifiedUtc"), out lastModifiedTicks))
				lastModified = DateTime.FromBinary(lastModifiedTicks);

			// guid is null when the attribute is absent, and IsNullOrEmpty rejects that case as
			// well.
			if (string.IsNullOrEmpty(guid) || id < 0)
				return null;

			StsLink newLink = new StsLink();
			newLink.id = id;
			newLink.guid = guid;
			newLink.version = version;
			newLink.versionHistory = versionHistory;
			newLink.versionHistoryGuid = versionGuid;
			newLink.lastModifiedUtc = lastModified;
			return newLink;
		}

	}
}
