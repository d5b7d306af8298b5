/*
 * Enumerates how an SMTP session can end; Unknown, being zero, is the default value.
 */
using System;

namespace EvbeDex.ZallaLio.SmtpClient
{

	public enum SmtpSessionCompletionStatus
	{
		Unknown,
		Exception,
		Timeout,
		FinishedAllRecipients,
		FinishedSomeRecipients,
		ConnectionFailed
	}
}
