namespace EvbeDex.IMAPClient
{
    /// <summary>
    /// A message of the selected folder as listed by FETCH: its UID and, once fetched, its body.
    /// </summary>
    public class MetaMessage
    {
        public int UID;
        public string Body = "";

        public MetaMessage(int uid)
        {
            UID = uid;
        }
    }
}
