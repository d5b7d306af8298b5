/*
 * Reports an update run's progress as a running flag plus total and finished counts; the
 * parameterless constructor leaves them false and zero.
 */
using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    [Serializable]
    public class GlobalUpdateStatus
    {
        public bool isRunning;
        public int totalUpdateCount;
        public int finishedCount;

        public GlobalUpdateStatus() { }
        public GlobalUpdateStatus(bool isRunning, int totalUpdateCount, int finishedCount)
        {
            this.isRunning = isRunning;
            this.totalUpdateCount = totalUpdateCount;
            this.finishedCount = finishedCount;
        }
    }
}
