using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// The admin rights of a user as they cross the remoting boundary (the mail store keeps them
    /// in SecurityFlags).
    /// </summary>
    [Serializable]
    public class SecurityFlagsData
    {
        public static SecurityFlagsData BasicUser = new SecurityFlagsData(false, false);
        public static SecurityFlagsData BasicDomainAdmin = new SecurityFlagsData(false, true);

        public SecurityFlagsData()
        {
        }

        public SecurityFlagsData(bool isSystemAdmin, bool isDomainAdmin)
        {
            IsSystemAdmin = isSystemAdmin;
            IsDomainAdmin = isDomainAdmin;
        }

        public bool IsSystemAdmin { get; set; }

        public bool IsDomainAdmin { get; set; }

        /// <summary>
        /// The one system admin of the mail store's settings (not one of the added admin logins).
        /// </summary>
        public bool IsPrimarySystemAdmin { get; set; }

        public bool IsDisabled { get; set; }

        public global::ZallaLio.Config.AuthenticationType AuthType { get; set; }

        /// <summary>
        /// Empty unless authentication goes through a Windows domain.
        /// </summary>
        public string AuthenticatingWindowsDomain { get; set; } = string.Empty;
    }
}
