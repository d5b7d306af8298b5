using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Web;

namespace EvbeDex.Web.HttpModules.HttpCompress
{
    /// <summary>
    /// Compresses responses with gzip or deflate when the client accepts it, except for requests
    /// whose path contains one of <see cref="ExcludedPaths"/> (protocols whose clients expect a
    /// plain body), for images, and for the .axd resources, which ASP.NET compresses itself.
    /// </summary>
    public class HttpCompressModule : IHttpModule
    {
        public static readonly List<string> ExcludedPaths = new List<string>();

        public void Init(HttpApplication context)
        {
            context.PostRequestHandlerExecute += OnPostRequestHandlerExecute;
        }

        private void OnPostRequestHandlerExecute(object sender, EventArgs e)
        {
            HttpApplication app = (HttpApplication)sender;
            HttpRequest request = app.Request;
            HttpResponse response = app.Response;

            string path = request.Url.AbsolutePath;
            foreach (string excluded in ExcludedPaths)
                if (path.IndexOf(excluded, StringComparison.OrdinalIgnoreCase) >= 0)
                    return;
            if (path.EndsWith(".axd", StringComparison.OrdinalIgnoreCase))
                return;
            if (response.ContentType != null && response.ContentType.StartsWith("image/", StringComparison.OrdinalIgnoreCase))
                return;

            string accept = request.Headers["Accept-Encoding"] ?? string.Empty;
            if (accept.IndexOf("gzip", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                response.Filter = new GZipStream(response.Filter, CompressionMode.Compress);
                response.AppendHeader("Content-Encoding", "gzip");
            }
            else if (accept.IndexOf("deflate", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                response.Filter = new DeflateStream(response.Filter, CompressionMode.Compress);
                response.AppendHeader("Content-Encoding", "deflate");
            }
            else
            {
                return;
            }
            response.AppendHeader("Vary", "Accept-Encoding");
        }

        public void Dispose()
        {
        }
    }
}
