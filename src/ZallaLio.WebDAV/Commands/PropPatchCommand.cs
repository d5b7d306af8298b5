using System.IO;
using System.Web;
using System.Xml;
using RenbeRix.HelperClasses.WebDAV.HelperClasses;
using RenbeRix.HelperClasses.WebDAV.Property;
using ZallaLio.WebDAV.Exceptions;
using ZallaLio.WebDAV.Types;

namespace ZallaLio.WebDAV.Commands
{
    /// <summary>
    /// PROPPATCH (RFC 4918 9.2). The providers keep no settable properties, so every property the
    /// request sets or removes is answered 403 Forbidden and nothing changes.
    /// </summary>
    public class PropPatchCommand : CommandBase
    {
        private WebDAVPropertyCollection _properties = new WebDAVPropertyCollection();

        public PropPatchCommand(HttpApplication context, RequestSettings settings)
            : base(context, settings)
        {
        }

        public override void Parse()
        {
            XmlDocument doc = ReadXmlBody();
            if (doc == null || doc.DocumentElement.LocalName != "propertyupdate" || doc.DocumentElement.NamespaceURI != Namespaces.DAV)
                throw new WebDAVBadCommandException("propertyupdate element expected");
            // set and remove both hold a prop element naming the properties.
            foreach (XmlNode change in doc.DocumentElement.ChildNodes)
            {
                if (change.NodeType != XmlNodeType.Element || change.NamespaceURI != Namespaces.DAV)
                    continue;
                if (change.LocalName != "set" && change.LocalName != "remove")
                    continue;
                foreach (XmlNode prop in change.ChildNodes)
                {
                    if (prop.NodeType == XmlNodeType.Element && prop.LocalName == "prop" && prop.NamespaceURI == Namespaces.DAV)
                    {
                        foreach (var property in ReadPropertyNames(prop))
                            _properties.Add(property);
                    }
                }
            }
        }

        public override CommandResult Process()
        {
            if (FindResource(Context.Request.Path) == null)
                throw new WebDAVInvalidPathException("No resource at " + Context.Request.Path);

            var output = new StringWriter();
            var writer = StartMultiStatus(output);
            writer.WriteStartElement("response", Namespaces.DAV);
            writer.WriteElementString("href", Namespaces.DAV, Context.Request.Path);
            writer.WriteStartElement("propstat", Namespaces.DAV);
            writer.WriteStartElement("prop", Namespaces.DAV);
            foreach (var property in _properties)
                property.ToXML(writer, true);
            writer.WriteEndElement();
            writer.WriteElementString("status", Namespaces.DAV, "HTTP/1.1 403 Forbidden");
            writer.WriteEndElement();
            writer.WriteEndElement();
            return EndMultiStatus(writer, output);
        }
    }
}
