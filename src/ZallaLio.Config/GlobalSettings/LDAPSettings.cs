using System;

namespace ZallaLio.Config.GlobalSettings
{
    /// <summary>
    /// Settings of the LDAP listener. Timeouts are in seconds.
    /// </summary>
    [Serializable]
    public class LDAPSettings
    {
        public int LDAP_Port = 389;
        /// <summary>
        /// 60 and 10 seconds, the LDAP server's own defaults.
        /// </summary>
        public int LDAP_SessionIdleTimeout = 60;
        public int LDAP_CommandIdleTimeout = 10;
        public bool LDAP_DisallowOptOut = true;
        public bool showAliasAndListInLDAP = false;
    }
}
