using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// These entries define the temporary IP blocking dictionaries
    /// </summary>
    [Serializable]
    public class TemporaryIPBlockingData
    {
        /// <summary>
        /// The unique guid of this type (system generated)
        /// </summary>
        public string guid = Guid.NewGuid().ToString().ToLowerInvariant();

        /// <summary>
        /// the notify email
        /// </summary>
        public string notifyEmail = string.Empty;

        /// <summary>
        /// This is the connection threshold for temp furlough.  The amount of connections in the
        /// period for the data to be blocked
        /// </summary>
        public int tempBlockConnectionThreshold;

        /// <summary>
        /// This is the description of this temp block
        /// </summary>
        public string description = string.Empty;

        /// <summary>
        /// This is the period the data will be blocked for after the threshold is triggered.
        /// </summary>
        public int tempBlockPeriod;

        /// <summary>
        /// This is the amount of time to watch/block connections for after the threshold is triggered.
        /// </summary>
        public int tempBlockWatchPeriod;

        /// <summary>
        /// The type of temp block (attempts, total time, webmail attempts, imap, etc)
        /// </summary>
        public IntrusionDetectionType type;

        /// <summary>
        /// The service we are blocking for
        /// </summary>
        public ServerType service;

        /// <summary>
        /// What an internal-spammer rule does to the sender it catches.
        /// </summary>
        public IntrusionDetectionActionType Action;

        public string UniqueId { get { return guid; } set { guid = value; } }
        public IntrusionDetectionType DetectionType { get { return type; } set { type = value; } }
        public int TempBlockWatchPeriod { get { return tempBlockWatchPeriod; } set { tempBlockWatchPeriod = value; } }
        public int TempBlockConnectionThreshold { get { return tempBlockConnectionThreshold; } set { tempBlockConnectionThreshold = value; } }
        public int TempBlockPeriod { get { return tempBlockPeriod; } set { tempBlockPeriod = value; } }
        public string NotifyEmail { get { return notifyEmail; } set { notifyEmail = value; } }
        public string Description { get { return description; } set { description = value; } }
        public ServerType Service { get { return service; } set { service = value; } }
    }
}
