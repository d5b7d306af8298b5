namespace EvbeDex.ZallaLio.RelayServer
{
    /// <summary>
    /// Settings a recipient passes on to the recipients it expands to (alias targets, forwards).
    /// </summary>
    public class InheritedRecipientSettings
    {
        public bool isForward = false;
        public string fwdDomain = "";
        public bool catchAllDescendant = false;

        public static void CopyInheritedRecipientSettings(InheritedRecipientSettings source, InheritedRecipientSettings target)
        {
            target.isForward = source.isForward;
            target.fwdDomain = source.fwdDomain;
            target.catchAllDescendant = source.catchAllDescendant;
        }
    }
}
