namespace EvbeDex.ZallaLio
{
    /// <summary>
    /// Keeps the last 14400 six-second server samples (24 hours) in memory, the oldest overwritten
    /// once the buffer is full.
    /// </summary>
    public class ServerStatTracker
    {
        private int currentIndex = 0;
        private ServerStatData[] serverStats = new ServerStatData[14400];

        public ServerStatTracker()
        {
            for (int i = 0; i < serverStats.Length; i++)
            {
                serverStats[i] = new ServerStatData();
            }
        }

        /// <summary>
        /// Adds a new sample; currentIndex always points at the newest one.
        /// </summary>
        public void AddStat(ServerStatData data)
        {
            this.currentIndex++;
            if (currentIndex >= serverStats.Length)
                currentIndex = 0;

            serverStats[currentIndex] = data;
        }

        /// <summary>
        /// Gets the last <paramref name="count"/> samples, oldest first and newest last. Slots
        /// not yet filled come back as zero-valued samples.
        /// </summary>
        public ServerStatData[] Get(int count)
        {
            if (count > serverStats.Length)
                count = serverStats.Length;

            ServerStatData[] retVal = new ServerStatData[count];
            int retIndex = this.currentIndex;
            for (int retValI = retVal.Length - 1; retValI >= 0; retValI--)
            {
                retVal[retValI] = serverStats[retIndex];

                retIndex--;
                if (retIndex < 0)
                    retIndex = serverStats.Length - 1;
            }

            return retVal;
        }
    }
}
