namespace ZallaLio.Config
{
    /// <summary>
    /// What a trusted sender entry names: one email address, or every sender of a domain.
    /// </summary>
    public enum AddressOrDomain
    {
        Address,
        Domain
    }
}
