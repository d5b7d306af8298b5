using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace WebHost
{
    /// <summary>
    /// Serves an ASP.NET site folder on http://127.0.0.1:PORT/ through HttpListener.
    /// Usage: mono WebHost.exe [siteFolder] [port]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string site = Path.GetFullPath(args.Length > 0 ? args[0] : "src/RenbeRix");
            int port = args.Length > 1 ? int.Parse(args[1]) : 8080;
            // ASP.NET unloads the site's domain when its bin or web.config changes: the host then
            // starts the site again in a new domain.
            while (true)
            {
                SiteHost host = (SiteHost)ApplicationHost.CreateApplicationHost(typeof(SiteHost), "/", site);
                host.Start(port);
                Console.WriteLine("Serving " + site + " on http://127.0.0.1:" + port + "/");
                try
                {
                    while (host.IsListening)
                        Thread.Sleep(1000);
                }
                catch (AppDomainUnloadedException)
                {
                }
            }
        }
    }

    /// <summary>The listener, living in the site's application domain.</summary>
    public class SiteHost : MarshalByRefObject
    {
        private HttpListener listener;

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void Start(int port)
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public bool IsListening
        {
            get { return listener.IsListening; }
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(delegate { HttpRuntime.ProcessRequest(new ListenerWorkerRequest(context)); });
            }
        }
    }

    /// <summary>One request of HttpListener handed to ASP.NET: request line, headers and body in, status, headers and body out.</summary>
    public class ListenerWorkerRequest : SimpleWorkerRequest
    {
        private readonly HttpListenerContext context;
        private readonly byte[] body;
        private readonly string uriPath;

        public ListenerWorkerRequest(HttpListenerContext context)
            : base(context.Request.Url.AbsolutePath.TrimStart('/'), context.Request.Url.Query.TrimStart('?'), TextWriter.Null)
        {
            this.context = context;
            MemoryStream buffer = new MemoryStream();
            context.Request.InputStream.CopyTo(buffer);
            body = buffer.ToArray();
            // A folder ("/m/") is served by its Default.aspx, as a web server's default document.
            uriPath = context.Request.Url.AbsolutePath;
            if (uriPath.EndsWith("/") && File.Exists(Path.Combine(HttpRuntime.AppDomainAppPath, uriPath.TrimStart('/'), "Default.aspx")))
                uriPath += "Default.aspx";
        }

        // "/dir/page.asmx/Method": the file is up to the first ".as?x" segment, the rest is path info.
        private string FilePath
        {
            get
            {
                string path = uriPath;
                int i = path.IndexOf('.');
                int slash = i < 0 ? -1 : path.IndexOf('/', i);
                return slash < 0 ? path : path.Substring(0, slash);
            }
        }

        public override string GetUriPath() { return uriPath; }
        public override string GetFilePath() { return FilePath; }
        public override string GetPathInfo() { return uriPath.Substring(FilePath.Length); }
        public override string GetFilePathTranslated() { return Path.Combine(HttpRuntime.AppDomainAppPath, FilePath.TrimStart('/')); }
        public override string GetHttpVerbName() { return context.Request.HttpMethod; }
        public override string GetRawUrl() { return context.Request.RawUrl; }
        public override string GetRemoteAddress() { return context.Request.RemoteEndPoint.Address.ToString(); }
        public override int GetLocalPort() { return context.Request.LocalEndPoint.Port; }
        public override byte[] GetPreloadedEntityBody() { return body; }
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }

        public override string GetKnownRequestHeader(int index)
        {
            return context.Request.Headers[GetKnownRequestHeaderName(index)];
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return context.Request.Headers[name];
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            string[][] headers = new string[context.Request.Headers.Count][];
            for (int i = 0; i < headers.Length; i++)
                headers[i] = new[] { context.Request.Headers.GetKey(i), context.Request.Headers.Get(i) };
            return headers;
        }

        public override void SendStatus(int statusCode, string statusDescription)
        {
            context.Response.StatusCode = statusCode;
            context.Response.StatusDescription = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            if (name.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                context.Response.ContentLength64 = long.Parse(value);
            else if (!name.Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
                context.Response.AppendHeader(name, value);
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            if (!closed)
                context.Response.OutputStream.Write(data, 0, length);
        }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (FileStream file = File.OpenRead(filename))
            {
                byte[] data = new byte[length];
                file.Seek(offset, SeekOrigin.Begin);
                SendResponseFromMemory(data, file.Read(data, 0, data.Length));
            }
        }

        public override void FlushResponse(bool finalFlush)
        {
            if (!closed)
                context.Response.OutputStream.Flush();
        }

        // Response.Close() (a download page's end) ends the response here: what the page renders after it is dropped,
        // as a closed connection drops it, so it does not run past Content-Length into the next response.
        private bool closed;

        public override void CloseConnection()
        {
            EndOfRequest();
            closed = true;
        }

        public override void EndOfRequest()
        {
            if (!closed)
                context.Response.Close();
        }
    }
}
