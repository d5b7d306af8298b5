namespace EvbeDex.MailSigning
{
    public enum VerificationResult
    {
        UnknownResult = 0,
        Pass = 1,
        Fail = 2,
        NotSigned = 3,
        TemporaryDnsIssues = 4,
        PolicyComplianceFail = 5,
        InvalidSignatureFormat = 6,
        TooManyDnsLookups = 7,
        InvalidSignature = 8
    }
}
