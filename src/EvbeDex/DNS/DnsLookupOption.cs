namespace EvbeDex.DNS
{
    /// <summary>
    /// Which name servers MXLookup asks, and in what order: the configured servers
    /// (DnsLookupLib.DnsLookup.dnsServers, the first being the primary) and the machine's own.
    /// </summary>
    public enum DnsLookupOption
    {
        UsePrimaryTryOthers = 0,
        UsePublicTryOthers = 1,
        UseSystemOnly = 2,
        UseSystemTryOthers = 3
    }
}
