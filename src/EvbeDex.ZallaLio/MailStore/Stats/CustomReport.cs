/*
 * Holds a custom report's id, name and default date range together with a list of report items,
 * and guards changes to and searches of that list with a lock object. SaveToXml writes a
 * CustomReport element holding the three fields followed by each item's own XML. LoadFromXml reads
 * that shape back, hands each CustomReportItem element to CustomReportItem.LoadFromXml and adds
 * the result through AddReport. Item ids are compared after lowercasing, so an id such as "AB12"
 * finds an item stored as "ab12".
 */
using System;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Xml;

namespace EvbeDex.ZallaLio.MailStore.Stats
{
    /// <summary>
    /// Maintains a list of chart and grid data to be returned in custom report xml
    /// </summary>
    public class CustomReport
    {
        public string id = "";
        public string name = "";
        public string defaultDateRange = "";
        /// <summary>
        /// Lock object taken by the methods that clear, add, replace, find or remove items.
        /// </summary>
        private object customReportItemListLockObj = new object();
        private List<CustomReportItem> customReportItemList = new List<CustomReportItem>();

        /// <summary>
        /// Gets list of custom report items
        /// </summary>
        public CustomReportItem[] CustomReportItems
        {
            get
            {
                // Returns a new array, so replacing its entries leaves the list unchanged, though
                // the item objects themselves are shared with the list.
                return customReportItemList.ToArray();
            }
        }

        /// <summary>
        /// Removes all report items
        /// </summary>
        public void ClearReports()
        {
            lock (customReportItemListLockObj)
            {
                customReportItemList.Clear();
            }
        }

        /// <summary>
        /// Adds a new report item
        /// </summary>
        public void AddReport(CustomReportItem customReportItem)
        {
            // An item whose id is empty or only whitespace gets a new Guid as 32 lowercase hex
            // digits without dashes, so it can later be found by GetReport, UpdateReport and
            // RemoveReport.
            if (customReportItem.id.Trim().Length == 0)
                customReportItem.id = Guid.NewGuid().ToString().Replace("-", "").ToLowerInvariant();

            lock (customReportItemListLockObj)
            {
                customReportItemList.Add(customReportItem);
            }
        }

        /// <summary>
        /// updates an item
        /// </summary>
        public void UpdateReport(CustomReportItem customReportItem)
        {
            string reportId = customReportItem.id.ToLowerInvariant();

            lock (customReportItemListLockObj)
            {
                for (int i = 0; i < customReportItemList.Count; i++)
                {
                    // Only the first item whose lowercased id matches is replaced; if no item
                    // matches, the call does nothing and the given item is not added.
                    if (customReportItemList[i].id.ToLowerInvariant() == reportId)
                    {
                        customReportItemList[i] = customReportItem;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the item with the given id
        /// </summary>
        /// <param name="id"></param>
        public CustomReportItem GetReport(string id)
        {
            string idCheck = id.ToLowerInvariant();

            lock (customReportItemListLockObj)
            {
                for (int i = 0; i < customReportItemList.Count; i++)
                {
                    // Returns the first match; null comes back only after every item has been
                    // checked without a match.
                    if (customReportItemList[i].id.ToLowerInvariant() == idCheck)
                    {
                        return customReportItemList[i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Removes a report item from the list
        /// </summary>
        /// <param name="id"></param>
        public void RemoveReport(string id)
        {
            string idCheck = id.ToLowerInvariant();
            // Removal builds a filtered copy instead of deleting in place, so every item with a
            // matching id is dropped, duplicates included.
            List<CustomReportItem> newCustomReportItemList = new List<CustomReportItem>();

            lock (customReportItemListLockObj)
            {
                foreach (CustomReportItem customReportItem in customReportItemList)
                {
                    // Stored ids are trimmed before comparison while the argument is only
                    // lowercased.
                    if (customReportItem.id.Trim().ToLowerInvariant() != idCheck)
                        newCustomReportItemList.Add(customReportItem);
                }

                customReportItemList = newCustomReportItemList;
            }
        }

        /// <summary>
        /// Saves this custom report and all its items
        /// as Xml
        /// </summary>
        /// <param name="xmlWriter"></param>
        public void SaveToXml(XmlTextWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("CustomReport");

            // The id is written trimmed and lowercased, which is the same form LoadFromXml stores
            // it in.
            xmlWriter.WriteElementString("id", id.Trim().ToLowerInvariant());
            xmlWriter.WriteElementString("name", name);
            xmlWriter.WriteElementString("defaultDateRange", defaultDateRange);

            foreach (CustomReportItem customReportItem in customReportItemList)
                customReportItem.SaveToXml(xmlWriter);

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// loads a custom report from xml
        /// </summary>
        /// <param name="xmlReader"></param>
        /// <returns></returns>
        public static CustomReport LoadFromXml(XmlTextReader xmlReader)
        {
            CustomReport customReport = new CustomReport();
            string currElement = "";

            while (xmlReader.Read())
            {
                // Reading stops at the end of the CustomReport element or at the end of the input,
                // whichever comes first.
                if (xmlReader.NodeType == XmlNodeType.EndElement && xmlReader.Name.ToLowerInvariant() == "customreport")
                    break;

                if (xmlReader.NodeType == XmlNodeType.Element)
                {
                    if (xmlReader.Name.ToLowerInvariant() == "customreportitem")
                    {
                        // Items go through AddReport, so one loaded with an empty id receives a
                        // freshly generated id.
                        CustomReportItem customReportItem = CustomReportItem.LoadFromXml(xmlReader);
                        if (customReportItem != null)
                            customReport.AddReport(customReportItem);
                    }
                    else
                        currElement = xmlReader.Name;
                }
                else if (xmlReader.NodeType == XmlNodeType.Text)
                {
                    switch (currElement.ToLowerInvariant())
                    {
                        case "id":
                            customReport.id = xmlReader.Value.Trim().ToLowerInvariant();
                            break;
                        case "name":
                            customReport.name = xmlReader.Value;
                            break;
                        case "defaultdaterange":
                            customReport.defaultDateRange = xmlReader.Value;
                            break;
                    }
                }
            }

            return customReport;
        }
    }
}
