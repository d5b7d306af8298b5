#region

using System;

#endregion

namespace EvbeDex.ZallaLio.SmtpClient
{
    /// <summary>
    /// Class to hold mail server attributes
    /// </summary>
    public class MailServerAttributes
    {
        /// <summary>
        /// Whether this server supports declaring the size of a message
        /// </summary>
        public bool supportsSize;

        /// <summary>
        /// reset vars to their defaults
        /// </summary>
        public void Reset()
        {
            // Default assumes the server accepts no size declaration.
            supportsSize = false;
            // Same value as the field initializer, so Reset restores the freshly constructed
            // state; int.MaxValue stands for no size limit.
            maxMessageSize = int.MaxValue;
        }

        /// <summary>
        /// Max message size this server will allow.
        /// </summary>
        public int maxMessageSize = Int32.MaxValue;
    }
}
