// Stands in for an Exchange server's web service (EWS): answers SyncFolderHierarchy, FindFolder, FindItem and
// GetItem, the calls of the service's Exchange import, over HTTP with Basic sign-in, from a folder. Each
// subfolder is a mailbox folder (Contacts, Calendar, Tasks by name, any other a mail folder); its *.eml files
// are messages, its *.xml files items as EWS writes them (a t:Contact, t:CalendarItem...). Ids are the paths.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace EwsEndpoint
{
    public class Endpoint
    {
        static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace t = "http://schemas.microsoft.com/exchange/services/2006/types";
        static readonly XNamespace m = "http://schemas.microsoft.com/exchange/services/2006/messages";

        readonly string root;
        readonly string user;
        readonly string password;
        readonly HttpListener listener = new HttpListener();

        public string Prefix { get; private set; }

        public Endpoint(string root, string user, string password, string prefix)
        {
            this.root = Path.GetFullPath(root);
            this.user = user;
            this.password = password;
            Prefix = prefix;
            listener.Prefixes.Add(prefix);
            listener.AuthenticationSchemes = AuthenticationSchemes.Basic;
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnContext, null);
        }

        void OnContext(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return; // stopped
            }
            try { Answer(context); }
            catch (Exception) { }
        }

        public void Stop()
        {
            listener.Close();
        }

        void Answer(HttpListenerContext context)
        {
            HttpListenerBasicIdentity identity = context.User == null ? null : context.User.Identity as HttpListenerBasicIdentity;
            string name = identity == null ? null : identity.Name.Substring(identity.Name.IndexOf('\\') + 1);
            if (name != user || identity.Password != password)
            {
                context.Response.StatusCode = 401;
                context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"EWS\"");
                context.Response.Close();
                return;
            }
            XElement body;
            try
            {
                body = Answer(XDocument.Load(context.Request.InputStream).Root.Element(soap + "Body").Elements().First());
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                body = new XElement(soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", ex.Message));
            }
            byte[] bytes = Encoding.UTF8.GetBytes(new XDocument(new XElement(soap + "Envelope", new XElement(soap + "Body", body))).ToString());
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        XElement Answer(XElement request)
        {
            XElement body;
            switch (request.Name.LocalName)
            {
                case "SyncFolderHierarchy":
                    body = Response("SyncFolderHierarchy", new XElement(m + "Changes",
                        Folders().Select(f => new XElement(t + "Create", Folder(f)))));
                    break;
                case "FindFolder":
                    body = Response("FindFolder", new XElement(m + "RootFolder", new XElement(t + "Folders", Folders().Select(Folder))));
                    break;
                case "FindItem":
                    body = Response("FindItem", new XElement(m + "RootFolder", new XElement(t + "Items",
                        request.Descendants(t + "FolderId").SelectMany(id => Items(Resolve(id))).Select(i => new XElement(Item(i).Name, ItemId(i))))));
                    break;
                case "GetItem":
                    body = Response("GetItem", new XElement(m + "Items", request.Descendants(t + "ItemId").Select(id => Item(Resolve(id)))));
                    break;
                default:
                    throw new NotSupportedException(request.Name.LocalName);
            }
            return body;
        }

        static XElement Response(string operation, XElement content)
        {
            return new XElement(m + operation + "Response", new XElement(m + "ResponseMessages",
                new XElement(m + operation + "ResponseMessage", new XAttribute("ResponseClass", "Success"), new XElement(m + "ResponseCode", "NoError"), content)));
        }

        string[] Folders()
        {
            return Directory.GetDirectories(root, "*", SearchOption.AllDirectories).OrderBy(f => f).ToArray();
        }

        string Id(string path)
        {
            return path.Substring(root.Length + 1).Replace(Path.DirectorySeparatorChar, '/');
        }

        string Resolve(XElement id)
        {
            string path = Path.GetFullPath(Path.Combine(root, (string)id.Attribute("Id")));
            if (!path.StartsWith(root + Path.DirectorySeparatorChar) || !(File.Exists(path) || Directory.Exists(path)))
                throw new FileNotFoundException((string)id.Attribute("Id"));
            return path;
        }

        XElement Folder(string path)
        {
            string name = Path.GetFileName(path);
            string parent = Path.GetDirectoryName(path);
            string[] kind = name == "Contacts" ? new[] { "ContactsFolder", "IPF.Contact" }
                : name == "Calendar" ? new[] { "CalendarFolder", "IPF.Appointment" }
                : name == "Tasks" ? new[] { "TasksFolder", "IPF.Task" }
                : new[] { "Folder", "IPF.Note" };
            return new XElement(t + kind[0],
                new XElement(t + "FolderId", new XAttribute("Id", Id(path))),
                new XElement(t + "ParentFolderId", new XAttribute("Id", parent == root ? "root" : Id(parent))),
                new XElement(t + "FolderClass", kind[1]),
                new XElement(t + "DisplayName", name));
        }

        static string[] Items(string folder)
        {
            return Directory.GetFiles(folder, "*.eml").Concat(Directory.GetFiles(folder, "*.xml")).OrderBy(f => f).ToArray();
        }

        XElement ItemId(string path)
        {
            return new XElement(t + "ItemId", new XAttribute("Id", Id(path)));
        }

        XElement Item(string path)
        {
            if (path.EndsWith(".eml"))
                return new XElement(t + "Message", ItemId(path),
                    new XElement(t + "MimeContent", new XAttribute("CharacterSet", "UTF-8"), Convert.ToBase64String(File.ReadAllBytes(path))),
                    new XElement(t + "DateTimeReceived", File.GetLastWriteTimeUtc(path).ToString("yyyy-MM-ddTHH:mm:ssZ")));
            XElement item = XElement.Load(path);
            item.AddFirst(ItemId(path));
            return item;
        }
    }
}
