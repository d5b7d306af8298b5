using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Xml;
using RenbeRix.HelperClasses.WebDAV.HelperClasses;
using RenbeRix.HelperClasses.WebDAV.Property;
using RenbeRix.HelperClasses.WebDAV.Resources;
using ZallaLio.WebDAV.Exceptions;
using ZallaLio.WebDAV.HelperClasses;
using ZallaLio.WebDAV.Types;

namespace ZallaLio.WebDAV.Commands
{
    /// <summary>
    /// REPORT: the CalDAV (RFC 4791 7.8, 7.9) and CardDAV (RFC 6352 8.6, 8.7) query and multiget
    /// reports over the files of the path's provider.
    /// </summary>
    public class ReportCommand : CommandBase
    {
        private string _report;
        private WebDAVPropertyCollection _requested;
        private PropFindType _requestType = PropFindType.AllProperties;
        private List<string> _hrefs = new List<string>();
        private CalQueryFilter _calFilter;
        private ABQueryFilter _abFilter;

        public ReportCommand(HttpApplication context, RequestSettings settings)
            : base(context, settings)
        {
        }

        public override void Parse()
        {
            XmlDocument doc = ReadXmlBody();
            if (doc == null)
                throw new WebDAVBadCommandException("REPORT without a body");
            XmlElement root = doc.DocumentElement;
            _report = root.LocalName;
            bool calendar = root.NamespaceURI == Namespaces.CalDAV && (_report == "calendar-query" || _report == "calendar-multiget");
            bool addressBook = root.NamespaceURI == Namespaces.CardDAV && (_report == "addressbook-query" || _report == "addressbook-multiget");
            if (!calendar && !addressBook)
                throw new WebDAVBadCommandException("Unsupported report " + root.NamespaceURI + root.LocalName);

            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element)
                    continue;
                if (node.NamespaceURI == Namespaces.DAV)
                {
                    switch (node.LocalName)
                    {
                        case "prop":
                            _requestType = PropFindType.NamedProperties;
                            _requested = ReadPropertyNames(node);
                            break;
                        case "propname":
                            _requestType = PropFindType.PropertyNames;
                            break;
                        case "allprop":
                            _requestType = PropFindType.AllProperties;
                            break;
                        case "href":
                            _hrefs.Add(node.InnerText.Trim());
                            break;
                    }
                }
                else if (node.LocalName == "filter")
                {
                    if (calendar)
                        _calFilter = ReadCalFilter((XmlElement)node);
                    else
                        _abFilter = ReadABFilter((XmlElement)node);
                }
            }
        }

        public override CommandResult Process()
        {
            var output = new StringWriter();
            var writer = StartMultiStatus(output);
            if (_report.EndsWith("-multiget"))
            {
                // Each href is answered: its resource, or 404 when the provider has none there.
                foreach (string href in _hrefs)
                {
                    WebDAVResource resource = FindResource(href);
                    if (resource == null)
                        WriteStatusResponse(writer, href, ResponseCodes._404);
                    else
                        XmlHelper.AddResourceItem(resource, _requested, writer, _requestType);
                }
            }
            else
            {
                foreach (WebDAVResource resource in Provider.FileResources)
                {
                    bool meets = _calFilter != null ? resource.MeetsCalQueryFilter(_calFilter)
                        : _abFilter != null ? resource.MeetsABQueryFilter(_abFilter) : true;
                    if (meets)
                        XmlHelper.AddResourceItem(resource, _requested, writer, _requestType);
                }
            }
            return EndMultiStatus(writer, output);
        }

        /// <summary>
        /// A calendar filter element and its children as a CalQueryFilter tree
        /// </summary>
        private static CalQueryFilter ReadCalFilter(XmlElement element)
        {
            var filter = new CalQueryFilter();
            switch (element.LocalName)
            {
                case "filter":
                    filter.Type = CalQueryFilterType.Filter;
                    break;
                case "comp-filter":
                    filter.Type = CalQueryFilterType.Comp;
                    filter.Attributes["name"] = element.GetAttribute("name");
                    break;
                case "prop-filter":
                    filter.Type = CalQueryFilterType.Prop;
                    filter.Attributes["name"] = element.GetAttribute("name");
                    break;
                case "param-filter":
                    filter.Type = CalQueryFilterType.Param;
                    filter.Attributes["name"] = element.GetAttribute("name");
                    break;
                case "time-range":
                    filter.Type = CalQueryFilterType.TimeRange;
                    filter.Attributes["start"] = element.GetAttribute("start");
                    filter.Attributes["end"] = element.GetAttribute("end");
                    break;
                case "text-match":
                    filter.Type = CalQueryFilterType.Text;
                    filter.Attributes["negate"] = element.GetAttribute("negate-condition");
                    filter.Attributes["text"] = element.InnerText;
                    break;
                default:
                    // is-not-defined and unknown elements
                    filter.Type = CalQueryFilterType.NotDefined;
                    break;
            }
            foreach (XmlNode node in element.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                    filter.SubQueries.Add(ReadCalFilter((XmlElement)node));
            }
            return filter;
        }

        /// <summary>
        /// An address-book filter element and its children as an ABQueryFilter tree. "binaryop"
        /// is "and" for test="allof" and "or" for the default anyof.
        /// </summary>
        private static ABQueryFilter ReadABFilter(XmlElement element)
        {
            var filter = new ABQueryFilter();
            switch (element.LocalName)
            {
                case "filter":
                    filter.Type = ABQueryFilterType.Filter;
                    filter.Attributes["binaryop"] = element.GetAttribute("test") == "allof" ? "and" : "or";
                    break;
                case "prop-filter":
                    filter.Type = ABQueryFilterType.Prop;
                    filter.Attributes["name"] = element.GetAttribute("name");
                    filter.Attributes["binaryop"] = element.GetAttribute("test") == "allof" ? "and" : "or";
                    break;
                case "param-filter":
                    filter.Type = ABQueryFilterType.Param;
                    filter.Attributes["name"] = element.GetAttribute("name");
                    break;
                case "text-match":
                    filter.Type = ABQueryFilterType.Text;
                    string matchType = element.GetAttribute("match-type");
                    filter.Attributes["type"] = matchType.HasValue() ? matchType : "contains";
                    filter.Attributes["negate"] = element.GetAttribute("negate-condition");
                    filter.Attributes["text"] = element.InnerText;
                    break;
                default:
                    // is-not-defined and unknown elements
                    filter.Type = ABQueryFilterType.NotDefined;
                    break;
            }
            foreach (XmlNode node in element.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                    filter.SubQueries.Add(ReadABFilter((XmlElement)node));
            }
            return filter;
        }
    }
}
