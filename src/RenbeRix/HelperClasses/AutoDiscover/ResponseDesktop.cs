using System.Xml.Serialization;

namespace RenbeRix.HelperClasses.AutoDiscover
{
    public class ResponseDesktop
    {
        public Account Account = new Account();
        public UserResponse User = new UserResponse();
    }

    public class Server
    {
        public string Url;
        public string Name;
        public AccountType Type = AccountType.MobileSync;
    }
    public class Settings
    {
        public Server Server = new Server();
    }

    public class UserResponse
    {
        /// <summary>
        /// Element order in the XML follows the order these fields are declared.
        /// </summary>
        public string AutoDiscoverSMTPAddress;
        public string DefaultABView;
        public string DeploymentId;
        public string EMailAddress;

        public string LegacyDN;

        /// <summary>
        /// XmlSerializer writes a member only when its matching "Specified" property is true, so
        /// LegacyDN is left out when it is null or empty. XmlIgnore keeps this flag out of the XML.
        /// </summary>
        [XmlIgnore]
        public bool LegacyDNSpecified
        {
            get { return (!string.IsNullOrEmpty(LegacyDN)); }
        }

        [XmlIgnore]
        public bool AutoDiscoverSMTPAddressSpecified
        {
            get { return (!string.IsNullOrEmpty(AutoDiscoverSMTPAddress)); }
        }

        [XmlIgnore]
        public bool DeploymentIdSpecified
        {
            get { return (!string.IsNullOrEmpty(DeploymentId)); }
        }

        [XmlIgnore]
        public bool DefaultABViewSpecified
        {
            get { return (!string.IsNullOrEmpty(DefaultABView)); }
        }

        [XmlIgnore]
        public bool EMailAddressSpecified
        {
            get { return (!string.IsNullOrEmpty(EMailAddress)); }
        }

        /// <summary>
        /// DisplayName has no Specified flag and starts as "", so it is always written, even as an
        /// empty element.
        /// </summary>
        public string DisplayName = "";
    }
}
