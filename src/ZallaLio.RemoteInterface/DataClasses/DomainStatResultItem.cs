using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    ///<summary>
    /// An individual item in a DomainStatResponse.
    ///</summary>
    [Serializable()]
    public class DomainStatResultItem
    {
        ///<summary>
        /// The total of a DomainStatResultItem
        ///</summary>
        public long total;

        /// <summary>
        /// The type of a DomainStatResultItem
        /// </summary>
        public DomainStatType type = DomainStatType.MessagesIn_FromTrustedSenders;

        public long Total { get { return total; } set { total = value; } }
    }
}
