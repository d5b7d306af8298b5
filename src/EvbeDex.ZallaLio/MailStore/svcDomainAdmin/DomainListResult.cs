using System.Xml.Serialization;

namespace EvbeDex.ZallaLio.MailStore.svcDomainAdmin
{
    /// <summary>
    /// The names of all domains of the other server.
    /// </summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public class DomainListResult
    {
        public bool Result;
        public int ResultCode;
        public string Message;
        public string[] DomainNames;
    }
}
