using System;
using System.Threading.Tasks;
using System.Web;
using RenbeRix.EWS.EwsXmlHandling;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.EWS
{
    /// <summary>
    /// The EWS entry (/EWS/Exchange.asmx): Basic login with the licence's EWS add-on and the
    /// domain's EWS setting (EwsItemFunctions.TryAuthenticateUser), then one request through
    /// EwsRequestProcessor, its XML back as text/xml. GetStreamingEvents stays open and is answered
    /// by EwsStreamingEventsThread until it times out.
    /// </summary>
    public class ExchangeHandler : IHttpAsyncHandler
    {
        public bool IsReusable
        {
            get { return false; }
        }

        public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, object extraData)
        {
            UserData user;
            if (!EwsItemFunctions.TryAuthenticateUser(context, out user))
            {
                ExchangeHelpers.RejectWith401(context);
                return Completed(cb, extraData);
            }

            EwsRequestProcessor processor = new EwsRequestProcessor(context.Request, user);
            if (!processor.TryProcessRequest())
            {
                context.Response.StatusCode = 400;
                context.Response.ContentType = "text/plain";
                context.Response.Write(processor.resultText ?? "Invalid request");
                return Completed(cb, extraData);
            }

            context.Response.ContentType = "text/xml; charset=utf-8";
            if (processor.isAsync)
            {
                context.Response.BufferOutput = false;
                EwsHandlerState state = new EwsHandlerState(context, cb, extraData, user, (GetStreamingEventsXmlTranslator)processor.xmlTranslator);
                EwsStreamingEventsThread.AddNewAsyncRequest(state);
                return state;
            }

            context.Response.Write(processor.resultXml);
            return Completed(cb, extraData);
        }

        public void EndProcessRequest(IAsyncResult result)
        {
            EwsHandlerState state = result as EwsHandlerState;
            if (state != null)
                EwsStreamingEventsThread.RemoveAsncRequest(state);
        }

        public void ProcessRequest(HttpContext context)
        {
            throw new InvalidOperationException();
        }

        private static IAsyncResult Completed(AsyncCallback cb, object extraData)
        {
            TaskCompletionSource<bool> done = new TaskCompletionSource<bool>(extraData);
            done.SetResult(true);
            if (cb != null)
                cb(done.Task);
            return done.Task;
        }
    }
}
