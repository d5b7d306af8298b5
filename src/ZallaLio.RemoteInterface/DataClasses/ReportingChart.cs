using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// A chart of a ReportingReport. No caller reads or writes a member of it.
    /// </summary>
    [Serializable]
    public class ReportingChart
    {
    }
}
