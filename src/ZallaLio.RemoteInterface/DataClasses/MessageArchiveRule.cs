using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// Message archive rule that contains information about how to archive messages to disk
    /// </summary>
    [Serializable]
    public class MessageArchiveRule : IComparable
    {
        /// <summary>
        /// <see cref="IComparable.CompareTo"/>
        /// </summary>
        public int CompareTo(Object obj)
        {
            // Rules sort by domain with a culture-sensitive string compare. An object that is not
            // a MessageArchiveRule throws InvalidCastException, and a null one throws
            // NullReferenceException.
            return this.domain.CompareTo(((MessageArchiveRule)obj).domain);
        }

        /// <summary>
        /// The domain that should have messages archived
        /// </summary>
        public string domain = "";
        /// <summary>
        /// The path to archive messages to
        /// </summary>
        public string archivePath = "";
        /// <summary>
        /// Whether to archive incoming messages within the domain
        /// </summary>
        public bool incoming = false;
        /// <summary>
        /// Whether to archive outgoing messages from the domain
        /// </summary>
        public bool outgoing = false;
    }
}
