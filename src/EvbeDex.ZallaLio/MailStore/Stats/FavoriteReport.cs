/*
 * Holds one saved report setup as public fields and round-trips it through XML. SaveToXml writes a
 * FavoriteReport element with one child element per field. LoadFromXml reads those children back
 * from a reader placed inside that element. id and idReport are trimmed and lowercased on both
 * write and read, so stored values always agree with GetHashKey; the other strings pass through
 * unchanged.
 */
using System;
using System.Xml;

namespace EvbeDex.ZallaLio.MailStore.Stats
{ 
    public class FavoriteReport
    {
        public string id = "";
        public string name = "";
        public string idReport = "";
        public string defaultDateRange = "";
        /// <summary>
        /// Defaults to 10 and keeps that value when the XML holds no rowsToShow text.
        /// </summary>
        public int rowsToShow = 10;
        public string sortBy = "";
        public int sortOrder;
        public string chartType = "";
        public string chartValue1 = "";
        public string chartValue2 = "";
        public string groupBy = "";

        /// <summary>
        /// Normalizes the id for lookup, e.g. " Abc " gives "abc", so ids differing only in case or
        /// surrounding spaces share one key.
        /// </summary>
        public string GetHashKey()
        {
            return id.Trim().ToLowerInvariant();
        }

        public void SaveToXml(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("FavoriteReport");

            xmlWriter.WriteElementString("id", id.Trim().ToLowerInvariant());
            xmlWriter.WriteElementString("name", name);
            xmlWriter.WriteElementString("idReport", idReport.Trim().ToLowerInvariant());
            xmlWriter.WriteElementString("defaultDateRange", defaultDateRange);
            xmlWriter.WriteElementString("rowsToShow", rowsToShow.ToString());
            xmlWriter.WriteElementString("sortBy", sortBy);
            xmlWriter.WriteElementString("sortOrder", sortOrder.ToString());
            xmlWriter.WriteElementString("chartType", chartType);
            xmlWriter.WriteElementString("chartValue1", chartValue1);
            xmlWriter.WriteElementString("chartValue2", chartValue2);
            xmlWriter.WriteElementString("groupBy", groupBy);

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Reads nodes until the closing FavoriteReport tag or the end of input, remembering the
        /// latest element name and assigning each following text node to the matching field.
        /// Unknown names are ignored, and any field without text, such as an empty element, keeps
        /// its default.
        /// </summary>
        public static FavoriteReport LoadFromXml(XmlTextReader xmlReader)
        {
            FavoriteReport returnVal = new FavoriteReport();
            string eleName = "";
            while (xmlReader.Read())
            {
                // The name check is case-insensitive, so a closing tag in any letter case ends the
                // loop.
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "favoritereport")
                {
                    break;
                }
                else if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    eleName = xmlReader.Name;
                }
                else if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    switch (eleName.ToLowerInvariant())
                    {
                        case "id":
                            returnVal.id = xmlReader.Value.Trim().ToLowerInvariant();
                            break;

                        case "name":
                            returnVal.name = xmlReader.Value;
                            break;

                        case "idreport":
                            returnVal.idReport = xmlReader.Value.Trim().ToLowerInvariant();
                            break;

                        case "defaultdaterange":
                            returnVal.defaultDateRange = xmlReader.Value;
                            break;

                        case "rowstoshow":
                            // int.Parse throws on non-numeric text, which aborts the whole load
                            // rather than skipping the field.
                            returnVal.rowsToShow = int.Parse(xmlReader.Value);
                            break;

                        case "sortby":
                            returnVal.sortBy = xmlReader.Value;
                            break;

                        case "sortorder":
                            returnVal.sortOrder = int.Parse(xmlReader.Value);
                            break;

                        case "charttype":
                            returnVal.chartType = xmlReader.Value;
                            break;

                        case "chartvalue1":
                            returnVal.chartValue1 = xmlReader.Value;
                            break;

                        case "chartvalue2":
                            returnVal.chartValue2 = xmlReader.Value;
                            break;

                        case "groupby":
                            returnVal.groupBy = xmlReader.Value;
                            break;

                    }
                }
            }


            // Returned even if input ended before the closing tag was seen.
            return returnVal;
        }
    }
}
