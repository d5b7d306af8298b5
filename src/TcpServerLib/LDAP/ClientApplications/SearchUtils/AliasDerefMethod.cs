/*
 * Lists the alias dereferencing choices for an LDAP search, numbered zero to three.
 */
namespace TcpServerLib.LDAP.ClientApplications.SearchUtils
{
    internal enum AliasDerefMethod
    {
        Never               = 0,
        InSearching         = 1,
        FindingBaseObject   = 2,
        Always              = 3
    }
}
