using System;
using EvbeDex.ZallaLio.Remoting;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    ///     Object used to contain a listing of a spool message
    /// </summary>
    [Serializable]
    public class SpoolMessageData
    {
        /// <summary> The sender of the email </summary>
        public string from = "";

        /// <summary> The file name of the message </summary>
        public string fileName = "";

        /// <summary> The time of the next delivery attempt for the message </summary>
        public DateTime nextDeliveryAttempt = DateTime.Now;

        /// <summary> The message status </summary>
        public SpoolMessageStatus status;

        /// <summary> Is the message processing </summary>
        public bool isProcessing;

        /// <summary> Is the message throttled </summary>
        public bool isThrottled;

        /// <summary> The size of the message </summary>
        public int size;

        /// <summary> The number of delivery attempts for this message </summary>
        public int deliveryAttempts;

        /// <summary> The creation date of this message </summary>
        public DateTime creationDate = DateTime.Now;

        /// <summary> The number of successful deliveries </summary>
        public int completed;

        /// <summary> The number of undelivered deliveries </summary>
        public int pending;

        /// <summary> The name of the spool holding this message </summary>
        public string spoolName ="";

        /// <summary> The priority of the message </summary>
        public int priority = 5;

        /// <summary>
        ///     The total number of recipients
        /// </summary>
        // The spool grid (SystemAdmin/frmSpool) binds its columns to these by name.
        public string FileName { get { return fileName; } }
        public string SpoolName { get { return spoolName; } }
        public string ShortSpool { get { return System.IO.Path.GetFileName(spoolName.TrimEnd('/', '\\')); } }
        public string From { get { return from; } }
        public string DeliveredRatio { get { return completed + "/" + TotalRecipients; } }
        public int SizeKB { get { return (size + 1023) / 1024; } }
        public int DeliveryAttempts { get { return deliveryAttempts; } }
        public TimeSpan TimeInSpool { get { return DateTime.Now - creationDate; } }
        public int Priority { get { return priority; } }
        public string StatusStr { get { return status.ToString(); } }
        public DateTime NextDeliveryAttempt { get { return nextDeliveryAttempt; } }

        public int TotalRecipients
        {
            // Worked out on every read, not stored. For example, 3 completed and 2 pending gives
            // 5.
            get { return this.completed + this.pending; }
        }
    }
}
