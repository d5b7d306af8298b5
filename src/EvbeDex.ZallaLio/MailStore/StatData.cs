/*
 * Holds four 64-bit traffic counters, bytes and messages each received and sent; StatWriter keeps
 * one as the current hour's running totals, and its Read returns one for a given hour.
 */
namespace EvbeDex.ZallaLio.MailStore
{
	public class StatData
	{
        public long bytesReceived    = 0;
        public long bytesSent        = 0;
		public long messagesReceived = 0;
		public long messagesSent     = 0;

        public override string ToString() 
        {
            return string.Format("bytes in: {0}\r\nbytes out: {1}\r\nmessages in: {2}\r\nmessages out: {3}", bytesReceived, bytesSent, messagesReceived, messagesSent);
        }

        /// <summary>
        /// True only when all four counters are zero.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return (this.bytesReceived == 0 && this.bytesSent == 0 && this.messagesReceived == 0 && this.messagesSent == 0);
            }
        }

        public void Reset() 
        {
			bytesReceived = bytesSent = messagesReceived = messagesSent = 0;
        }

        /// <summary>
        /// Returns a new object with each field summed, leaving both operands unchanged; for
        /// example, 100 and 50 bytes received give 150.
        /// </summary>
        public static StatData operator +(StatData lhs, StatData rhs)
        {
            StatData newData = new StatData();
			newData.bytesReceived = lhs.bytesReceived + rhs.bytesReceived;
			newData.bytesSent = lhs.bytesSent + rhs.bytesSent;
			newData.messagesReceived = lhs.messagesReceived + rhs.messagesReceived;
			newData.messagesSent = lhs.messagesSent + rhs.messagesSent;

			return newData;
        }
    }
}
