/*
 * HTTP endpoint for uploads: it hands the request to UploadHelper.DoUpload and turns any exception
 * into a 500 response whose body is the exception message prefixed with "Error:".
 */
using System;
using System.Web;

namespace RenbeRix.HelperClasses.FileStorage
{
    public class UploadHandler : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            try
            {
                UploadHelper.DoUpload(context);
            }
            catch (Exception ex)
            {
                ReportError(context, ex.Message);
            }
        }

        /// <summary>
        /// False makes ASP.NET create a new handler for each request rather than pooling it.
        /// </summary>
        public bool IsReusable { get { return false; } }

        private static void ReportError(HttpContext context, string message)
        {
            context.Response.StatusCode = 500;
            context.Response.Write(string.Format("Error: {0}", message));
            context.Response.Flush();
            context.Response.Close();
        }
    }
}
