/*
 * A serializable named report definition holding an ID, a name, a default date range string and an
 * array of report items, each as a public field with a matching property.
 */
using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    [Serializable()]
    public class CustomReport
    {
        public string id = "";
        public string name = "";
        public string defaultDateRange = "";
        /// <summary>
        /// Starts as an empty array, so a new report enumerates zero items instead of failing on
        /// null.
        /// </summary>
        public CustomReportItem[] reportItems = new CustomReportItem[0];

    	public string Name { get { return name; } set { name = value; } }
    	public CustomReportItem[] ReportItems { get { return reportItems; } set { reportItems = value; } }

    	public string ID { get { return id; } set { id = value; } }
    	public string DefaultDateRange { get { return defaultDateRange; } set { defaultDateRange = value; } }
    }
}
