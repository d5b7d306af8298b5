using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace EvbeDex.ZallaLio.RelayServer.ZallaLioServerSvc
{
    /// <summary>
    /// SOAP client of the web interface's Services/svcServerAdmin.asmx (src/RenbeRix).
    /// </summary>
    [WebServiceBinding(Name = "svcServerAdminSoap", Namespace = "http://tempuri.org/")]
    public class svcServerAdmin : SoapHttpClientProtocol
    {
        public svcServerAdmin()
        {
            Url = Properties.Settings.Default.RelayServer_ZallaLioServerSvc_svcServerAdmin;
        }

        [SoapDocumentMethod("http://tempuri.org/GetSpoolMessageCount", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public MessageCountResult GetSpoolMessageCount(string AuthUserName, string AuthPassword)
        {
            object[] results = Invoke("GetSpoolMessageCount", new object[] { AuthUserName, AuthPassword });
            return (MessageCountResult)results[0];
        }
    }
}
