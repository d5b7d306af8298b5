using System;

namespace EvbeDex.ZallaLio.MailStore.MessageRetrieval
{
    /// <summary>
    /// Generic event args for a download
    /// </summary>
    public class ItemDownloadedEventArgs : EventArgs
    {
        /// <summary>
        /// Starts empty rather than null, so handlers can compare it without a null check.
        /// </summary>
        public string type = string.Empty;
    }
}
