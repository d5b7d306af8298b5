namespace EvbeDex.ZallaLio
{
    /// <summary>
    /// One six-second sample of the server's activity: each count is the increase since the
    /// previous sample, each thread count the value at the time of the sample.
    /// </summary>
    public class ServerStatData
    {
        public int deliveryCount = 0;
        public int localDeliveryCount = 0;
        public int remoteDeliveryCount = 0;

        public long totalDnsCacheHits = 0;
        public long totalDnsCacheMisses = 0;
        public long itemsInDnsCache = 0;

        public int imapThreadCount = 0;
        public int ldapThreadCount = 0;
        public int popThreadCount = 0;
        public int popRetThreadCount = 0;
        public int relayThreadCount = 0;
        public int smtpThreadCount = 0;
        public int spoolMessageCount = 0;

        public int outgoingBlocked = 0;
        public int incomingBlocked = 0;
        public int greylistingBlocked = 0;
        public int greylistingAllowed = 0;

        public int spamLowCount = 0;
        public int spamMedCount = 0;
        public int spamHighCount = 0;
        public int spamTotalCount = 0;
        public int virusCount = 0;
    }
}
