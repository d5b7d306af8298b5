/*
 * Lists SMTP command verbs, from EHLO greeting through QUIT, plus None.
 */
namespace EvbeDex.ZallaLio.SmtpClient
{
	public enum SmtpCommandType
	{
		Ehlo,
		Helo,
		Auth,
		Mail,
		Rcpt,
		Rset,
		Vrfy,
		Expn,
		Data,
		Noop,
		Quit,
		None
	}
}
