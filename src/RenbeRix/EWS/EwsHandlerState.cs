using System;
using System.Threading;
using System.Web;
using RenbeRix.EWS.EwsXmlHandling;
using ZallaLio.Common.RemoteInterface.DataClasses.EWS;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.EWS
{
    /// <summary>
    /// An open EWS GetStreamingEvents connection, answered asynchronously: the signed-in user, the
    /// parsed request, the request's context, the watermark of the last answer sent, and
    /// ASP.NET's callback, called once when the connection is closed.
    /// </summary>
    public class EwsHandlerState : IAsyncResult
    {
        public UserData user;
        public GetStreamingEventsXmlTranslator getStreamingEventsXmlTranslator;
        public HttpContext TheContext;
        public string watermark = "";
        public DateTime Created = DateTime.Now;

        private readonly AsyncCallback cb;
        private readonly object extraData;
        private readonly ManualResetEvent completed = new ManualResetEvent(false);
        private bool isCompleted;

        public EwsHandlerState(HttpContext context, AsyncCallback cb, object extraData, UserData user, GetStreamingEventsXmlTranslator translator)
        {
            TheContext = context;
            this.cb = cb;
            this.extraData = extraData;
            this.user = user;
            getStreamingEventsXmlTranslator = translator;
        }

        /// <summary>
        /// The connection has been open for the ConnectionTimeout (minutes) the client asked for.
        /// </summary>
        public bool IsTimedOut
        {
            get { return DateTime.Now >= Created.AddMinutes(getStreamingEventsXmlTranslator.ConnectionTimeout); }
        }

        public bool IsCompleted
        {
            get { return isCompleted; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return completed; }
        }

        public object AsyncState
        {
            get { return extraData; }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        /// <summary>
        /// Writes the response to the open connection as one envelope and keeps its watermark for
        /// the next poll. Nothing is written after Close.
        /// </summary>
        public void SendGetStreamingEventsResponse(EwsStreamingEventsResponse response)
        {
            lock (this)
            {
                if (isCompleted)
                    return;
                TheContext.Response.Write(getStreamingEventsXmlTranslator.GetAsyncResponse(response));
                TheContext.Response.Flush();
                watermark = response.watermark;
            }
        }

        /// <summary>
        /// Ends the connection: a last envelope with ConnectionStatus Closed, then ASP.NET's
        /// callback, even when the client is gone and the write fails. Later calls do nothing.
        /// </summary>
        public void Close()
        {
            lock (this)
            {
                if (isCompleted)
                    return;
                isCompleted = true;
            }
            try
            {
                EwsStreamingEventsResponse closing = new EwsStreamingEventsResponse();
                closing.emailAddress = user.EmailAddress;
                closing.watermark = watermark;
                if (getStreamingEventsXmlTranslator.SubscriptionIds.Length > 0)
                    closing.subscriptionId = getStreamingEventsXmlTranslator.SubscriptionIds[0];
                TheContext.Response.Write(getStreamingEventsXmlTranslator.GetAsyncResponse(closing, true));
                TheContext.Response.Flush();
            }
            finally
            {
                completed.Set();
                if (cb != null)
                    cb(this);
            }
        }
    }
}
