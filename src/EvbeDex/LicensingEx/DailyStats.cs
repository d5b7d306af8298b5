using EvbeDex.LicensingEx.ActivationService;

namespace EvbeDex.LicensingEx
{
    /// <summary>
    /// Sends the daily usage report to the activation server.
    /// </summary>
    public static class DailyStats
    {
        /// <summary>
        /// Reports failure without sending: no activation server is reachable from this build.
        /// </summary>
        public static SendDataResult SendMailLicenseStatistics(string url, MailLicenseStatisticsData stats)
        {
            return new SendDataResult { Result = false, Reminders = new SendDataReminder[0] };
        }
    }
}
