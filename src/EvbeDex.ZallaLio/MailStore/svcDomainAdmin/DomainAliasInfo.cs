using System.Xml.Serialization;

namespace EvbeDex.ZallaLio.MailStore.svcDomainAdmin
{
    /// <summary>
    /// A domain alias and the domain it stands for.
    /// </summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public class DomainAliasInfo
    {
        public string Name;
        public string DomainName;
    }
}
