/*
 * Lists LDAP search scopes, from the base object alone to its whole subtree.
 */
namespace TcpServerLib.LDAP.ClientApplications.SearchUtils
{
    internal enum SearchScope
    {
        BaseObject      = 0,
        SingleLevel     = 1,
        WholeSubtree    = 2
    }
}
