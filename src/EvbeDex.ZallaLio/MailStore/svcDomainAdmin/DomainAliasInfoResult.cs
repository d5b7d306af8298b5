using System.Xml.Serialization;

namespace EvbeDex.ZallaLio.MailStore.svcDomainAdmin
{
    /// <summary>
    /// All domain aliases of the other server.
    /// </summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public class DomainAliasInfoResult
    {
        public bool Result;
        public int ResultCode;
        public string Message;
        public DomainAliasInfo[] DomainAliases;
    }
}
