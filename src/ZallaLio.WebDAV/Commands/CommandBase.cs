using System.IO;
using System.Web;
using System.Xml;
using RenbeRix.HelperClasses.WebDAV;
using RenbeRix.HelperClasses.WebDAV.HelperClasses;
using RenbeRix.HelperClasses.WebDAV.Property;
using RenbeRix.HelperClasses.WebDAV.Providers;
using RenbeRix.HelperClasses.WebDAV.Resources;
using ZallaLio.WebDAV.Exceptions;
using ZallaLio.WebDAV.Types;

namespace ZallaLio.WebDAV.Commands
{
    /// <summary>
    /// Base of the commands the request handler runs: Parse reads the request, Process answers it
    /// through the resource provider of the request's path.
    /// </summary>
    public abstract class CommandBase
    {
        private ResourceProviderBase _provider;

        protected CommandBase(HttpApplication context, RequestSettings settings)
        {
            Context = context;
            Settings = settings;
        }

        /// <summary>
        /// The application of the current request
        /// </summary>
        protected HttpApplication Context { get; private set; }

        /// <summary>
        /// Settings of the request (the login it was authenticated with)
        /// </summary>
        protected RequestSettings Settings { get; private set; }

        /// <summary>
        /// The provider for the request's path: the one a GetProvider subscriber returns, else the
        /// one the ProviderFactory picks (it throws WebDAVInvalidPathException for unknown paths).
        /// </summary>
        protected ResourceProviderBase Provider
        {
            get
            {
                if (_provider == null)
                {
                    string path = Context.RelativeFilePath();
                    _provider = WebDAVModule.OnGetProvider(new GetProviderRequestArgs(path, Context, Settings))
                        ?? ProviderFactory.GetProvider(path, Context, Settings);
                }
                return _provider;
            }
        }

        /// <summary>
        /// Reads the request
        /// </summary>
        public abstract void Parse();

        /// <summary>
        /// Answers the request
        /// </summary>
        public abstract CommandResult Process();

        /// <summary>
        /// The request body as text
        /// </summary>
        protected string ReadBody()
        {
            Context.Request.InputStream.Seek(0, SeekOrigin.Begin);
            using (var reader = new StreamReader(Context.Request.InputStream, Context.Request.ContentEncoding))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// The request body as XML, or null for an empty body; a body that is not XML is a bad command.
        /// </summary>
        protected XmlDocument ReadXmlBody()
        {
            string body = ReadBody();
            if (body.Trim().Length == 0)
                return null;
            var doc = new XmlDocument();
            // No resolver: DTDs and external entities of the body are not fetched.
            doc.XmlResolver = null;
            try
            {
                doc.LoadXml(body);
            }
            catch (XmlException ex)
            {
                throw new WebDAVBadCommandException(ex.Message);
            }
            return doc;
        }

        /// <summary>
        /// The properties named by the children of a prop element
        /// </summary>
        protected static WebDAVPropertyCollection ReadPropertyNames(XmlNode prop)
        {
            var list = new WebDAVPropertyCollection();
            foreach (XmlNode node in prop.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                    list.Add(new RenbeRix.HelperClasses.WebDAV.Property.WebDAVProperty(node.LocalName, node.NamespaceURI, ""));
            }
            return list;
        }

        /// <summary>
        /// The request's path as the resources name it (decoded, without a trailing '/')
        /// </summary>
        protected string RequestPath
        {
            get { return NormalizePath(Context.Request.Path); }
        }

        /// <summary>
        /// A path or href decoded and without a trailing '/', for comparing with resource paths
        /// </summary>
        protected static string NormalizePath(string path)
        {
            path = HttpUtility.UrlDecode(path ?? "");
            // An absolute href (http://host/path) names the same resource as its path.
            int scheme = path.IndexOf("://");
            if (scheme >= 0)
            {
                int slash = path.IndexOf('/', scheme + 3);
                path = slash >= 0 ? path.Substring(slash) : "/";
            }
            return path.TrimEnd('/');
        }

        /// <summary>
        /// The resource of the provider the request path names: its own collection, one of its
        /// collections or one of its files; null when none has that path.
        /// </summary>
        protected WebDAVResource FindResource(string path)
        {
            path = NormalizePath(path);
            if (NormalizePath(Provider.SelfCollection.ResourcePath).EqualsInvariant(path))
                return Provider.SelfCollection;
            foreach (WebDAVResource resource in Provider.CollectionResources)
                if (NormalizePath(resource.ResourcePath).EqualsInvariant(path))
                    return resource;
            foreach (WebDAVResource resource in Provider.FileResources)
                if (NormalizePath(resource.ResourcePath).EqualsInvariant(path))
                    return resource;
            return null;
        }

        /// <summary>
        /// Starts a multistatus answer on a new writer
        /// </summary>
        protected static global::ZallaLio.Config.Logging.XmlLogWriter StartMultiStatus(StringWriter output)
        {
            var writer = new global::ZallaLio.Config.Logging.XmlLogWriter(output);
            writer.Formatting = Formatting.Indented;
            writer.WriteStartElement(Namespaces.GetPrefix(Namespaces.DAV), "multistatus", Namespaces.DAV);
            writer.WriteAttributeString("xmlns", Namespaces.GetPrefix(Namespaces.CalDAV), null, Namespaces.CalDAV);
            writer.WriteAttributeString("xmlns", Namespaces.GetPrefix(Namespaces.CardDAV), null, Namespaces.CardDAV);
            writer.WriteAttributeString("xmlns", Namespaces.GetPrefix(Namespaces.CalServer), null, Namespaces.CalServer);
            writer.WriteAttributeString("xmlns", Namespaces.GetPrefix(Namespaces.AppleICal), null, Namespaces.AppleICal);
            return writer;
        }

        /// <summary>
        /// Closes the multistatus answer and returns it as a 207 result
        /// </summary>
        protected static CommandResult EndMultiStatus(global::ZallaLio.Config.Logging.XmlLogWriter writer, StringWriter output)
        {
            writer.WriteEndElement();
            writer.Flush();
            return new CommandResult() { ResultCode = 207, ResultXML = output.ToString() };
        }

        /// <summary>
        /// Writes a response element for an href with a status alone (such as a missing resource)
        /// </summary>
        protected static void WriteStatusResponse(XmlTextWriter writer, string href, string status)
        {
            writer.WriteStartElement("response", Namespaces.DAV);
            writer.WriteElementString("href", Namespaces.DAV, href);
            writer.WriteElementString("status", Namespaces.DAV, status);
            writer.WriteEndElement();
        }
    }
}
