namespace TcpServerLib.LDAP.ClientApplications.SearchUtils
{
    /// <summary>
    /// The context tags of the LDAP search Filter choice (RFC 4511, section 4.5.1).
    /// </summary>
    internal enum FilterType
    {
        And             = 0,
        Or              = 1,
        Not             = 2,
        EqualityMatch   = 3,
        Substrings      = 4,
        GreaterOrEqual  = 5,
        LessOrEqual     = 6,
        Present         = 7,
        ApproxMatch     = 8,
        ExtensibleMatch = 9
    }
}
