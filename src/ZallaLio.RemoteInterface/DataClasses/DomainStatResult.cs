using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    ///<summary>
    /// The result to a request for domain statistcis
    ///</summary>
    [Serializable()]
    public class DomainStatResult
    {
        /// <summary>
        /// The domain name associated with a request for domain statisitcs.
        /// </summary>
        public string domainName = "";

        /// <summary>
        /// The results returned to a request for domain statistics.
        /// </summary>
        public DomainStatResultItem[] results = new DomainStatResultItem[0];

    	public string DomainName { get { return domainName; } set { domainName = value; } }
    	public DomainStatResultItem[] ResultItems { get { return results; } set { results = value; } }
    }
}
