using System;
using System.Xml;
using EvbeDex.Common;
using EvbeDex.MailAgents;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
	/// <summary>
	/// This represents one configured report
	/// </summary>
	public class CustomReportItem
	{
		public string id = "";
		public string idReport = "";
		public string name = "";
		public int rowsToShow = 10;
		public string sortBy = "";
		public int sortOrder;
		public string chartType = "";
		public string chartValue1 = "";
		public string chartValue2 = "";
		public string groupBy = "";

		/// <summary>
		/// Constructor
		/// </summary>
		public CustomReportItem()
		{
			
		}

		/// <summary>
		/// Returns a hash key value to use in collections
		/// </summary>
		/// <returns></returns>
		public string GetHashKey()
		{
			// Same trim and lower-case form that SaveToXml and LoadFromXml apply to id, so keys
			// stay consistent after a round trip.
			return this.id.Trim().ToLowerInvariant();
		}

		/// <summary>
		/// Stores this CustomReportItem instance to a XmlTextWriter document
		/// </summary>
		/// <param name="xmlWriter">xmlTextWriter in which status of this CustomReportItem will be stored</param>
		public void SaveToXml(XmlTextWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("CustomReportItem");

			// The id and idReport are normalized on write and again on read. Name and the other
			// text fields keep their case.
			xmlWriter.WriteElementString("id", this.id.Trim().ToLowerInvariant());

			xmlWriter.WriteElementString("name", this.name);
			xmlWriter.WriteElementString("idReport", this.idReport.Trim().ToLowerInvariant());

			xmlWriter.WriteElementString("rowsToShow", rowsToShow.ToString());
			xmlWriter.WriteElementString("sortBy", sortBy);
			xmlWriter.WriteElementString("sortOrder", sortOrder.ToString());
			xmlWriter.WriteElementString("chartType", chartType);
			xmlWriter.WriteElementString("chartValue1", chartValue1);
			xmlWriter.WriteElementString("chartValue2", chartValue2);
			xmlWriter.WriteElementString("groupBy", groupBy);
			xmlWriter.WriteEndElement();	 // end of custom item
		}

		/// <summary>
		/// Loads a custom report item from an opened xml stream
		/// </summary>
		/// <param name="xmlReader">Xml stream containing the report info to load</param>
		/// <returns>A loaded CustomReportItem object</returns>
		public static CustomReportItem LoadFromXml(XmlTextReader xmlReader)
		{
			CustomReportItem ret = new CustomReportItem();
			
			string currentEntry = "";

			// Reads until the closing CustomReportItem element, so the reader must start inside
			// that element.
			while (xmlReader.Read())
			{
				if (xmlReader.NodeType == XmlNodeType.EndElement)
				{
					// EndElement
					if (xmlReader.Name.ToLowerInvariant() == "customreportitem")
						break;  // End of CustomReportItem data is reached
				}
				else
				{
					if (xmlReader.NodeType == XmlNodeType.Element)
						currentEntry = xmlReader.Name;
                    else if (xmlReader.NodeType == XmlNodeType.Text)
                    {
                        // Only text nodes assign values. An empty element keeps the default, for
                        // example rowsToShow stays 10.
                        switch (currentEntry.ToLowerInvariant())
                        {
                            case "id":
                                ret.id = xmlReader.Value.Trim().ToLowerInvariant();
                                break;
                            case "name":
                                ret.name = xmlReader.Value;
                                break;
                            case "idreport":
                                ret.idReport = xmlReader.Value.Trim().ToLowerInvariant();
                                break;
                            case "rowstoshow":
                                // A non-numeric value throws out of the load; there is no
                                // fallback.
                                ret.rowsToShow = Int32.Parse(xmlReader.Value);
                                break;
                            case "sortby":
                                ret.sortBy = xmlReader.Value;
                                break;
                            case "sortorder":
                                ret.sortOrder = Int32.Parse(xmlReader.Value);
                                break;
                            case "charttype":
                                ret.chartType = xmlReader.Value;
                                break;
                            case "chartvalue1":
                                ret.chartValue1 = xmlReader.Value;
                                break;
                            case "chartvalue2":
                                ret.chartValue2 = xmlReader.Value;
                                break;
                            case "groupby":
                                ret.groupBy = xmlReader.Value;
                                break;
                        }
                    }
				}
			}

			return ret;
		}
	}
}
