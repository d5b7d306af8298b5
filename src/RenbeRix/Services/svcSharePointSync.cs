/*
 * Exposes SOAP web methods under the SharePoint SOAP namespace. GetList and
 * GetListItemChangesSinceToken pass their work to StsWebService. A lazily built static XmlDocument
 * and two namespace managers share one name table, and private helpers format log text.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Xml;
using System.Xml.Serialization;
using RenbeRix.Services.StsSync;
using EvbeDex.Common.Attributes;

namespace RenbeRix.Services
{
    [WebService(Namespace = "http://schemas.microsoft.com/sharepoint/soap/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    [WebServiceNoDocument]
    public class svcSharePointSync : WebService
    {
        /// <summary>
        /// Static, so it is shared by every instance and request; the XmlDoc getter creates it
        /// together with both namespace managers.
        /// </summary>
        private static XmlDocument _xmlDoc;
        private static XmlNamespaceManager _nsm;



        /// <summary>
        /// Maps the prefix "s" to the same namespace that _nsm holds as its default, for XPath
        /// queries that need a prefix.
        /// </summary>
        private static XmlNamespaceManager _snsm;

        /// <summary>
        /// Produces "TypeName - MethodName: (args)", or "" when method is null; arguments must not
        /// be null because ToArray is called on it.
        /// </summary>
        private string CreateLogString(System.Reflection.MethodBase method, System.Collections.Generic.List<string> arguments)
        {
            string arg = ListToString(arguments.ToArray());
            if (method != null)
            {
                return this.GetType().Name + " - " + method.Name + ": " + arg;
            }

            return "";
        }

        /// <summary>
        /// Example: ["a", "b"] gives "(a, b, )", keeping the last separator; null gives "".
        /// </summary>
        private string ListToString(string[] items)
        {
            if (items != null)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder("(");
                foreach (string item in items)
                {
                    sb.Append(item + ", ");
                }

                sb.Append(")");
                return sb.ToString();
            }
            return "";
        }

        private static XmlDocument XmlDoc
        {
            get
            {
                if (_xmlDoc == null)
                {
                    _xmlDoc = new XmlDocument();
                    _nsm = new XmlNamespaceManager(_xmlDoc.NameTable);
                    _nsm.AddNamespace(string.Empty, "http://schemas.microsoft.com/sharepoint/soap/");
                    _snsm = new XmlNamespaceManager(_xmlDoc.NameTable);
                    _snsm.AddNamespace("s", _nsm.DefaultNamespace);
                }

                return _xmlDoc;
            }
        }

        /// <summary>
        /// Does not trigger initialization, so this is null until XmlDoc or Snsm has been read.
        /// </summary>
        private static XmlNamespaceManager Nsm
        {
            get
            {
                return _nsm;
            }
        }

        private static XmlNamespaceManager Snsm
        {
            get
            {
                if (_snsm == null)
                {
                    // Called only so the XmlDoc getter runs and fills _snsm.
                    XmlDoc.ToString();
                }

                return _snsm;
            }
        }

        [WebMethod]
        public XmlNode GetList(string listName)
        {
            // Passes the current request's application path along with the list name.
            return (XmlNode)StsWebService.GetList(listName, this.Context.Request.ApplicationPath);
        }

        [WebMethod]
        public XmlNode UpdateListItems(string listName, XmlNode updates)
        {
            return null;
        }

        [WebMethod]
        public XmlNode GetListItemChangesSinceToken(string listName, string changeToken)
        {
            // Passes on only listName and changeToken; the other parameters are given null or an
            // empty string.
            return StsWebService.GetListItemChangesSinceToken(listName, null, null, null, "", null, changeToken, null);
        }
    }
}
