/*
 * Declares the callback types the SMTP client uses for commands, server replies, disconnections by
 * connection id, logging, error text and statistics reports. Statistics reports pair an
 * SmtpClientStatType with a running total.
 */
using EvbeDex.ZallaLio.SmtpClient;

namespace EvbeDex.ZallaLio.SmtpClient
{
    public delegate void ClientCommandHandler(string command);

    public delegate string GatewayFailed(string str);
    public delegate string LookupDelegate(string str);
    public delegate void ServerDisconnectionHandler(int connectionId);
    public delegate void ServerReplyHandler(string message);
    public delegate void LogDelegate(string logLine);
    public delegate void SmtpClientStatReportDelegate(SmtpClientStatType type, long total);


    /// <summary>
    /// Describes issues that arise while attempting to deliver
    /// </summary>
    public delegate void ErrorHandler(string error);
}
