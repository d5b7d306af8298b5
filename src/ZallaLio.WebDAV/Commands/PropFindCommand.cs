using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Xml;
using RenbeRix.HelperClasses.WebDAV.HelperClasses;
using RenbeRix.HelperClasses.WebDAV.Property;
using RenbeRix.HelperClasses.WebDAV.Resources;
using ZallaLio.WebDAV.Exceptions;
using ZallaLio.WebDAV.Types;

namespace ZallaLio.WebDAV.Commands
{
    /// <summary>
    /// PROPFIND (RFC 4918 9.1): the properties of the resource the path names and, unless the
    /// Depth header is 0, of its members.
    /// </summary>
    public class PropFindCommand : CommandBase
    {
        private PropFindType _requestType = PropFindType.Unknown;
        private WebDAVPropertyCollection _requested;
        private bool _depthZero;

        public PropFindCommand(HttpApplication context, RequestSettings settings)
            : base(context, settings)
        {
        }

        public override void Parse()
        {
            // A missing Depth header means infinity; the providers have one level of members.
            _depthZero = (Context.Request.Headers["Depth"] ?? "").Trim() == "0";

            XmlDocument doc = ReadXmlBody();
            // An empty body asks for all properties.
            if (doc == null)
            {
                _requestType = PropFindType.AllProperties;
                return;
            }
            XmlElement propfind = doc.DocumentElement;
            if (propfind.LocalName != "propfind" || propfind.NamespaceURI != Namespaces.DAV)
                throw new WebDAVBadCommandException("propfind element expected");
            foreach (XmlNode node in propfind.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element || node.NamespaceURI != Namespaces.DAV)
                    continue;
                switch (node.LocalName)
                {
                    case "allprop":
                        _requestType = PropFindType.AllProperties;
                        break;
                    case "propname":
                        _requestType = PropFindType.PropertyNames;
                        break;
                    case "prop":
                        _requestType = PropFindType.NamedProperties;
                        _requested = ReadPropertyNames(node);
                        break;
                }
            }
            if (_requestType == PropFindType.Unknown)
                throw new WebDAVBadCommandException("propfind without allprop, propname or prop");
        }

        public override CommandResult Process()
        {
            WebDAVResource target = FindResource(Context.Request.Path);
            if (target == null)
                throw new WebDAVInvalidPathException("No resource at " + Context.Request.Path);

            var resources = new List<WebDAVResource>();
            resources.Add(target);
            // Only the provider's own collection has members.
            if (!_depthZero && target == Provider.SelfCollection)
            {
                resources.AddRange(Provider.CollectionResources);
                resources.AddRange(Provider.FileResources);
            }

            var output = new StringWriter();
            var writer = StartMultiStatus(output);
            foreach (WebDAVResource resource in resources)
                XmlHelper.AddResourceItem(resource, _requested, writer, _requestType);
            return EndMultiStatus(writer, output);
        }
    }
}
