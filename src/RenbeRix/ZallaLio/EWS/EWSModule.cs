/*
 * Guards requests for files whose name ends in "exchange.asmx" with Basic authentication. During
 * authentication, a request without a header starting with "Basic" is answered with 401 and
 * completed early. At end of request, a 401 that carries the "Access Denied" description gets a
 * WWW-Authenticate header, which tells the client to use Basic.
 */
using System;
using System.Web;
using EvbeDex.Common;
using EvbeDex.Common.XSS;

namespace ZallaLio.EWS
{
    public class EWSModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
            context.BeginRequest += new EventHandler(context_BeginRequest);
            context.EndRequest += new EventHandler(context_EndRequest);
            context.AuthenticateRequest += new EventHandler(context_AuthenticateRequest);
        }

        public void Dispose()
        {

        }


        void context_BeginRequest(object source, EventArgs e)
        {

        }

        void context_AuthenticateRequest(object sender, EventArgs e) 
        {
            HttpApplication app = sender as HttpApplication;
            HttpContext ctx = app.Context;
            if (System.Web.VirtualPathUtility.GetFileName(ctx.Request.FilePath).ToLowerInvariant().EndsWith("exchange.asmx"))
            {
                string authHeader = HttpContext.Current.Request.Headers["Authorization"];
                // The check looks only at the scheme prefix. The credentials themselves are not
                // checked here.
                if (String.IsNullOrEmpty(authHeader) || !authHeader.StartsWith("Basic"))
                {
                    RejectWith401(app);
                    return; 
                }
            }
        }

        void context_EndRequest(object source, EventArgs e)
        {
            HttpApplication app = source as HttpApplication;
            HttpContext ctx = app.Context;
            if (System.Web.VirtualPathUtility.GetFileName(ctx.Request.FilePath).ToLowerInvariant().EndsWith("exchange.asmx"))
            {
                // CompleteRequest in RejectWith401 still lets EndRequest run, so this header is
                // added to the 401 set there, matched by its description.
                if (ctx.Response.StatusCode == 401 && ctx.Response.StatusDescription == "Access Denied")
                {
                    ctx.Response.AppendHeader("WWW-Authenticate", "Basic realm=\"ExchangeWebServices\"");
                }
            }
        }

        private static void RejectWith401(HttpApplication app)
        {
            app.Response.StatusCode = 401;
            app.Response.StatusDescription = "Access Denied";
            app.Response.Write("401 Access Denied");
            // Skips the remaining pipeline steps and goes straight to EndRequest.
            app.CompleteRequest();
            return;
        }
    }
}
