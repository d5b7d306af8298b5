namespace EvbeDex.MailSigning
{
    /// <summary>
    /// Where a verifier finds the public key: a DNS TXT record at selector._domainkey.domain.
    /// </summary>
    public enum PublicKeyQueryMethod
    {
        Dns = 0
    }
}
