/*
 * Carries one custom report item's settings as public fields, each mirrored by a pass-through
 * property, so reading or writing either form has the same effect.
 */
using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// rowsToShow defaults to 10, and the string fields start empty so they are never null after
    /// construction.
    /// </summary>
    [Serializable]
    public class CustomReportItem
    {
        /// <summary>
        /// Unlike the other fields it has no initializer, so it starts at 0.
        /// </summary>
        public int sortOrder;
        public string id = "";
        public string idReport = "";
        public string name = "";
        public int rowsToShow = 10;
        public string sortBy = "";
        public string chartType = "";
        public string chartValue1 = "";
        public string chartValue2 = "";
        public string groupBy = "";

    	/// <summary>
    	/// Wraps idReport, not id; setting null stores null despite the empty default.
    	/// </summary>
    	public string ReportID { get { return idReport; } set { idReport = value; } }
    	public string Name { get { return name; } set { name = value; } }
    	/// <summary>
    	/// No range check, so zero or negative counts are stored as given.
    	/// </summary>
    	public int RowsToShow { get { return rowsToShow; } set { rowsToShow = value; } }
    	public string SortBy { get { return sortBy; } set { sortBy = value; } }
    	public int SortOrder { get { return sortOrder; } set { sortOrder = value; } }
    	public string ChartType { get { return chartType; } set { chartType = value; } }
    	public string ChartValue1 { get { return chartValue1; } set { chartValue1 = value; } }
    	public string ChartValue2 { get { return chartValue2; } set { chartValue2 = value; } }
    	public string GroupBy { get { return groupBy; } set { groupBy = value; } }

    	/// <summary>
    	/// Wraps id, which is separate from ReportID.
    	/// </summary>
    	public string ID { get { return id; } set { id = value; } }
    }
}
