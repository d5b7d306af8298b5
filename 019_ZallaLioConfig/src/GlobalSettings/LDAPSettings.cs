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
        public int LDAP_SessionIdleTimeout = 0;
        public int LDAP_CommandIdleTimeout = 0;
        public bool LDAP_DisallowOptOut = true;
        public bool showAliasAndListInLDAP = false;
    }
}
