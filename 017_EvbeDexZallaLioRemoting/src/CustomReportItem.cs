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
    }
}
