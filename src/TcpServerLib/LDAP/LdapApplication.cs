namespace TcpServerLib.LDAP
{
    /// <summary>
    /// The LDAP protocolOp application tags (RFC 4511, section 4.2 onwards).
    /// </summary>
    internal enum LdapApplication
    {
        BindRequest             = 0,
        BindResponse            = 1,
        UnbindRequest           = 2,
        SearchRequest           = 3,
        SearchResultEntry       = 4,
        SearchResultDone        = 5,
        ModifyRequest           = 6,
        ModifyResponse          = 7,
        AddRequest              = 8,
        AddResponse             = 9,
        DelRequest              = 10,
        DelResponse             = 11,
        ModifyDNRequest         = 12,
        ModifyDNResponse        = 13,
        CompareRequest          = 14,
        CompareResponse         = 15,
        AbandonRequest          = 16,
        SearchResultReference   = 19,
        ExtendedRequest         = 23,
        ExtendedResponse        = 24,
        IntermediateResponse    = 25
    }
}
