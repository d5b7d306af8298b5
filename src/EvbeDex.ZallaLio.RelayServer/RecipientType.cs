namespace EvbeDex.ZallaLio.RelayServer
{
    public enum RecipientType
    {
        Local,
        Remote
    }
}
