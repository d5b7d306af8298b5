/*
 * Serves autodiscover requests only asynchronously: each request is wrapped in an
 * AutoDiscoverRequest that runs the work and is returned as the pending result.
 */
using System;
using System.Web;

namespace RenbeRix.HelperClasses.AutoDiscover {
    public class AutoDiscoverHandler : IHttpAsyncHandler {
        public bool IsReusable {
            get { return false; }
        }

        public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, object extraData) {
            var request = new AutoDiscoverRequest(cb, context, extraData);
            request.StartAsyncWork();
            return request;
        }

        public void EndProcessRequest(IAsyncResult result) { }

        /// <summary>
        /// Throws because there is no synchronous path, so ASP.NET has to use BeginProcessRequest.
        /// </summary>
        public void ProcessRequest(HttpContext context) {
            throw new InvalidOperationException();
        }
    }
}
