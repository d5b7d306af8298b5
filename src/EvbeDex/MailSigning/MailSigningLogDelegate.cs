namespace EvbeDex.MailSigning
{
    public delegate void MailSigningLogDelegate(string logLine);
}
