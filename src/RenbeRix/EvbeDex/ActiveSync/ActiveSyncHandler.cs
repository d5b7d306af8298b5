using System;
using System.Collections.Generic;
using System.Text;
using RenbeRix.HelperClasses;
using EvbeDex.ZallaLio.Remoting;
using System.Web;
using ZallaLio.RemoteInterface.DataClasses;
using RemoteWrapper = RenbeRix.HelperClasses.RemoteWrapper;

namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// a cached folder sync, 
    /// </summary>
    public class FolderSyncCacheItem
    {
        /// <summary>
        /// only cache folders if we get a folder sync request. if the client doesnt update the 
        /// FolderSync we consider its state old/lost, and don't cache a group of items
        /// </summary>
        public string SyncGuid;

        /// <summary>
        ///
        /// The folders object to cache
        /// </summary>
        public List<ActiveSyncFolder> folders;

        /// <summary>
        /// last time this was accessed, used for cleanup
        /// </summary>
        public DateTime lastAccessedUTC = DateTime.UtcNow;
    }

    /// <summary>
    /// handles aspx entry points for ActiveSync. 
    /// </summary>
    public class ActiveSyncHandler : System.Web.IHttpAsyncHandler
    {
        #region Variables

        /// <summary>
        /// The cache for Folder Syncs. this is what allows us to have SyncKeys out of the range of [0-2] which
        /// is mandated by EAS. The response actually doesnt come from the clients, we store the generated responses
        /// here and use them to save spawning requests from clients.
        /// </summary>
        private static readonly Dictionary<string, FolderSyncCacheItem> FolderSyncCache = new Dictionary<string, FolderSyncCacheItem>();

        /// <summary>
        /// Lock for garbage detecting requests
        /// </summary>
        public static List<AsyncRequestState> GarbageDetector = new List<AsyncRequestState>();

        #endregion

        #region IHttpAsyncHandler Members

        #region Properties

        ///<summary>
        ///
        ///Allows the HTTP pipeline to know whether or not it can recycle an instance of this class. 
        ///Always returns false for safety.
        ///
        ///</summary>
        public bool IsReusable
        {
            get { return false; }
        }

        #endregion

        #region Methods

        ///<summary>
        ///
        ///Called when we need to spin off an async request.
        ///Return the RequestState
        /// 
        ///</summary>
        public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, object extraData)
        {
            // The AsyncRequest constructor does the work. It either completes the state at once or
            // registers it with PingThread to be answered later.
            var reqState = new AsyncRequestState(context, cb, extraData);
            // The instance is not kept here. For async requests, the registration with PingThread
            // is what holds it.
            new AsyncRequest(reqState);
            lock (GarbageDetector)
            {
                // Tracked until EndProcessRequest removes it, or until Cleanup finishes it after
                // 30 minutes.
                GarbageDetector.Add(reqState);
            }
            return reqState;
        }

        ///<summary>
        ///
        ///Cleans up after the request
        ///
        ///</summary>
        public void EndProcessRequest(IAsyncResult result)
        {
            var reqState = result as AsyncRequestState;
            lock (GarbageDetector)
            {
                if (GarbageDetector.Contains(reqState))
                    GarbageDetector.Remove(reqState);
            }
            // Drops the request from PingThread even when it ended through a timeout or Cleanup
            // rather than a push.
            PingThread.UnregisterPing(reqState);
            reqState.CompleteRequest();
        }

        ///<summary>
        ///
        ///Not supposed to get here in an async handler.
        ///
        ///</summary>
        public void ProcessRequest(HttpContext context)
        {
            // The pipeline uses only the Begin and End pair for an async handler, so a synchronous
            // call is an error.
            throw new InvalidOperationException();
        }

        ///<summary>
        ///Function to Add FolderSync to lookaside list
        ///</summary>
        public static void AddFolderSyncCach(string email, List<ActiveSyncFolder> folders, string syncState)
        {
            // Keys are upper-cased so lookups ignore the case of the address. A later call for the
            // same address replaces the entry, and a null email throws.
            lock (FolderSyncCache)
            {
                FolderSyncCache[email.ToUpperInvariant()] = new FolderSyncCacheItem {folders = folders, SyncGuid = syncState};
            }
        }

        /// <summary>
        /// <para>Determines the folders to use for a user's sync request.</para>
        /// <para>This consults the in memory cache.</para>
        /// </summary>
        public static FolderSyncCacheItem GetCachedFolderSync(string email)
        {
            // Returns the shared item itself, or null when none is cached. lastAccessedUTC is not
            // refreshed by this read.
            lock (FolderSyncCache)
            {
                var key = email.ToUpperInvariant();
                if (FolderSyncCache.ContainsKey(key))
                    return FolderSyncCache[key];
                return null;
            }
        }

        #endregion

        #endregion

        #region AsyncRequest

        /// <summary>
        /// When the application stops: finishes every waiting request and empties the folder
        /// cache, whatever their age.
        /// </summary>
        public static void Shutdown()
        {
            Cleanup(true);
        }

        /// <summary>
        /// Cleanup old requests and obsolete cache, in case of iis shutdown
        /// or a client disappears
        /// </summary>
        /// <exclude />
        public static void Cleanup(bool immediate)
        {
            // The request list and the folder cache are locked one after the other, never at the
            // same time.
            lock (GarbageDetector)
            {
                //garbage collect old async requests + give an empty response to force the phone to reconnect. 
                //this should help us keep things clean.
                for (int i = GarbageDetector.Count - 1; i >= 0; i--)
                {
                    // Iterates backwards so RemoveAt does not shift entries that have not been
                    // visited yet.
                    AsyncRequestState ars = GarbageDetector[i];
                    // With immediate set, every request is finished. Otherwise only those created
                    // more than 30 minutes ago are.
                    if (immediate || DateTime.UtcNow > ars.Created.AddMinutes(30))
                    {
                        GarbageDetector.RemoveAt(i);
                        ars.CompleteRequest();
                        PingThread.UnregisterPing(ars);
                    }
                }
            }
            lock (FolderSyncCache)
            {
                // Keys are collected first because a Dictionary cannot be changed while it is
                // being enumerated.
                var removables = new List<string>();
                foreach (var kvp in FolderSyncCache)
                {
                    //cleanup old ones
                    if (immediate || kvp.Value.lastAccessedUTC.AddMinutes(30) < DateTime.UtcNow)
                    {
                        removables.Add(kvp.Key);
                    }
                }
                foreach (string remove in removables)
                    FolderSyncCache.Remove(remove);
            }
        }

        #endregion
    }

    /// <summary>
    /// used for AsyncRequests, such as waiting for PingThread to give us a push!
    /// </summary>
    /// <exclude />
    public class AsyncRequest
    {
        /// <summary>
        /// How many seconds until this request expires, 300 or 5 minutes
        /// </summary>
        public int ExpirationSeconds = 300;

        /// <summary>
        /// Internally assigned Guid
        /// </summary>
        public string Guid;

        /// <summary>
        /// The folders being waited on
        /// </summary>
        public List<ActiveSyncFolder> Folders;

        /// <summary>
        /// The response object
        /// </summary>
        public ActiveSyncResponse Response;

        /// <summary>
        /// The nunderlying state
        /// </summary>
        public AsyncRequestState State;

        ///<summary>
        ///
        ///Creates an async request and handles getting it into our wait thread.
        /// 
        ///</summary>
        public AsyncRequest(AsyncRequestState reqState)
        {
            // 32 hex digits with no dashes.
            Guid = System.Guid.NewGuid().ToString("n");
            State = reqState;
            switch (State._ctx.Request.HttpMethod.ToUpperInvariant())
            {
                case "OPTIONS":
                    // OPTIONS is answered with headers only and finishes at once.
                    Protocol.AddOptionsHeaders(State._ctx);
                    State.CompleteRequest();
                    break;
                case "POST":
                    // The ActiveSyncResponse constructor runs the whole command. It sets IsAsync
                    // when the answer has to wait for a push.
                    Response = new ActiveSyncResponse(State._ctx);
                    if (Response.IsAsync)
                    {
                        // Timeout and folders are set before registering so PingThread never sees
                        // them unset.
                        ExpirationSeconds = Response.GetAsyncTimeout();
                        Folders = Response.GetAsyncFolders();
                        PingThread.RegisterPing(Response.User, this);
                    }
                    else
                        State.CompleteRequest();
                    break;
                default:
                    State.CompleteRequest();
                    break;
            }
        }

        ///<summary>
        ///
        ///Called from PingThread to give a client a response.
        /// 
        ///</summary>
        public void GiveAsyncResponse(PingResponse resp)
        {
            try
            {
                // Writes nothing if the request has already ended, e.g. through Cleanup, but still
                // completes it.
                if (Response.IsAsync && !State.IsCompleted)
                {
                    Response.GiveAsyncResponse(resp);
                }
            }
            finally
            {
                // Runs even when writing throws, so this call never leaves the request open.
                State.CompleteRequest();
            }
        }
    }

    /// <summary>
    /// generates responses for ActiveSync requests.
    /// </summary>
    /// <exclude />
    public class ActiveSyncResponse
    {
        #region Variables
        /// <summary>
        /// Lock object
        /// </summary>
        private static readonly Dictionary<string, object> LockObjArray = new Dictionary<string, object>();

        /// <summary>
        /// Lock object
        /// </summary>
        private static readonly object LockerObj = new object();

        /// <summary>
        /// Locks the logger
        /// </summary>
        private static readonly object LogObject = new object();

        /// <summary>
        /// The device object
        /// </summary>
        private readonly EvbeDex.ActiveSync.Storage.ActiveSyncDevice _device;

        /// <summary>
        /// The handler
        /// </summary>
        private readonly VersionHandlerBase _handler;

        /// <summary>
        /// This requests protocol version
        /// </summary>
        private readonly ProtocolVersion _version;

        /// <summary>
        /// The request context
        /// </summary>
        public HttpContext Context;

        /// <summary>
        /// The user as determined from authentication
        /// </summary>
        public UserData User;

        #endregion

        /// <summary>
        /// Handles synchronous requests
        /// </summary>
        /// <param name="context"></param>
        public ActiveSyncResponse(HttpContext context)
        {
            // Detailed logging is on only when the ReallyDetailedActiveSyncLog app setting is
            // "true". Any failure in it is swallowed so it cannot affect the request.
            try
            {
                string s = System.Configuration.ConfigurationManager.AppSettings["ReallyDetailedActiveSyncLog"];
                if (s.HasValue() && s.EqualsInvariant("true"))
                {
                    string querystr = context.Request.QueryString.ToString();
                    var headerValues = HttpUtility.ParseQueryString(string.Empty);
                    foreach (string key in context.Request.Headers)
                    {
                        // The Authorization header is left out so credentials are not written to
                        // the log.
                        if (!string.Equals(key, "Authorization", StringComparison.OrdinalIgnoreCase))
                            headerValues.Add(key, context.Request.Headers[key]);
                    }
                    // The header collection is serialized as a query string, then split into one
                    // line per header and decoded, e.g. "Host=a&User-Agent=b" becomes two lines.
                    string headers = HttpUtility.UrlDecode(headerValues.ToString().Replace("&", "\r\n"));
                    var content = new byte[context.Request.InputStream.Length];
                    context.Request.InputStream.Read(content, 0, (int) context.Request.InputStream.Length);
                    // Rewound so the handler can read the body again after it has been logged.
                    context.Request.InputStream.Seek(0, System.IO.SeekOrigin.Begin);
                    LogActiveSync(context.Request.UserHostAddress, querystr, headers, content);
                }
            }
            catch
            {
                //don't care.
            }

            try
            {
                Context = context; //cache this request

                //get the version from the RequestInfo
                _version = Protocol.DetermineProtocolVersion(context);
                //create a Version Handler based on our Version.
                _handler = VersionHandlerBase.HandlerFactory(_version, context);
                //write some logging info
                _handler.WriteConnection();

                //Check the authorization
                User = Authenticate(context);

                // Requests for the same mailbox run this block one at a time, so loading,
                // processing and saving device state do not interleave.
                lock (GetUserLockObj(User.EmailAddress))
                {
                    _device = RemoteWrapper.GetActiveSyncDevice(User, User.domain, User.UserName, _handler.DeviceInfo.DeviceID);
                    _handler.Device = _device;
                    _device.Name = _handler.DeviceInfo.DeviceType;

                    //provide access to the user
                    _handler.User = User;

                    //Read the request (if necessary)
                    _handler.ProcessWbXml();
                    //log the request
                    _handler.WriteRequest();
                    //get the response information from the VersionHandler. A null result means the response will be given asynchronously
                    byte[] content = _handler.ProcessCommand();

                    // Saved before the async check, so the state is stored even when the answer is
                    // deferred.
                    RemoteWrapper.SetActiveSyncDevice(User, User.domain, User.userName, _handler.DeviceInfo.DeviceID, _device);

                    //if we need to, give an async response here
                    if (content == null)
                    {
                        // The body is written later by GiveAsyncResponse. The finally block below
                        // also skips WriteResponse in this case.
                        IsAsync = true;
                        return;
                    }

                    // An empty array writes neither a body nor a content type.
                    if (content.Length > 0)
                    {
                        if (_handler.AcceptMultipartChunking)
                        {
                            Context.Response.ContentType = "application/vnd.ms-sync.multipart";
                        }
                        else
                            Context.Response.ContentType = "application/vnd.ms-sync.wbxml";

                        //Send Policy Header to Devices that don't require provisioning
                        if (_device.ProvisionInfo.PolicyKey != 0 && _device.ProvisionInfo.PolicyKey != -1)
                        {
                            // A PolicyKey of 0 or -1 sends no header. Any other key is echoed
                            // back.
                            Context.Response.AddHeader("X-MS-PolicyKey", _device.ProvisionInfo.PolicyKey.ToString());
                        }

                        //write the response body
                        Context.Response.OutputStream.Write(content, 0, content.Length);
                        Context.Response.OutputStream.Flush();
                    }
                }
            }
                //if it's a bad request
            catch (ActiveSyncBadRequestException ex)
            {
                // Each known exception maps to its own status with a short ASCII body: 400, 501,
                // 401 and 403, with 500 for anything else.
                context.Response.StatusCode = 400;
                byte[] bytes = Encoding.ASCII.GetBytes("400 Bad Request");
                Context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                Context.Response.OutputStream.Flush();
                // _handler is null when the failure came before the factory, e.g. during version
                // detection.
                if (_handler != null)
                    _handler.LogException(ex);
            }
                //if it's an unsupported command
            catch (ActiveSyncUnsupportedCommandException ex)
            {
                context.Response.StatusCode = 501;
                byte[] bytes = Encoding.ASCII.GetBytes("501 Unsupported Command");
                Context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                Context.Response.OutputStream.Flush();
                if (_handler != null)
                    _handler.LogException(ex);
            }
                //if it's an authentication error
            catch (ActiveSyncAuthenticationException ex)
            {
                // 401 is for a failed login. 403 below is for a server or mailbox not licensed for
                // ActiveSync.
                context.Response.StatusCode = 401;
                byte[] bytes = Encoding.ASCII.GetBytes("401 Not Authorized");
                Context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                Context.Response.OutputStream.Flush();
                if (_handler != null)
                    _handler.LogException(ex);
            }
            catch (ActiveSyncNotAuthorizedException ex)
            {
                context.Response.StatusCode = 403;
                byte[] bytes = Encoding.ASCII.GetBytes("403 Not Authorized");
                Context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                Context.Response.OutputStream.Flush();
                if (_handler != null)
                    _handler.LogException(ex);
            }
                //in all other cases
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                byte[] bytes = Encoding.ASCII.GetBytes("500 Error");
                Context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                Context.Response.OutputStream.Flush();
                if (_handler != null)
                    _handler.LogException(ex);
            }
            finally
            {
                // Async requests log their response in GiveAsyncResponse instead.
                if (_handler != null && !IsAsync)
                    _handler.WriteResponse();
            }
        }

        /// <summary>
        /// Is this request async
        /// </summary>
        public bool IsAsync { get; set; }

        /// <summary>
        /// Allows for per-user locking.
        /// </summary>
        private static object GetUserLockObj(string email)
        {
            object userObj;
            lock (LockerObj)
            {
                // One lock object is created per lower-cased address on first use. LockerObj
                // guards only this lookup, not the work done under the returned object.
                if (!LockObjArray.ContainsKey(email.ToLowerInvariant()))
                {
                    LockObjArray[email.ToLowerInvariant()] = new object();
                }
                userObj = LockObjArray[email.ToLowerInvariant()];
            }
            return userObj;
        }

        /// <summary>
        /// Logs ActiveSync requests
        /// </summary>
        public static void LogActiveSync(string IP, string QueryString, string Headers, byte[] content)
        {
            // The body is logged as a hex dump so binary WBXML stays readable in a text file.
            string hd = content.ToHexDump();

            var sb = new System.Text.StringBuilder();
            sb.Append("[IP: " + IP + "]\r\n");
            sb.Append("Querystring: " + QueryString + "\r\n");
            sb.Append("" + Headers + "\r\n");
            sb.Append("\r\n");
            sb.Append("" + hd + "\r\n");

            string file;
            lock (LogObject)
            {
                try
                {
                    // One file per local day, named with the yyyy.MM.dd pattern. LogObject keeps
                    // parallel requests from interleaving, and write errors are ignored.
                    file = string.Format("{0}App_Data\\ActiveSyncLog {1:yyyy.MM.dd}.txt", EvbeDex.Web.WebPath.PhysicalAppPath, DateTime.Now);
                    using (var sw1 = new System.IO.StreamWriter(file, true))
                        sw1.Write("=======\r\n" + sb + "\r\n");
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// For async commands, we cant write right away, so we need to do this later
        /// </summary>
        /// <param name="pr"></param>
        /// <returns></returns>
        public bool GiveAsyncResponse(PingResponse pr)
        {
            try
            {
                // Same per-user lock as the constructor, so a push cannot interleave with another
                // request's device load and save.
                lock (GetUserLockObj(User.EmailAddress))
                {
                    // The device is reloaded because it may have changed while this request was
                    // waiting.
                    _handler.Device = RemoteWrapper.GetActiveSyncDevice(User, User.domain, User.UserName, _handler.DeviceInfo.DeviceID);

                    byte[] bContent = _handler.ProcessAsyncResult(pr);
                    if (bContent.Length > 0)
                    {
                        Context.Response.ContentType = "application/vnd.ms-sync.wbxml";
                        Context.Response.OutputStream.Write(bContent, 0, bContent.Length);
                    }
                    //save the device before we leave!
                    RemoteWrapper.SetActiveSyncDevice(User, User.domain, User.userName, _handler.DeviceInfo.DeviceID, _handler.Device);
                }
            }
                //in all other cases
            catch (Exception ex)
            {
                // An error here only sets 500. No body is written.
                Context.Response.StatusCode = 500;
                if (_handler != null)
                    _handler.LogException(ex);
            }
            finally
            {
                if (_handler != null)
                    _handler.WriteResponse();
            }

            // Returns true even after an error.
            return true;
        }

        /// <summary>
        /// Gets the async timeout
        /// </summary>
        public int GetAsyncTimeout()
        {
            // 300 seconds is the fallback when there is no command or it is neither Ping nor Sync.
            if (_handler == null || _handler.Command == null)
                return 300;
            if (_handler.Command is Ping)
            {
                Ping p = (Ping) _handler.Command;
                return p.HeartbeatInterval;
            }
            if (_handler.Command is Sync)
            {
                Sync s = (Sync) _handler.Command;
                // Sync's Wait is in minutes, e.g. a Wait of 10 gives 600 seconds. Ping's
                // HeartbeatInterval above is used as it is.
                return s.Wait*60;
            }
            return 300;
        }

        /// <summary>
        /// Gets the async folders
        /// </summary>
        public List<ActiveSyncFolder> GetAsyncFolders()
        {
            // The fallbacks return a new empty list rather than null.
            if (_handler == null || _handler.Command == null)
                return new List<ActiveSyncFolder>();
            if (_handler.Command is Ping)
            {
                Ping p = (Ping) _handler.Command;
                return p.Folders;
            }
            if (_handler.Command is Sync)
            {
                Sync s = (Sync) _handler.Command;
                return s.GetFolders();
            }
            return new List<ActiveSyncFolder>();
        }

        #region Authentication

        /// <summary>
        /// This uses basic check with WS authentication.
        /// Will need to get the domains settings as well as
        /// checking that the user's setting is enabled. 
        /// </summary>
        private UserData Authenticate(HttpContext context)
        {
            //check the license
            if (!LicensingHelper.Details.IsActiveSyncEnabled)
                throw new ActiveSyncNotAuthorizedException("ActiveSync is not licensed");

            //get basic authentication from the Request Object
            UserData user = RemoteWrapper.Login(_handler.AuthenticationInfo.UserName, _handler.AuthenticationInfo.Password);
            // The license is checked before any login is tried, and a missing license gives 403.
            // Both null and UserData.Empty mean the login failed.
            if (user == null || user == UserData.Empty)
                throw new ActiveSyncAuthenticationException("Unable to authenticate");

            // A valid login still fails with 403 when the mailbox is not enabled for ActiveSync.
            bool syncEnabled = RemoteWrapper.IsUserEnabledForActiveSync(user, user.EmailAddress);
            if (!syncEnabled)
                throw new ActiveSyncNotAuthorizedException("ActiveSync is not licensed for this mailbox");

            return user;
        }

        #endregion
    }
}
