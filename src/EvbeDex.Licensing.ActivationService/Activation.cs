namespace EvbeDex.Licensing.ActivationService {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ActivationSoap", Namespace="http://billing.evbedex.com/Services/Activation.asmx/")]
    public class Activation : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <summary>
        /// Points at a local development host; callers aimed at another server must set Url after
        /// construction, since every call below goes to this address.
        /// </summary>
        public Activation() {
            this.Url = "http://localhost/BillingWebsite/Services/Activation.asmx";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://billing.evbedex.com/Services/Activation.asmx/Activate", RequestNamespace="http://billing.evbedex.com/Services/Activation.asmx/", ResponseNamespace="http://billing.evbedex.com/Services/Activation.asmx/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Activate(string[] arrStr) {
            // The method name passed here must match the SOAP action attribute's operation, and
            // the argument array order must match the wrapped request element.
            object[] results = this.Invoke("Activate", new object[] {
                        arrStr});
            // The single return value arrives as results[0]; a SOAP fault throws before this cast.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginActivate(string[] arrStr, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Activate", new object[] {
                        arrStr}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndActivate(System.IAsyncResult asyncResult) {
            // Must receive the IAsyncResult returned by BeginActivate for the same instance.
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
    }
}
