using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// Remote copy of a saved favorite report; Servers converts it to and from the mail store's
    /// FavoriteReport field by field.
    /// </summary>
    [Serializable]
    public class FavoriteReport
    {
        public string id = "";
        public string name = "";
        public string idReport = "";
        public string defaultDateRange = "";
        public int rowsToShow = 10;
        public string sortBy = "";
        public int sortOrder;
        public string chartType = "";
        public string chartValue1 = "";
        public string chartValue2 = "";
        public string groupBy = "";
    }
}
