/*
 * These enums classify statistics reports, the SMTP commands a client may issue (plus None), and
 * how a delivery session ended. SmtpClientStatType is the first argument of
 * SmtpClientStatReportDelegate.
 */
using System;

namespace EvbeDex.ZallaLio.SmtpClient
{
    public enum SmtpClientStatType
    {
        Bandwidth,
        NewConnection,
        FailedConnection,
        Termination
    }

    /// <summary>
    /// SMTP command type
    /// </summary>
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
        StartTls,
        None
    }

    /// <summary>
    /// Delivery service completion status
    /// </summary>
    public enum SmtpSessionCompletionStatus
    {
        Unknown,
        Exception,
        Timeout,
        /// <summary>
        /// Used when every recipient was handled, as opposed to FinishedSomeRecipients.
        /// </summary>
        FinishedAllRecipients,
        FinishedSomeRecipients,
        ConnectionFailed
    }
}
