/*
 * Serves a SyncML endpoint as an ASP.NET page, accepting sync requests in plain XML or binary
 * WBXML and answering in the same encoding. Sync sessions live in a static dictionary shared by
 * all requests, keyed by a session ID from the query string, and are dropped after 15 idle
 * minutes. All the work happens in OnPreInit: check the content type, decode the body to XML, log
 * it, hand it with the session to a SyncEngine, authenticate if needed, process commands and write
 * the response. Device settings held by the session are stored back after each request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.IO;
using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.Common.ExtensionMethods;
using RenbeRix.HelperClasses.Syncing;
using RenbeRix.HelperClasses;
using System.Xml;
using System.Text;

namespace RenbeRix.Sync
{
    public class Default : System.Web.UI.Page
    {
        /// <summary>
        /// Static, so it is shared by every request in the application domain; reads and writes go
        /// through lockObj.
        /// </summary>
        private static Dictionary<string, SyncSession> syncSessions = new Dictionary<string, SyncSession>();
        private static object lockObj = new object();

        private string _sessionID;
        public string SessionID
        {
            get {
                if(_sessionID == null)
                {
                    // A client that repeats the sessionID query value on each request reaches the
                    // same SyncSession.
                    _sessionID = Request.QueryString["sessionID"];
                }
                if(_sessionID == null)
                {
                    // With no query value a fresh 32-digit GUID is used, so the request gets a new
                    // session that later requests can only reach by sending this ID.
                    _sessionID = Guid.NewGuid().ToString("n");
                }
                return _sessionID;
            }
        }
        public SyncSession UserSession
        {
            get {
                // Lookup, creation and expiry all run inside this using block so concurrent
                // requests cannot corrupt the dictionary.
                using(lockObj.FullLock())
                {
                    SyncSession session;
                    if(syncSessions.ContainsKey(SessionID))
                    {
                        session = syncSessions[SessionID];
                    }
                    else
                    {
                        session = new SyncSession();
                        session.SessionID = SessionID;
                        syncSessions[SessionID] = session;
                    }
                    // Stamped before the sweep so the session being returned is never expired by
                    // it. Example: a session last touched at 10:00 is removed by any access after
                    // 10:15.
                    session.LastAccessed = DateTime.UtcNow;

                    // clean up any sessions old enough to clean up
                    List<SyncSession> sessions = new List<SyncSession>(syncSessions.Values);
                    // Iterates a copy of the values because removing entries from a dictionary
                    // while enumerating it throws.
                    foreach(SyncSession s in sessions)
                    {
                        if(s.LastAccessed.AddMinutes(15) < DateTime.UtcNow)
                        {
                            syncSessions.Remove(s.SessionID);
                        }
                    }

                    return session;
                }
            }
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Without enterprise functionality the page returns before doing any sync work.
            if (!CustomMailPage.HasEnterpriseFunctionality)
                return;

            SyncEngine clientAgent = null;
            try
            {
                RenbeRix.HelperClasses.RemoteWrapper.AddSyncMLLog(UserData.Empty, this.SessionID, null, "Received request from " + Request.UserHostAddress, 100);
                if (!ValidBind(System.Web.HttpContext.Current.Request))
                {
                    RenbeRix.HelperClasses.RemoteWrapper.AddSyncMLLog(UserData.Empty, this.SessionID, null, "Request is in unsupported format: " + Request.ContentType, 100);
                    Response.Write("Unsupported protocol.");
                    return;
                }

                string xml = GetXmlFromRequest();
                XmlDocument docXml = new XmlDocument();
                // With no resolver the parser fetches no external DTDs or entities.
                docXml.XmlResolver = null;
                using (StringReader sr = new StringReader(xml))
                {
                    docXml.Load(sr);
                }
                StringWriter sw = new StringWriter();
                docXml.Save(sw);
                // The loaded and re-saved copy only feeds the log; the engine below is given the
                // original xml string.
                RenbeRix.HelperClasses.RemoteWrapper.AddSyncMLLog(UserData.Empty, this.SessionID, null, "Request is: \r\n" + sw.ToString(), -1000);

                bool wbxml = Request.ContentType == "application/vnd.syncml+wbxml";
                clientAgent = new SyncEngine(xml, UserSession, wbxml);

                // if it's broken then finish the sync, since the client doesn't know how
                if (clientAgent.IsBroken)
                {
                    string response = clientAgent.GetSyncMLResponse().OuterXml;

                    HttpContext context = System.Web.HttpContext.Current;
                    context.Response.ClearContent();
                    context.Response.Clear();
                    context.Response.Write(response);
                }
                else
                {

                    //Attempt to validate the user.
                    if (!UserSession.Authenticated)
                        clientAgent.ValidateUser();

                    clientAgent.ProcessCommands();
                    Respond(clientAgent);
                }

            }
            catch (Exception error)
            {
                // Exceptions are logged and swallowed, so the client receives whatever was written
                // before the failure.
                RenbeRix.HelperClasses.RemoteWrapper.AddSyncMLLog(UserData.Empty, this.SessionID, null, "Exception: " + error.ToString(), 1000);
            }
            finally
            {
                // Runs on success and failure alike, but only when an engine exists, the session
                // holds device settings and a real member was identified.
                if (clientAgent != null && this.UserSession.DeviceSettings != null && clientAgent.syncML.MemberData != null && clientAgent.syncML.MemberData != UserData.Empty)
                    RenbeRix.HelperClasses.RemoteWrapper.SetSyncMLDevice(clientAgent.syncML.MemberData, clientAgent.syncML.MemberData.Domain, clientAgent.syncML.MemberData.UserName, this.UserSession.DeviceSettings.DeviceID, this.UserSession.DeviceSettings);
            }
        }

        private void Respond(SyncEngine clientAgent)
        {
            // The self-closing Final element is rewritten without the space before it is sent.
            string response = clientAgent.GetSyncMLResponse().OuterXml.Replace("<Final />", "<Final/>");

            XmlDocument docXml = new XmlDocument();
            // Parsing and saving here only produces the logged copy; the unmodified response
            // string is what gets sent.
            docXml.LoadXml(response);
            using (StringWriter sw = new StringWriter())
            {
                docXml.Save(sw);
                RenbeRix.HelperClasses.RemoteWrapper.AddSyncMLLog(UserData.Empty, this.SessionID, null, "Sent response to " + Request.UserHostAddress, 100);
                RenbeRix.HelperClasses.RemoteWrapper.AddSyncMLLog(UserData.Empty, this.SessionID, this.UserSession.DeviceSettings, "Response is: \r\n" + sw.ToString(), -1000);
            }

            HttpContext context = System.Web.HttpContext.Current;
            context.Response.Clear();
            context.Response.ClearContent();
            // An empty Charset keeps ASP.NET from adding a charset parameter to the Content-Type
            // header.
            context.Response.Charset = "";

            // The reply uses the request's encoding; any other content type writes nothing, though
            // ValidBind has already rejected those.
            switch (Request.ContentType)
            {
                case "application/vnd.syncml+xml":
                    context.Response.AppendHeader("Content-Type", "application/vnd.syncml+xml");
                    // Prepends a UTF-8 declaration to the text.
                    string syncML = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>" + response;

                    context.Response.Write(syncML);
                    break;
                case "application/vnd.syncml+wbxml":
                    context.Response.AppendHeader("Content-Type", "application/vnd.syncml+wbxml");
                    SyncMLWbXmlWriter writer = new SyncMLWbXmlWriter(SyncMLWbXmlTokens.Get());
                    // Encodes the XML text to WBXML bytes using the shared SyncML token table.
                    byte[] bytes = writer.Translate(ref response);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    break;
            }
        }

        private string GetXmlFromRequest()
        {
            // The content type chooses the decoding; the variable then holds the body text in the
            // XML case.
            string responseXml = Request.ContentType;
            switch (responseXml)
            {
                case "application/vnd.syncml+xml":
                    using (StreamReader sr = new StreamReader(Request.InputStream))
                    {
                        responseXml = sr.ReadToEnd();
                    }
                    break;
                case "application/vnd.syncml+wbxml":
                    //parse the wbxml into a normal xml string
                    byte[] bytes = new byte[Request.InputStream.Length];
                    Request.InputStream.Read(bytes, 0, (int)Request.InputStream.Length);
                    SyncMLWbXmlParser parser = new SyncMLWbXmlParser(SyncMLWbXmlTokens.Get());
                    // Decodes WBXML into an XML string with the same token table used for encoding
                    // responses.
                    return parser.Translate(bytes);
                default:
                    // Unreachable from OnPreInit, which calls this only after ValidBind has
                    // accepted the content type.
                    return "";
            }
            return responseXml;
        }

        /// <summary>
        /// Determines whether [request is valid].
        /// </summary>
        /// <param name="req">The req.</param>
        /// <returns></returns>
        private bool ValidBind(HttpRequest req)
        {
            // An exact string match, so a content type carrying parameters such as a charset is
            // rejected.
            switch (req.ContentType)
            {
                case "application/vnd.syncml+xml":
                    return true;
                case "application/vnd.syncml+wbxml":
                    return true;
                default:
                    return false;
            }
        }
    }
}
