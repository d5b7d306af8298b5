namespace EvbeDex.DNS
{
    public delegate void DnsLogDelegate(string logText);
}
