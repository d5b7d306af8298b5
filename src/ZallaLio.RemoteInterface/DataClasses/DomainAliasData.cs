using System;
using System.Web;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    ///     Contains the Name of an alias
    /// </summary>
    [Serializable]
    public class DomainAliasData
    {
        /// <summary>
        ///     Name of the Alias
        /// </summary>
        public string Name
        {
            // Returns the backing field, which starts empty and can be set to null.
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        ///     Image which represents an alias
        /// </summary>
        public string Img
        {
            // Always the same image name, whatever alias this is.
            get { return "Aliases.gif"; }
        }

        /// <summary>
        ///     Domain the Alias is tied to
        /// </summary>
        public string DomainName
        {
            get { return domainName; }
            set { domainName = value; }
        }

        /// <summary>
        ///     Represents the Url of the dialog in the WebUI. Used for generating data in the WebUI
        /// </summary>
        public string Url
        {
            // Url-encodes the name so characters such as "&" or spaces do not break the query
            // string. A null name becomes an empty edit value.
            get { return "frmDomainAliases.aspx?edit=" + HttpUtility.UrlEncode(Name); }
        }

        /// <summary> Stores the name of the domain alias </summary>
        protected string name = "";

        /// <summary> Stores the name of the domain </summary>
        protected string domainName = "";

        /// <summary>
        /// A parameterless constructor, needed by serializers and data binding that create an
        /// instance and then set its properties.
        /// </summary>
        public DomainAliasData()
        {
        }

        /// <summary>
        ///     Creates an instance of DomainAliasData Object
        /// </summary>
        /// <param name="name"> Name of the Domain Alias </param>
        /// <param name="domainName"> Domain Name which the Alias is Tied to </param>
        public DomainAliasData(string name, string domainName)
        {
            // Writes the backing fields directly, so values are stored exactly as passed.
            this.name = name;
            this.domainName = domainName;
        }
    }
}
