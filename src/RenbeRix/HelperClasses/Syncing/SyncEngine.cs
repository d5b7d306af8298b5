/*
 * Wraps one incoming sync request: the constructor parses the request XML, detects the protocol
 * from the VerProto element and, for SyncML, builds a SyncML object that reads the header. The
 * credential, session and location properties forward to that header and fall back to empty text
 * or zero when the request is not SyncML. ValidateUser decodes the credentials and logs the user
 * in once per session. It checks that the service is enabled and appends a status or
 * failed-authentication element through AddResponse. ProcessCommands then hands the rest of the
 * request to the SyncML object, and GetSyncMLResponse exposes the response document built along
 * the way.
 */
#region

using System;
using System.Text;
using System.Xml;

using EvbeDex.Common;

using ZallaLio.Config;
using ZallaLio.Config.GlobalSettings;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;

using RenbeRix.HelperClasses.Syncing;
using RenbeRix.HelperClasses;

#endregion

namespace RenbeRix.HelperClasses.Syncing
{
    public delegate void UserSessionUpdated(string username, string status);

    public class SyncEngine
    {
        #region Properties

        /// <summary>
        /// Set by Initialize when the request XML fails to load or parse; callers can also change
        /// it through IsBroken.
        /// </summary>
        bool isBroken = false;
        bool isWbXml = false;
        /// <summary>
        /// Created on the first Initialize call and reused after that.
        /// </summary>
        XmlDocument xmlDoc = null;
        /// <summary>
        /// Holds the exception message, with a prefix, when Initialize fails to load the request.
        /// </summary>
        string errMessage = "";
        public SyncSession UserSession;
        /// <summary>
        /// Set by ValidateUser to the Base64 form of the password's UTF-8 bytes.
        /// </summary>
        public string pwdEncrypted = "";
        /// <summary>
        /// Set by ValidateUser to the part of the decoded credentials before the first colon.
        /// </summary>
        public string userName = "";
        public SyncMLDevice DeviceSettings { get { return UserSession.DeviceSettings; } }
        /// <summary>
        /// Stays empty unless the request's VerProto text contains "syncml". The property getters
        /// below test it and fall back to empty text or zero otherwise.
        /// </summary>
        private string syncProtocol = "";

        #region SyncML

        public string CredentialFormat
        {
            get
            {
                if (syncProtocol == "syncml")
                    return syncML.Header.credFormat;
                else
                    return "";
            }
        }
        public bool CloseConnection
        {
            get
            {
                return syncProtocol == "syncml" && syncML.CloseConnection;
            }
        }
        public string CredentialType
        {
            get
            {
                if (syncProtocol == "syncml")
                    return syncML.Header.credType;
                else
                    return "";
            }
        }
        public string CredentialData
        {
            get
            {
                if (syncProtocol == "syncml")
                    return syncML.Header.credData;
                else
                    return "";
            }
        }

        public string CredentialNextNonce
        {
            get
            {
                if (syncProtocol == "syncml")
                    return syncML.Header.nextNonce;
                else
                    return "";
            }
        }

        public int LastCommand
        {
            get
            {
                if (syncProtocol == "syncml")
                    return syncML.LastCommand;
                else
                    return 0;
            }
            // The setter writes straight to the SyncML object. ValidateUser's LastCommand++ reads
            // the current id through the getter and stores the next one here, so each appended
            // status gets its own command id.
            set
            {
                syncML.LastCommand = value;
            }
        }

        public string SessionID
        {
            get
            {
                if (syncProtocol == "syncml")
                    return syncML.Header.sessionID;
                else
                    return "";
            }
        }

        public string SourceLocURI
        {
            get
            {
                if (syncProtocol == "syncml")
                    return syncML.Header.sourceLocURI;
                else
                    return "";
            }
        }

        public string TargetLocURI
        {
            get
            {
                if (syncProtocol == "syncml")
                    return syncML.Header.targetLocURI;
                else
                    return "";
            }
        }

        public XmlDocument GetSyncMLResponse()
        {
            return this.syncML.Response;
        }

        public int MessageID()
        {
            return syncML.MessageID;
        }

        public int LastMessageID()
        {
            return syncML.LastMessageID;
        }
        #endregion

        #endregion Properties

        #region Constructor
        /// <summary>
        /// Parsing happens at construction. A load failure comes out as an exception after IsBroken
        /// and Errors are set. A rejected header only makes Initialize return false, and this
        /// constructor does not use that result.
        /// </summary>
        public SyncEngine(string streamXML, SyncSession UserSession, bool wbXml)
        {
            isWbXml = wbXml;
            this.UserSession = UserSession;
            Initialize(streamXML);
        }
        #endregion

        #region Commands
        /// <summary>
        /// Does nothing when the request is not SyncML.
        /// </summary>
        public void AddResponse(string parentNode, string xmlToAdd)
        {
            if (syncProtocol == "syncml")
                syncML.AddToResponse(parentNode, xmlToAdd);
        }

        public string ProcessCommands()
        {
            if (syncProtocol == "syncml")
                return this.syncML.ProcessCommands();
            else
                return "";
        }
        #endregion

        #region Accessors
        /// <summary>
        /// Method indicates if an error occurred that would prevent the engine from working.
        /// </summary>
        public bool IsBroken
        {
            get { return isBroken; }
            set { isBroken = value; }
        }

        /// <summary>
        /// Validation errors from trying to parse the XML.
        /// </summary>
        public string Errors
        {
            get { return errMessage; }
            set { errMessage = value; }
        }
        #endregion
        #region Initialize
        // Loads the XML object needed for the parsing.
        protected bool Initialize(string requestXML)
        {
            if (xmlDoc == null)
                xmlDoc = new XmlDocument();
            // Clearing the resolver stops Load from fetching external DTDs or entities that the
            // request refers to.
            xmlDoc.XmlResolver = null;
            try
            {

                using (System.IO.StringReader reader = new System.IO.StringReader(requestXML))
                {
                    xmlDoc.Load(reader);
                }
                // The comparison ignores case through ToLower. If there is no VerProto element,
                // indexing returns null, and the resulting NullReferenceException is handled by
                // the catch below.
                if (xmlDoc.GetElementsByTagName("VerProto")[0].InnerText.ToLower().Contains("syncml"))
                    syncProtocol = "syncml";

                #region WAP-overhead
                // These calls parse the XML incoming request into the respective data structures.
                switch (syncProtocol)
                {
                    case "syncml":
                        // The SyncML object is given the same loaded document and session. When
                        // its ProcessHeader rejects the document, Initialize returns false instead
                        // of true.
                        syncML = new SyncML(xmlDoc, UserSession, isWbXml);
                        if (!syncML.ProcessHeader(xmlDoc))
                            return false;
                        break;
                }
                #endregion
            }
            catch (Exception err)
            {

                // Records the failure for IsBroken and Errors, then rethrows the same exception to
                // the constructor's caller.
                isBroken = true;
                errMessage = "XML failed to load: " + err.Message;

                throw;

            }
            return true;
        }
        #endregion

        /// <summary>
        /// Stays null until Initialize sees a SyncML request, so members that read it without
        /// testing syncProtocol need a SyncML request.
        /// </summary>
        public SyncML syncML = null;

        #region User Validation
        /// <summary>
        /// Validates SyncML user.
        /// </summary>
        /// <returns></returns>
        public bool ValidateUser()
        {
            // already validated earlier in this sync process
            if (syncML.MemberData != null && syncML.MessageID > 1)
                return true;

            string pwd = "";

            // The MD5 and SHA1 formats return false without adding a status. Every other format,
            // including the empty format of a non-SyncML request, takes the Basic path.
            switch (CredentialFormat.ToLower())
            {
                case "b64": // Basic
                default:
                    // Decodes the Base64 credential data as UTF-8 text of the form user:password.
                    // Data that is not valid Base64 throws FormatException here, outside the try
                    // below.
                    string clear = UTF8Encoding.UTF8.GetString(Convert.FromBase64String(CredentialData));

                    // When decoding yields no text, the client gets a failed-authentication
                    // element with code 407 in reply to the header.
                    if (String.IsNullOrEmpty(clear))
                    {
                        AddResponse("SyncBody", SyncMlXml.GetFailedAuth(LastCommand++, MessageID(), 0, "SyncHdr", 407, "", TargetLocURI, SourceLocURI, "", ""));
                        return false;
                    }
                    // Splitting into at most two parts keeps any later colons in the password, so
                    // "u1:a:b" gives user "u1" and password "a:b". Without a colon the array has
                    // one part: userName keeps its earlier value and pwd stays empty.
                    string[] credentialParts = clear.Split(new[] { ':' }, 2);
                    if (credentialParts.Length == 2)
                    {
                        userName = credentialParts[0];
                        pwd = credentialParts[1];
                        pwdEncrypted = Convert.ToBase64String(Encoding.UTF8.GetBytes(pwd));
                    }
                    break;
                case "md5":
                    return false;
                case "sha1":
                    return false;
            }

            // Logs in only when no member data is held yet. Later messages reuse the MemberData
            // already on the SyncML object, and the clear password is kept on the session.
            if (syncML.MemberData == null || syncML.MemberData == UserData.Empty)
            {
                syncML.MemberData = RemoteWrapper.Login(userName, pwd, false);
                UserSession.Password = pwd;
            }
            try
            {
                // Any exception from these lookups or from the device fetch skips to the failure
                // path below.
                GlobalMailSettingsData GlobalSettings = RemoteWrapper.GetGlobalMailSettings(syncML.MemberData);
                DomainSettingsData Domain = RemoteWrapper.GetDomainSettings(syncML.MemberData, syncML.MemberData.Domain);

                // All three must hold: enterprise functionality, SyncML enabled in the global
                // service settings, and SyncML enabled for the user's domain.
                if (CustomMailPage.HasEnterpriseFunctionality && GlobalSettings.ServiceSettings.syncMLServiceEnabled && Domain.SyncML == true)
                {
                    // The device record is looked up by domain, user name and the header's source
                    // LocURI.
                    UserSession.DeviceSettings = RemoteWrapper.GetSyncMLDevice(syncML.MemberData, syncML.MemberData.Domain, syncML.MemberData.UserName, this.syncML.Header.sourceLocURI);
                    UserSession.Authenticated = true;

                    // Success appends a status element with code 212 for the header.
                    AddResponse("SyncBody", SyncMlXml.GetStatusXml(LastCommand++, MessageID(), 0, "SyncHdr", 212, "", TargetLocURI, SourceLocURI));
                    return true;
                }
            }
            catch
            { }

            // Reached when the service checks fail or a lookup throws. The failed-authentication
            // reply echoes the credential format and type back to the client.
            UserSession.Authenticated = false;
            AddResponse("SyncBody", SyncMlXml.GetFailedAuth(LastCommand++, MessageID(), 0, "SyncHdr", 407, "", TargetLocURI, SourceLocURI, CredentialFormat, CredentialType));
            return false;
        }

        #endregion
    }
}
