namespace EvbeDex.ZallaLio.SmtpClient
{
    /// <summary>
    /// Adds up one kind of statistic during a session and reports the total once it ends.
    /// </summary>
    public class SmtpClientStat
    {
        public event SmtpClientStatReportDelegate statReportEvent;

        private readonly SmtpClientStatType type;
        private long total = 0;

        public SmtpClientStat(SmtpClientStatType type)
        {
            this.type = type;
        }

        public void UpdateStat(long amount)
        {
            lock (this)
                total += amount;
        }

        /// <summary>
        /// Reports the total gathered so far, if any, and starts again from zero.
        /// </summary>
        public void DoFinalReport()
        {
            long reported;
            lock (this)
            {
                reported = total;
                total = 0;
            }
            if (reported > 0 && statReportEvent != null)
                statReportEvent(type, reported);
        }
    }
}
