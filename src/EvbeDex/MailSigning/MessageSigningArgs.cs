namespace EvbeDex.MailSigning
{
    public class MessageSigningArgs
    {
        public MessageSigningHeaderOptions headerOption = MessageSigningHeaderOptions.AllNonRepeatable;
        public string[] specifiedHeaders = new string[0];
    }
}
