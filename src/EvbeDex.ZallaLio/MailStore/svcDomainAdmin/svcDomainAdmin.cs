using System.Web.Services;
using System.Web.Services.Protocols;

namespace EvbeDex.ZallaLio.MailStore.svcDomainAdmin
{
    /// <summary>
    /// SOAP client of another server's Services/svcDomainAdmin.asmx, for the calls the smart host
    /// caches make. Set Url before calling.
    /// </summary>
    [WebServiceBinding(Name = "svcDomainAdminSoap", Namespace = "http://tempuri.org/")]
    public class svcDomainAdmin : SoapHttpClientProtocol
    {
        [SoapDocumentMethod("http://tempuri.org/GetAllDomains", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        public DomainListResult GetAllDomains(string AuthUserName, string AuthPassword)
        {
            return (DomainListResult)Invoke("GetAllDomains", new object[] { AuthUserName, AuthPassword })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/GetAllDomainAliases", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        public DomainAliasInfoResult GetAllDomainAliases(string AuthUserName, string AuthPassword)
        {
            return (DomainAliasInfoResult)Invoke("GetAllDomainAliases", new object[] { AuthUserName, AuthPassword })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/GetDomainUsers", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/")]
        public DomainUserInfoResult GetDomainUsers(string AuthUserName, string AuthPassword, string DomainName)
        {
            return (DomainUserInfoResult)Invoke("GetDomainUsers", new object[] { AuthUserName, AuthPassword, DomainName })[0];
        }
    }
}
