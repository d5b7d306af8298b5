namespace TcpServerLib.LDAP.ClientApplications.SearchUtils
{
    /// <summary>
    /// The context tags of a substrings filter's choices: initial, any and final (RFC 4511, section 4.5.1).
    /// </summary>
    internal enum SubstringFilterMap
    {
        Prefix      = 0,
        AnyMiddle   = 1,
        Suffix      = 2
    }
}
