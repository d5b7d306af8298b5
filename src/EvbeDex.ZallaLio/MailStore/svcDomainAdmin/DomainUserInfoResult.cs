using System.Xml.Serialization;

namespace EvbeDex.ZallaLio.MailStore.svcDomainAdmin
{
    /// <summary>
    /// The user names (users, aliases, lists) and alias names of one domain of the other server,
    /// and whether it has a catch-all.
    /// </summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    public class DomainUserInfoResult
    {
        public bool Result;
        public int ResultCode;
        public string Message;
        public bool CatchAll;
        public string[] Users;
        public string[] DomainAliases;
    }
}
