using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    ///   The frequency that a report is emailed.
    /// </summary>
    [Serializable]
    public enum EmailReportFrequency
    {
        /// <summary>A daily report</summary>
        Daily,
        /// <summary>A weekly report</summary>
        Weekly,
        /// <summary>A monthly report</summary>
        Monthly
    }
}
