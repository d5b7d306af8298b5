/*
 * Answers autodiscover requests asynchronously and builds the XML that tells mail clients where to
 * connect. AutoDiscoverHandler creates one AutoDiscoverRequest per call, and that object queues
 * StartAsyncTask on the thread pool. The task reads the posted XML, picks a mobile or desktop
 * reply by whether AcceptableResponseSchema mentions mobilesync, and fills AutoDiscoverMobile or
 * AutoDiscoverDesktop from global mail settings, port bindings and domain settings fetched through
 * RemoteWrapper. The task then writes either the serialized reply or a plain-text error, sets
 * _completed and invokes the callback. The remaining classes are XmlSerializer shapes whose
 * Specified properties decide which elements appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Threading;
using System.IO;
using System.Xml.Linq;

using ZallaLio.Config.Bindings;
using RenbeRix.HelperClasses;
using System.Xml.Serialization;

namespace EvbeDex.AutoDiscover
{
    /// <summary>
    /// Handler for grabbing the request and outputting xml
    /// </summary>
    class AutoDiscoverHandler : IHttpAsyncHandler
    {
        #region Public Methods

        /// <summary>
        /// Returns false, so each request gets its own handler instance.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }

        public AutoDiscoverHandler()
        {
        }

        /// <summary>
        /// Returns at once with the request object as the IAsyncResult; the response is produced
        /// later on a pool thread, and the host learns of completion through cb.
        /// </summary>
        public IAsyncResult BeginProcessRequest(HttpContext context,
            AsyncCallback cb, Object extraData)
        {


            // Initialize the custom IAsyncResult object.
            AutoDiscoverRequest ar = new AutoDiscoverRequest(cb, context, extraData);

            ar.StartAsyncWork();
            return ar;
        }

        /// <summary>
        /// There is nothing to collect here, because the worker writes the response before it
        /// invokes the callback.
        /// </summary>
        public void EndProcessRequest(IAsyncResult result)
        {
            return;
        }

        public void ProcessRequest(HttpContext context)
        {
            // You must host an asynchronous handler to
            // serve client request.
            throw new InvalidOperationException();
        }

        #endregion
    }

    /// <summary>
    /// Custom IAsyncResult object for the outputting of an AutoDiscover call
    /// </summary>
    class AutoDiscoverRequest : IAsyncResult
    {
        #region Private Fields

        /// <summary>
        /// The request context captured at begin time; the pool thread writes the response through
        /// it.
        /// </summary>
        private HttpContext _context;

        /// <summary>
        /// Reported through IAsyncResult.IsCompleted and set just before the callback fires.
        /// </summary>
        private bool _completed;

        private Object _state;

        /// <summary>
        /// The host callback, invoked after the response body has been written, on success or on
        /// error.
        /// </summary>
        private System.AsyncCallback _callback;

        /// <summary>
        /// Holds the trimmed AcceptableResponseSchema text from the request.
        /// </summary>
        private string acceptedResponse = "";
        /// <summary>
        /// Stays empty when the request names no address; LoginName is set on a protocol entry only
        /// when this is non-empty.
        /// </summary>
        private string emailAddress = "";

        #endregion

        #region Public Methods

        public AutoDiscoverRequest(AsyncCallback callback, HttpContext context, Object state)
        {
            _callback = callback;
            _context = context;
            _state = state;
            _completed = false;
        }

        /// <summary>
        /// Queues the work and returns, which is why CompletedSynchronously is false.
        /// </summary>
        public void StartAsyncWork()
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(StartAsyncTask), null);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Parses the request, builds the reply and completes the request; any exception along the
        /// way ends in InvalidRequest instead.
        /// </summary>
        private void StartAsyncTask(Object workItemState)
        {
            {
                try
                {
                    // The whole request body is read into a string so it can be both parsed and
                    // logged.
                    StreamReader sr = new StreamReader(_context.Request.InputStream);

                    String x = sr.ReadToEnd();

                    XDocument xdoc;
                    // A DTD in the request makes the reader throw, which lands in the catch and
                    // produces the invalid-request reply. No external resolver is used, and
                    // whitespace nodes are dropped.
                    using (var reader = System.Xml.XmlReader.Create(new StringReader(x), new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Prohibit, XmlResolver = null, IgnoreWhitespace = true }))
                    {
                        xdoc = XDocument.Load(reader);
                    }

                    // Elements are matched by local name only, so any namespace is accepted, and
                    // only the first match anywhere in the document is used.
                    XElement acceptedResponseNode = (from elem in xdoc.Descendants()
                                                     where elem.Name.LocalName.EqualsInvariant("AcceptableResponseSchema")
                                                     select elem).FirstOrDefault();

                    XElement emailAddressNode = (from elem in xdoc.Descendants()
                                                 where elem.Name.LocalName.EqualsInvariant("EMailAddress")
                                                 select elem).FirstOrDefault();

                    // A request without AcceptableResponseSchema is rejected; a missing
                    // EMailAddress is allowed and only leaves the user unset.
                    if (acceptedResponseNode == null)
                    {
                        InvalidRequest();
                        return;
                    }

                    // The raw request text is appended to the request's log entry, and the reply
                    // is appended later as well.
                    _context.Response.AppendToLog(x);

                    acceptedResponse = acceptedResponseNode.Value.Trim();

                    // Every remote call below uses this one session, built from
                    // RemoteWrapper.bypassStr.
                    var webSession = new global::ZallaLio.RemoteInterface.DataClasses.UserData { sessionStr = RemoteWrapper.bypassStr };

                    var globalSettings = RemoteWrapper.GetGlobalMailSettings(webSession);

                    String response = "";

                    // Any schema string containing mobilesync selects the mobile reply; everything
                    // else gets the desktop reply.
                    bool mobile = acceptedResponse.ContainsInvariant("mobilesync");

                    // The request's own host name is used whenever a configured host setting is
                    // empty.
                    String host = _context.Request.Url.Host;

                    _context.Response.AddHeader("Content-Type", "application/xml");

                    // User stays null when there is no address; in the desktop reply this null
                    // replaces the default object, and the User element is left out of the XML.
                    UserResponse user = null;
                    if (emailAddressNode != null && !String.IsNullOrEmpty(emailAddressNode.Value))
                    {
                        emailAddress = emailAddressNode.Value;
                        user = new UserResponse();
                        user.EMailAddress = emailAddressNode.Value;
                        user.DisplayName = emailAddressNode.Value;
                        // The display name starts as the address itself and is replaced only if
                        // the settings lookup succeeds; lookup failures are ignored.
                        try
                        {
                            user.DisplayName = RemoteWrapper.GetUsersMailSettings(webSession, emailAddressNode.Value).UserContactInfo.DisplayAs;
                        }
                        catch { }
                    }

                    if (mobile)
                    {
                        var roThing = new AutoDiscoverMobile();

                        // The URL is https, then ActivesyncHost or the request host when that
                        // setting is empty, then a fixed server path; Name and Url both get this
                        // same value.
                        var url = "https://" + (String.IsNullOrEmpty(globalSettings.AutodiscoverSettings.ActivesyncHost) ? host : globalSettings.AutodiscoverSettings.ActivesyncHost) + "/Microsoft-Server-ActiveSync";

                        roThing.Response.User = user;
                        roThing.Response.Action.Settings.Server.Name = url;
                        roThing.Response.Action.Settings.Server.Url = url;

                        response = roThing.SerializeToXml();
                    }
                    else
                    {
                        // The port bindings supply IMAP, SMTP and POP details when no port is
                        // configured explicitly.
                        var bindings = RemoteWrapper.GetBindingInfo(webSession);

                        var outlook = new AutoDiscoverDesktop();
                        outlook.Response.Account.AccountType = AccountType.email;
                        outlook.Response.Account.Action = ActionType.settings;
                        outlook.Response.User = user;

                        // EWS stays enabled unless the domain lookup says otherwise. For user@host
                        // the domain is host. An address without @ throws inside the try, which
                        // leaves domain null and EWS enabled.
                        bool ewsEnabled = true;
                        string domain = null;
                        if (emailAddressNode != null && !String.IsNullOrEmpty(emailAddressNode.Value))
                        {
                            try
                            {
                                domain = emailAddressNode.Value.Split('@')[1];
                                ewsEnabled = RemoteWrapper.GetDomainSettings(webSession, domain).enableEWS;
                            }
                            catch { }
                        }
                        // The EWS entries are added only when both the license flag and the domain
                        // setting allow them.
                        if (LicensingHelper.Details.IsExchangeWebServicesEnabled)
                        {
                            if (ewsEnabled)
                            {
                                // One URL, built from EWSHost or the request host, is used for the
                                // EWS, AS and OOF URLs of both entries below.
                                var ewsUrl = "https://" + (String.IsNullOrEmpty(globalSettings.AutodiscoverSettings.EWSHost) ? host : globalSettings.AutodiscoverSettings.EWSHost) + "/ews/exchange.asmx";
                                Protocol ewsProtocol = new Protocol();
                                ewsProtocol.Type = ProtocolType.EXPR;
                                // Nulling Server, SSL, AuthRequired and SPA drops those elements
                                // from this entry, including the on and off defaults that Protocol
                                // would otherwise emit.
                                ewsProtocol.Server = null;
                                ewsProtocol.EwsUrl = ewsUrl;
                                ewsProtocol.ASUrl = ewsUrl;
                                ewsProtocol.OOFUrl = ewsUrl;

                                if (!String.IsNullOrEmpty(domain))
                                {
                                    ewsProtocol.DomainName = domain;
                                    ewsProtocol.DomainRequired = "on";
                                }

                                if (!String.IsNullOrEmpty(emailAddress))
                                    ewsProtocol.LoginName = emailAddress;

                                ewsProtocol.SSL = null;
                                ewsProtocol.AuthRequired = null;
                                ewsProtocol.SPA = null;
                                outlook.Response.Account.protocols.Add(ewsProtocol);

                                // A second entry, of type EXCH, repeats the EXPR settings.
                                Protocol exchProtocol = new Protocol();
                                exchProtocol.Type = ProtocolType.EXCH;

                                if (!String.IsNullOrEmpty(emailAddress))
                                    exchProtocol.LoginName = emailAddress;

                                if (!String.IsNullOrEmpty(domain))
                                {
                                    exchProtocol.DomainName = domain;
                                    exchProtocol.DomainRequired = "on";
                                }
                                exchProtocol.Server = null;
                                exchProtocol.EwsUrl = ewsUrl;
                                exchProtocol.ASUrl = ewsUrl;
                                exchProtocol.OOFUrl = ewsUrl;
                                exchProtocol.SSL = null;
                                exchProtocol.AuthRequired = null;
                                exchProtocol.SPA = null;
                                outlook.Response.Account.protocols.Add(exchProtocol);
                            }
                        }
                        // IMAP, SMTP and POP follow one pattern. A numeric port setting takes that
                        // port, the configured host or else the request host, and the configured
                        // SSL flag.
                        Protocol imapProtocol = new Protocol();
                        imapProtocol.Type = ProtocolType.IMAP;

                        // Shared out parameter for the three port parses below; each TryParse
                        // overwrites it.
                        int intTest = 0;

                        if (!String.IsNullOrEmpty(emailAddress))
                            imapProtocol.LoginName = emailAddress;

                        // An empty port setting takes the first IMAP binding with the request host
                        // and that binding's SSL flag. With no such binding, or with a non-numeric
                        // setting, Port and Server stay unset and only the defaults of SSL on,
                        // AuthRequired on and SPA off remain.
                        if (String.IsNullOrEmpty(globalSettings.AutodiscoverSettings.IMAPPort))
                        {
                            var ipbp = (from p in bindings.BindingPorts where p.Type == IPBindingType.IMAP select p).FirstOrDefault();
                            if (ipbp != null)
                            {
                                imapProtocol.Port = ipbp.Port;
                                imapProtocol.SSL = ipbp.IsSSL ? "on" : "off";
                                imapProtocol.Server = host;
                            }
                        }
                        else if (Int32.TryParse(globalSettings.AutodiscoverSettings.IMAPPort, out intTest))
                        {
                            imapProtocol.Port = intTest;
                            imapProtocol.Server = String.IsNullOrEmpty(globalSettings.AutodiscoverSettings.IMAPHost) ? host : globalSettings.AutodiscoverSettings.IMAPHost;
                            imapProtocol.SSL = globalSettings.AutodiscoverSettings.IMAPSSL ? "on" : "off";
                        }

                        if (!String.IsNullOrEmpty(domain))
                        {
                            imapProtocol.DomainName = domain;
                            imapProtocol.DomainRequired = "on";
                        }
                        outlook.Response.Account.protocols.Add(imapProtocol);

                        Protocol smtpProtocol = new Protocol();
                        smtpProtocol.Type = ProtocolType.SMTP;

                        if (!String.IsNullOrEmpty(emailAddress))
                            smtpProtocol.LoginName = emailAddress;

                        // SMTP follows the same port rules as IMAP, using the SMTP binding and the
                        // SMTP settings.
                        if (String.IsNullOrEmpty(globalSettings.AutodiscoverSettings.SMTPPort))
                        {
                            var ipbp = (from p in bindings.BindingPorts where p.Type == IPBindingType.SMTP select p).FirstOrDefault();
                            if (ipbp != null)
                            {
                                smtpProtocol.Port = ipbp.Port;
                                smtpProtocol.SSL = ipbp.IsSSL ? "on" : "off";
                                smtpProtocol.Server = host;
                            }
                        }
                        else if (Int32.TryParse(globalSettings.AutodiscoverSettings.SMTPPort, out intTest))
                        {
                            smtpProtocol.Port = intTest;
                            smtpProtocol.Server = String.IsNullOrEmpty(globalSettings.AutodiscoverSettings.SMTPHost) ? host : globalSettings.AutodiscoverSettings.SMTPHost;
                            smtpProtocol.SSL = globalSettings.AutodiscoverSettings.SMTPSSL ? "on" : "off";
                        }

                        if (!String.IsNullOrEmpty(domain))
                        {
                            smtpProtocol.DomainName = domain;
                            smtpProtocol.DomainRequired = "on";
                        }
                        outlook.Response.Account.protocols.Add(smtpProtocol);

                        Protocol popProtocol = new Protocol();
                        popProtocol.Type = ProtocolType.POP;

                        if (!String.IsNullOrEmpty(emailAddress))
                            popProtocol.LoginName = emailAddress;

                        // POP follows the same port rules, using the POP binding and the POP
                        // settings.
                        if (String.IsNullOrEmpty(globalSettings.AutodiscoverSettings.POPPort))
                        {
                            var ipbp = (from p in bindings.BindingPorts where p.Type == IPBindingType.POP select p).FirstOrDefault();
                            if (ipbp != null)
                            {
                                popProtocol.Port = ipbp.Port;
                                popProtocol.SSL = ipbp.IsSSL ? "on" : "off";
                                popProtocol.Server = host;
                            }
                        }
                        else if (Int32.TryParse(globalSettings.AutodiscoverSettings.POPPort, out intTest))
                        {
                            popProtocol.Port = intTest;
                            popProtocol.Server = String.IsNullOrEmpty(globalSettings.AutodiscoverSettings.POPHost) ? host : globalSettings.AutodiscoverSettings.POPHost;
                            popProtocol.SSL = globalSettings.AutodiscoverSettings.POPSSL ? "on" : "off";
                        }

                        if (!String.IsNullOrEmpty(domain))
                        {
                            popProtocol.DomainName = domain;
                            popProtocol.DomainRequired = "on";
                        }
                        outlook.Response.Account.protocols.Add(popProtocol);

                        // Entries serialize in the order they were added: EXPR and EXCH when
                        // enabled, then IMAP, SMTP and POP.
                        response = outlook.SerializeToXml();
                    }
                    // The reply is logged and written before completion is signalled, so the body
                    // is in place when the callback runs.
                    _context.Response.AppendToLog(response);
                    _context.Response.Write(response);
                    // _completed is set before the callback, so IsCompleted already reads true
                    // inside it.
                    _completed = true;
                    _callback(this);
                }
                catch
                {
                    InvalidRequest();
                }
            }
        }

        /// <summary>
        /// Writes a plain-text error body and completes the request in the same way as a successful
        /// reply.
        /// </summary>
        private void InvalidRequest()
        {
            _context.Response.AddHeader("Content-Type", "text/plain");
            _context.Response.Write("Invalid XML Request");
            _completed = true;
            _callback(this);
        }

        #endregion

        #region Public Properties

        bool IAsyncResult.IsCompleted
        {
            get { return _completed; }
        }

        /// <summary>
        /// No wait handle is offered; completion is signalled only through the callback.
        /// </summary>
        WaitHandle IAsyncResult.AsyncWaitHandle
        {
            get { return null; }
        }

        Object IAsyncResult.AsyncState
        {
            get { return _state; }
        }

        /// <summary>
        /// The work runs on a pool thread, not inline in BeginProcessRequest.
        /// </summary>
        bool IAsyncResult.CompletedSynchronously
        {
            get { return false; }
        }

        #endregion
        private static object fileLockObj = new object();
    }

    /// <summary>
    /// Root of the mobile reply, serialized as an Autodiscover element.
    /// </summary>
    [XmlRoot("Autodiscover")]
    public class AutoDiscoverMobile
    {
        public string SerializeToXml()
        {
            // Make namespaces blank for no prefix
            var ns = new XmlSerializerNamespaces();
            // The empty prefix is mapped to the response schema namespace, which makes it the
            // default namespace so elements are written without prefixes.
            ns.Add("", "");
            ns.Add(string.Empty, "http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006");

            StringBuilder sb = new StringBuilder();
            XmlSerializer x = new XmlSerializer(typeof(AutoDiscoverMobile), "http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006");
            // The output has no XML declaration and is returned as a string.
            using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(sb, new System.Xml.XmlWriterSettings { OmitXmlDeclaration = true, Encoding = Encoding.UTF8 }))
            {
                x.Serialize(writer, this, ns);
            }

            return sb.ToString();
        }

        /// <summary>
        /// The Response element carries its own mobile-sync namespace, distinct from the root's
        /// namespace.
        /// </summary>
        [XmlElement("Response", Namespace = "http://schemas.microsoft.com/exchange/autodiscover/mobilesync/responseschema/2006")]
        public ResponseMobile Response = new ResponseMobile();
    }

    public class ResponseMobile
    {
        public UserResponse User;
        /// <summary>
        /// Culture is always serialized and defaults to en:us.
        /// </summary>
        public string Culture = "en:us";
        public Action Action = new Action();
    }

    public class CultureClass
    {
        public string Culture = "en:en";
    }

    public class Action
    {
        public Settings Settings = new Settings();
    }

    public class Settings
    {
        public Server Server = new Server();
    }

    /// <summary>
    /// The innermost mobile element, reached as Response.Action.Settings.Server. Type defaults to
    /// MobileSync, and the handler sets Url and Name to the same URL.
    /// </summary>
    public class Server
    {
        public string Url;
        public string Name;
        public AccountType Type = AccountType.MobileSync;
    }

    /// <summary>
    /// Root of the desktop reply, with the same root element and default namespace as the mobile
    /// reply.
    /// </summary>
    [XmlRoot("Autodiscover")]
    public class AutoDiscoverDesktop
    {
        public string SerializeToXml()
        {
            // Make namespaces blank for no prefix
            var ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            ns.Add(string.Empty, "http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006");

            StringBuilder sb = new StringBuilder();
            XmlSerializer x = new XmlSerializer(typeof(AutoDiscoverDesktop), "http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006");
            // A writer over a StringBuilder would declare utf-16, so the declaration is omitted
            // here and a utf-8 declaration is prepended to the indented result.
            using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(sb, new System.Xml.XmlWriterSettings { OmitXmlDeclaration = true, Encoding = Encoding.UTF8, Indent = true }))
            {
                x.Serialize(writer, this, ns);
            }

            return @"<?xml version=""1.0"" encoding=""utf-8""?>" + sb.ToString();
        }

        /// <summary>
        /// The desktop Response element uses its own namespace, different from the mobile one.
        /// </summary>
        [XmlElement("Response", Namespace = "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a")]
        public ResponseDesktop Response = new ResponseDesktop();
    }

    public class ResponseDesktop
    {
        /// <summary>
        /// Created by default, but the handler overwrites it with its own UserResponse or with
        /// null.
        /// </summary>
        public UserResponse User = new UserResponse();

        public Account Account = new Account();
    }

    /// <summary>
    /// Serialized user details. Each XxxSpecified property hides its element while the value is
    /// null or empty, whereas DisplayName is always written.
    /// </summary>
    public class UserResponse
    {
        public string DisplayName = "";
        public string LegacyDN;
        [XmlIgnore]
        public bool LegacyDNSpecified
        {
            get { return !String.IsNullOrEmpty(LegacyDN); }
        }

        public string AutoDiscoverSMTPAddress;
        [XmlIgnore]
        public bool AutoDiscoverSMTPAddressSpecified
        {
            get { return !String.IsNullOrEmpty(AutoDiscoverSMTPAddress); }
        }

        public string DeploymentId;
        [XmlIgnore]
        public bool DeploymentIdSpecified
        {
            get { return !String.IsNullOrEmpty(DeploymentId); }
        }


        public string DefaultABView;
        [XmlIgnore]
        public bool DefaultABViewSpecified
        {
            get { return !String.IsNullOrEmpty(DefaultABView); }
        }

        public string EMailAddress;
        [XmlIgnore]
        public bool EMailAddressSpecified
        {
            get { return !String.IsNullOrEmpty(EMailAddress); }
        }
    }

    /// <summary>
    /// Each item in protocols becomes a Protocol element directly under Account, with no wrapping
    /// list element.
    /// </summary>
    public class Account
    {
        public AccountType AccountType;
        public ActionType Action = ActionType.settings;
        [XmlElement("Protocol", typeof(Protocol))]
        public List<Protocol> protocols = new List<Protocol>();

    }

    /// <summary>
    /// One protocol entry in the desktop reply. XmlSerializer writes an element only when its
    /// Specified property is true, so setting SSL, AuthRequired or SPA to null removes an element
    /// that their on, on and off defaults would otherwise produce. Port appears only when it has a
    /// value.
    /// </summary>
    public class Protocol
    {
        public ProtocolType Type;
        public string Server;
        public string SSL = "on";
        [XmlIgnore]
        public bool SSLSpecified
        {
            get { return (SSL != null); }
        }
        public string DomainName;
        [XmlIgnore]
        public bool DomainNameSpecified
        {
            get { return (DomainName != null); }
        }
        public string DomainRequired;
        [XmlIgnore]
        public bool DomainRequiredSpecified
        {
            get { return (DomainRequired != null); }
        }
        public string LoginName;
        [XmlIgnore]
        public bool LoginNameSpecified
        {
            get { return (LoginName != null); }
        }
        public string AuthRequired = "on";
        [XmlIgnore]
        public bool AuthRequiredSpecified
        {
            get { return (AuthRequired != null); }
        }
        public int? Port;
        [XmlIgnore]
        public bool PortSpecified
        {
            get { return Port.HasValue; }
        }
        public string SPA = "off";
        [XmlIgnore]
        public bool SPASpecified
        {
            get { return (SPA != null); }
        }
        public string ASUrl;
        [XmlIgnore]
        public bool ASUrlSpecified
        {
            get { return (ASUrl != null); }
        }
        public string AuthPackage;
        [XmlIgnore]
        public bool AuthPackageSpecified
        {
            get { return (AuthPackage != null); }
        }
        public string EwsUrl;
        [XmlIgnore]
        public bool EwsUrlSpecified
        {
            get { return (EwsUrl != null); }
        }
        public string OOFUrl;
        [XmlIgnore]
        public bool OOFUrlSpecified
        {
            get { return (OOFUrl != null); }
        }
        public string UMUrl;
        [XmlIgnore]
        public bool UMUrlSpecified
        {
            get { return (UMUrl != null); }
        }
        public string SharingUrl;
        [XmlIgnore]
        public bool SharingUrlSpecified
        {
            get { return (SharingUrl != null); }
        }
        public string ServerVersion;
        [XmlIgnore]
        public bool ServerVersionSpecified
        {
            get { return (ServerVersion != null); }
        }
    }
}
