/*
 * Groups a named report, keyed by a guid string, with its list of charts, which starts empty.
 */
using System;
using System.Collections.Generic;

namespace ZallaLio.RemoteInterface.DataClasses
{
    [Serializable]
    public class ReportingReport
    {
        public string guid;

        public string name;

        public List<ReportingChart> charts = new List<ReportingChart>();
    }
}
