using System;
using System.Web;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using RenbeRix.HelperClasses.WebDAV.Providers;
using RenbeRix.HelperClasses.WebDAV.HelperClasses;
using ZallaLio.WebDAV.HelperClasses;
using ZallaLio.WebDAV.Commands;
using ZallaLio.WebDAV.Exceptions;
using ZallaLio.WebDAV.Types;
using ZallaLio.WebDAV;

namespace ZallaLio.WebDAV
{
    /// <summary>
    /// The main Http module intercepting the requests.
    /// </summary>
    public class WebDAVModule : IHttpModule
    {
        private HttpApplication _context;
        private WebDAVRequestHandler _handler;

        /// <summary>
        /// Event handler for Get Provider events
        /// </summary>
        /// <param name="sender">Who called the provider</param>
        /// <param name="e">Event Argouments</param>
        /// <returns>Resource Provider specified for the request</returns>
        public delegate ResourceProviderBase GetProviderEventHandler(object sender, GetProviderRequestArgs e);
        /// <summary>
        /// Event for Get provider calls.  Subscribe to this event during the
        /// application initialization.
        /// </summary>
        public static event GetProviderEventHandler GetProvider;
        /// <summary>
        /// This is a static event, shared by every module instance. With several subscribers, the
        /// provider returned by the last one is used. With none, the result is null.
        /// </summary>
        internal static ResourceProviderBase OnGetProvider(GetProviderRequestArgs e)
        {
            if (GetProvider != null)
                return GetProvider(null, e);
            else
                return null;
        }
        /// <summary>
        /// Event Handler for log events
        /// </summary>
        /// <param name="sender">Who called the log</param>
        /// <param name="e">Event arguments</param>
        public delegate void LogEventHandler(object sender, LogEventArgs e);
        /// <summary>
        /// Event for Log calls.  Subscribe to this event during the
        /// application initialization or provider selection.
        /// </summary>
        public static event LogEventHandler LogEvent;
        /// <summary>
        /// With no subscribers, log events are dropped.
        /// </summary>
        internal static void OnLogEvent(LogEventArgs e)
        {
            if (LogEvent != null)
                LogEvent(null, e);
        }

        /// <summary>
        /// Event handler for ShouldProcess events
        /// </summary>
        /// <param name="sender">Who called the event</param>
        /// <param name="e">Event Arguments</param>
        public delegate void ProcessRequestEventHandler(object sender, ProcessRequestArgs e);
        /// <summary>
        /// Event for Should Process.  Subscribe to this event if you need to
        /// bypass the webDAV process for specific paths or want to handle authentication.
        /// The ShouldProcessRequest event is called before the proper provider is instantiated,
        /// and before the Authenticate event to give application developers a chance to exclude
        /// certain requests from consideration.
        /// </summary>
        public static event ProcessRequestEventHandler ShouldProcessRequest;
        /// <summary>
        /// This runs before authentication. Its sender is the module instance, while the static
        /// events pass null.
        /// </summary>
        private void OnShouldProcessRequest(ProcessRequestArgs e)
        {
            if (ShouldProcessRequest != null)
                ShouldProcessRequest(this, e);
        }

        /// <summary>
        /// Event handler for authentication events
        /// </summary>
        /// <param name="sender">Who called the event</param>
        /// <param name="e">Event Arguments</param>
        public delegate void AuthenticateEventHandler(object sender, AuthenticateRequestArgs e);
        /// <summary>
        /// Event for Authentication.  Subscribe to this event to handle
        /// creditialing proccessing for whatever callback mechanism you need.
        /// The module handles the basic authentication parsing, and the handler
        /// just checks against the command object.
        /// </summary>
        public static event AuthenticateEventHandler Authenticate;
        private void OnAuthenticate(AuthenticateRequestArgs e)
        {
            if (Authenticate != null)
                Authenticate(this, e);
        }

        private HttpApplication Context { get { return _context; } }

        #region IHttpModule Members

        public void Dispose()
        {
           
        }

        public static void DoSomething()
        {
        }

        /// <summary>
        /// Each module instance gets its own handler. The event handlers below read the current
        /// request through the stored application.
        /// </summary>
        public void Init(HttpApplication context)
        {
            _handler = new WebDAVRequestHandler();
            context.AuthenticateRequest += new EventHandler(context_AuthenticateRequest);
            context.BeginRequest += new EventHandler(context_BeginRequest);
            context.EndRequest += new EventHandler(context_EndRequest);
            _context = context;
        }
        private void context_BeginRequest(object sender, EventArgs e)
        {
        }
        private void context_EndRequest(object sender, EventArgs e)
        {
            // Add the basic WWW-Authenticate header to 401 responses
            if (Context.Response.StatusCode == 401 &&
                Context.Response.StatusDescription == "Access Denied")
            {
                // This fires only for the exact status and description pair set by DenyRequest, so
                // any other 401 goes out without a Basic challenge. EndRequest still runs after
                // CompleteRequest.
                Context.Response.AppendHeader("WWW-Authenticate", "Basic realm=\"\"");
            }

        }


        private void context_AuthenticateRequest(object sender, EventArgs e)
        {
            // Excluded paths return before authentication, logging and handling, and carry on
            // through the normal pipeline untouched.
            ProcessRequestArgs prescreen_args = new ProcessRequestArgs(Context.Request.Path);
            OnShouldProcessRequest(prescreen_args);
            if (!prescreen_args.ShouldProcessRequest)
                return;

            string authString = Context.Request.Headers["Authorization"];
            bool authorized = false;
            AuthenticationInfo authInfo = null;
            string username = "unknown";
            #region Authenticate
            // With no Authorization value, Authenticate is never raised and the request is denied.
            if (authString.HasValue())
            {
                authInfo = new AuthenticationInfo(authString);
                AuthenticateRequestArgs args = new AuthenticateRequestArgs(authInfo);
                OnAuthenticate(args);
                authorized = args.IsAuthenticated;
                // Only the user name is kept for logging. The rest of the credentials go no
                // further than the event arguments.
                username = authInfo.UserName;
            }
            #endregion
            // Both branches call CompleteRequest, so a request that passed the prescreen is never
            // served by later pipeline stages.
            if (authorized)
            {
                // Logging must come first: it reads the request body and rewinds the stream, so
                // the command can still parse the body from the start.
                LogRequest(username);
                AllowRequest(authInfo);
                return;
            }
            else
            {
                DenyRequest();
                return;
            }
        }

        #endregion

        private void AllowRequest(AuthenticationInfo authInfo)
        {
            RequestSettings settings = new RequestSettings();
            settings.AuthenticationInfo = authInfo;
            CommandResult cr = _handler.ProcessRequest(Context, settings);
            Context.Response.StatusCode = cr.ResultCode;

            // This is built the same way as in LogRequest, so the response log entry pairs with
            // its request entry.
            var reqId = Context.GetHashCode().ToString();
            // Only successful XML replies are marked text/xml. Error bodies keep the default
            // content type.
            if (cr.ResultCode >= 200 && cr.ResultCode < 300 && cr.ResultXML.HasValue())
                Context.Response.ContentType = "text/xml";
            // XML takes precedence over text, and text over the error string. Only one of them is
            // written and logged.
            if (cr.ResultXML.HasValue())
            {
                Logging.LogResponse(reqId, cr.ResultCode, cr.ResultXML);
                Context.Response.Write(cr.ResultXML);
            }
            else if (cr.ResultText.HasValue())
            {
                Logging.LogResponse(reqId, cr.ResultCode, cr.ResultText);
                Context.Response.Write(cr.ResultText);
            }
            else
            {
                Logging.LogResponse(reqId, cr.ResultCode, cr.ResultError);
                Context.Response.Write(cr.ResultError);
            }

            Context.CompleteRequest();
        }
        private void DenyRequest()
        {
            Context.Response.StatusCode = 401;
            // context_EndRequest compares against this exact string before adding
            // WWW-Authenticate, so the two must stay identical.
            Context.Response.StatusDescription = "Access Denied";
            Context.Response.Write("401 Access Denied");
            Context.CompleteRequest();
        }
        private void LogRequest(string email)
        {
            var requestQuery = Context.Request.QueryString.ToString();
            // Keep credentials out of the logged headers
            var loggedHeaders = HttpUtility.ParseQueryString(Context.Request.Headers.ToString());
            loggedHeaders.Remove("Authorization");
            // The collection serializes as URL-encoded "Host=a&Depth=1". Replacing "&" before
            // decoding gives "Host=a\r\nDepth=1", one header per line, and an encoded "%26" inside
            // a value is not split.
            var requestHeaders = HttpUtility.UrlDecode(loggedHeaders.ToString().Replace("&", "\r\n"));

            // Read the request body
            var body = new Byte[Context.Request.InputStream.Length];
            // The whole body is buffered in memory. Seeking back to the start lets the command
            // read it again.
            Context.Request.InputStream.Read(body, 0, (int)Context.Request.InputStream.Length);
            Context.Request.InputStream.Seek(0, SeekOrigin.Begin);

            var reqId = Context.GetHashCode().ToString();

            Logging.LogRequest(
                reqId,
                email,
                Context.Request.Path,
                Context.Request.UserHostAddress,
                body,
                Context.Request.HttpMethod,
                requestHeaders);
        }
    }
}
