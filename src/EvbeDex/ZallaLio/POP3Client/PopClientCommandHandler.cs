/*
 * Declares a logging callback for the POP3 client and two enums: one naming POP3 commands plus
 * None, the other naming how a POP3 session ended.
 */
using System;

namespace EvbeDex.ZallaLio.POP3Client
{
    /// <summary>
    /// Delegate to log a string
    /// </summary>
    /// <param name="logLine">Line to log</param>
    public delegate void LogDelegate(string logLine);

    public enum PopCommandType
    {
        User,
        Pass,
        Apop,
        Stat,
        List,
        Uidl,
        Retr,
        Dele,
        Rset,
        Noop,
        Quit,
        None
    }

    public enum PopSessionCompletionStatus
    {
        Success,
        Unknown,
        Exception,
        TimeOut,
        ConnectionFailed,
        LoginFailed
    }
}
