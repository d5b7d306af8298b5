namespace EvbeDex.MailSigning
{
    public enum KeyType
    {
        TypeRsa = 0
    }
}
