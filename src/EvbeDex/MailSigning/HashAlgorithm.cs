namespace EvbeDex.MailSigning
{
    public enum HashAlgorithm
    {
        Sha1 = 0,
        Sha256 = 1
    }
}
