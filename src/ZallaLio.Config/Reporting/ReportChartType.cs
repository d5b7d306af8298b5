namespace ZallaLio.Config.Reporting
{
    /// <summary>
    /// The types of statistic charts that ZallaLio can use.
    /// </summary>
    public enum ReportChartType
    {
        /// <summary>
        /// Chart style for statistics; the stored numbers must stay stable.
        /// </summary>
        Standard = 0,
        Silverlight = 1,
        Column = 2
    }
}
