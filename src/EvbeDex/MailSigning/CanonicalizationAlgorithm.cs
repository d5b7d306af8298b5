namespace EvbeDex.MailSigning
{
    /// <summary>
    /// How a message is normalised before hashing: "simple" and "nofws" (DomainKeys), "simple"
    /// and "relaxed" (DKIM).
    /// </summary>
    public enum CanonicalizationAlgorithm
    {
        SimplePolicies = 0,
        NoWhiteSpacePolicies = 1,
        RelaxedPolicies = 2
    }
}
