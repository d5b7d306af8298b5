using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Xml;
using EvbeDex.ActiveSync.Storage;
using RenbeRix.HelperClasses.WebDAV.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;
using RemoteWrapper = RenbeRix.HelperClasses.RemoteWrapper;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// Runs one ActiveSync request for the protocol version it speaks: reads the request (the
    /// query string, the WBXML or MIME body), builds and executes its command, and writes the
    /// reply as WBXML. The subclasses (VersionHandler2_5 to VersionHandler14_0) differ in how
    /// the request names its parameters and how bodies and attachments are written.
    /// </summary>
    public abstract class VersionHandlerBase
    {
        #region Fields

        public HttpContext Context;
        public UserData User;
        public ActiveSyncDevice Device;
        public CommandBase Command;
        public WbXmlParser Parser;
        public WbXmlWriter Writer;

        /// <summary>
        /// Whether the request body was WBXML (otherwise it is a MIME message, or empty).
        /// </summary>
        public bool isWBXML;

        private string requestXml = "";
        private string requestMime = "";
        private string responseText = "";
        private DeviceInfo deviceInfo;
        private UserMailSettingsData userSettings;
        private DomainSettingsData domainSettings;

        #endregion

        #region Factory

        public static VersionHandlerBase HandlerFactory(ProtocolVersion version, HttpContext context)
        {
            VersionHandlerBase handler;
            switch (version)
            {
                case ProtocolVersion.Version14:
                    handler = new VersionHandler14_0();
                    break;
                case ProtocolVersion.Version12_1:
                    handler = new VersionHandler12_1();
                    break;
                case ProtocolVersion.Version12:
                    handler = new VersionHandler12_0();
                    break;
                default:
                    handler = new VersionHandler2_5();
                    break;
            }
            handler.Context = context;
            return handler;
        }

        #endregion

        #region Request parameters

        public abstract ProtocolVersion GetVersion();

        public virtual string GetErrorMessage()
        {
            return string.Empty;
        }

        public DeviceInfo DeviceInfo
        {
            get { return deviceInfo ?? (deviceInfo = GetDeviceInfo()); }
        }

        protected virtual DeviceInfo GetDeviceInfo()
        {
            return new DeviceInfo { DeviceID = Context.Request.QueryString["DeviceId"] ?? "", DeviceType = Context.Request.QueryString["DeviceType"] ?? "" };
        }

        protected virtual SyncCommand GetSyncCommand()
        {
            string cmd = Context.Request.QueryString["Cmd"];
            if (cmd.EqualsInvariant("MeetingResponse"))
                return SyncCommand.MeetingRespond;
            SyncCommand command;
            if (cmd.HasValue() && Enum.TryParse(cmd, true, out command))
                return command;
            return SyncCommand.Unknown;
        }

        public virtual bool AcceptMultipartChunking
        {
            get { return Context.Request.Headers["MS-ASAcceptMultiPart"].EqualsInvariant("T"); }
        }

        public virtual bool SaveInSent
        {
            get { return Context.Request.QueryString["SaveInSent"].EqualsInvariant("T"); }
        }

        public virtual string ItemId
        {
            get { return Context.Request.QueryString["ItemId"] ?? "-1"; }
        }

        public virtual string CollectionId
        {
            get { return Context.Request.QueryString["CollectionId"] ?? "0"; }
        }

        public virtual string AttachmentName
        {
            get { return Context.Request.QueryString["AttachmentName"] ?? ""; }
        }

        /// <summary>
        /// The Basic credentials of the request.
        /// </summary>
        public AuthenticationInfo AuthenticationInfo
        {
            get { return new AuthenticationInfo(Context.Request.Headers["Authorization"] ?? ""); }
        }

        public UserMailSettingsData UserSettings
        {
            get { return userSettings ?? (userSettings = RemoteWrapper.GetUsersMailSettings(User, User.EmailAddress)); }
        }

        public DomainSettingsData DomainSettings
        {
            get { return domainSettings ?? (domainSettings = RemoteWrapper.GetDomainSettings(User, User.domain)); }
        }

        #endregion

        #region Processing

        /// <summary>
        /// Reads the request body: WBXML into XML text, any other body (the MIME message of a
        /// protocol 2.5 SendMail or SmartForward) as it is.
        /// </summary>
        public void ProcessWbXml()
        {
            byte[] body = new byte[Context.Request.InputStream.Length];
            Context.Request.InputStream.Seek(0, SeekOrigin.Begin);
            int read = 0;
            while (read < body.Length)
            {
                int n = Context.Request.InputStream.Read(body, read, body.Length - read);
                if (n <= 0)
                    break;
                read += n;
            }
            isWBXML = (Context.Request.ContentType ?? "").ContainsInvariant("wbxml");
            if (body.Length == 0)
                return;
            if (isWBXML)
                requestXml = Parser.Parse(body);
            else
                requestMime = Encoding.UTF8.GetString(body);
        }

        /// <summary>
        /// Builds the request's command and executes it. Returns the reply body, or null when the
        /// command waits (a Ping or Sync held until something changes).
        /// </summary>
        public byte[] ProcessCommand()
        {
            SyncCommand syncCommand = GetSyncCommand();
            // An empty Sync repeats the device's last complete Sync request.
            if (syncCommand == SyncCommand.Sync && requestXml.Length == 0 && Device.LastSyncCommand.HasValue())
                requestXml = Device.LastSyncCommand;

            // The policy key the device calls with decides the Provision reply.
            int calledKey;
            Device.ProvisionInfo.CalledKey = int.TryParse(Context.Request.Headers["X-MS-PolicyKey"], out calledKey) ? calledKey : 0;

            Command = CreateCommand(syncCommand);
            Command.Handler = this;
            Command.Execute();
            if (Command.SaveLastRequest())
                Device.LastRequest = requestXml;
            Device.LastSyncTimeUTC = DateTime.UtcNow;
            Device.UserAgent = Context.Request.UserAgent ?? "";

            if (Command.IsAsync)
                return null;
            return GetResponse();
        }

        /// <summary>
        /// Answers a held command once the service reports a change (or its wait ended).
        /// </summary>
        public byte[] ProcessAsyncResult(PingResponse pr)
        {
            Command.Handler = this;
            Command.IsAsync = false;
            Command.ExecuteAsyncResponse(pr);
            Device.LastSyncTimeUTC = DateTime.UtcNow;
            return GetResponse();
        }

        private byte[] GetResponse()
        {
            GetAttachment attachment = Command as GetAttachment;
            if (attachment != null)
                return attachment.AttachmentData ?? new byte[0];
            responseText = Command.ToXml();
            if (responseText.Length == 0)
                return new byte[0];
            return Writer.Write(responseText);
        }

        private CommandBase CreateCommand(SyncCommand syncCommand)
        {
            switch (syncCommand)
            {
                case SyncCommand.Sync:
                    return Sync.FromXml(Reader(), "Sync", this);
                case SyncCommand.Ping:
                    return requestXml.Length == 0 ? new Ping() : Ping.FromXml(Reader(), "Ping", this);
                case SyncCommand.Provision:
                    return Provision.FromXml(Reader(), "Provision", this);
                case SyncCommand.FolderSync:
                    return FolderSync.FromXml(Reader(), "FolderSync");
                case SyncCommand.FolderCreate:
                    return FolderCreate.FromXml(Reader(), "FolderCreate");
                case SyncCommand.FolderDelete:
                    return FolderDelete.FromXml(Reader(), "FolderDelete");
                case SyncCommand.FolderUpdate:
                    return FolderUpdate.FromXml(Reader(), "FolderUpdate");
                case SyncCommand.GetItemEstimate:
                    return GetItemEstimate.FromXml(Reader(), "GetItemEstimate");
                case SyncCommand.MoveItems:
                    return MoveItems.FromXml(Reader(), "MoveItems");
                case SyncCommand.MeetingRespond:
                    return MeetingResponse.FromXml(Reader(), "MeetingResponse");
                case SyncCommand.Search:
                    return Search.FromXml(Reader(), "Search");
                case SyncCommand.Settings:
                    return Settings.FromXml(Reader(), "Settings");
                case SyncCommand.ItemOperations:
                    return ItemOperations.FromXml(Reader(), "ItemOperations");
                case SyncCommand.GetAttachment:
                    return new GetAttachment { AttachmentName = AttachmentName };
                case SyncCommand.SendMail:
                    if (isWBXML)
                        return SendMail.FromXml(Reader(), "SendMail");
                    return new SendMail { Filename = SaveMime(), SaveInSentItems = SaveInSent };
                case SyncCommand.SmartForward:
                    if (isWBXML)
                        return SmartForward.FromXml(Reader(), "SmartForward");
                    return new SmartForward { Filename = SaveMime(), CollectionId = CollectionId, ItemId = ItemId, SaveInSentItems = SaveInSent };
                case SyncCommand.Unknown:
                    return new UnknownCommand();
                default:
                    throw new ActiveSyncUnsupportedCommandException("Unsupported ActiveSync command: " + syncCommand);
            }
        }

        private XmlTextReader Reader()
        {
            return new XmlTextReader(new StringReader(requestXml)) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
        }

        /// <summary>
        /// Keeps the MIME body of a protocol 2.5 mail command in the site's temporary folder, where
        /// the command reads it.
        /// </summary>
        private string SaveMime()
        {
            string folder = Path.Combine(Path.Combine(EvbeDex.Web.WebPath.PhysicalAppPath, "App_Data"), "Temp");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, Guid.NewGuid().ToString("n") + ".eml");
            File.WriteAllText(file, requestMime, Encoding.UTF8);
            return file;
        }

        #endregion

        #region Output

        /// <summary>
        /// Protocol 2.5 bodies: the plain text in the item's namespace, and whether it was cut
        /// short.
        /// </summary>
        public virtual void OutputBodyXml(XmlTextWriter writer, SyncBody body, string ns)
        {
            if (body.Data.IsNullOrEmpty())
                return;
            writer.WriteElementString("BodyTruncated", ns, body.Truncated ? "1" : "0");
            writer.WriteStartElement("Body", ns);
            writer.WriteAttributeString("xml", "space", null, "preserve");
            writer.WriteString(body.Data.Replace('\0', ' '));
            writer.WriteEndElement();
        }

        public abstract void OutputAttachments(XmlTextWriter writer, List<Attachment> attachments, string ns);

        #endregion

        #region Logging

        public void WriteConnection()
        {
            Log(string.Format("Connection from {0}: {1} {2} {3} ({4})", Context.Request.UserHostAddress, GetSyncCommand(), DeviceInfo.DeviceType, DeviceInfo.DeviceID, GetVersion()), 100);
        }

        public void WriteRequest()
        {
            Log("Request:\r\n" + (isWBXML ? requestXml : requestMime), -1000);
        }

        public void WriteResponse()
        {
            Log(string.Format("Response ({0}):\r\n{1}", Context.Response.StatusCode, responseText), -1000);
        }

        public void LogException(Exception ex)
        {
            Log("Exception: " + ex, 1000);
        }

        /// <summary>
        /// Adds to the mailbox's ActiveSync log (before authentication, under no user); a failure
        /// to log never stops the request.
        /// </summary>
        private void Log(string text, int logLevel)
        {
            try
            {
                UserData user = User ?? UserData.Empty;
                RemoteWrapper.AddActiveSyncLog(user, User == null ? "" : User.EmailAddress, Context.GetHashCode().ToString(), text, logLevel);
            }
            catch
            {
            }
        }

        #endregion
    }
}
