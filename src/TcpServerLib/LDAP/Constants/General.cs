/*
 * Holds the LDAP version constants 3 and 2; the private constructor blocks instances.
 */
namespace TcpServerLib.LDAP.Constants
{
    internal class General
    {
        public const int SERVER_LDAP_VERSION_CURRENT = 3;
        public const int SERVER_LDAP_VERSION_LOWEST_SUPPORTED = 2;
        private General() { }
    }
}
