using System;

namespace EvbeDex.ZallaLio.RelayServer
{
    public delegate void RemoteDeliveryResultsDelegate(RemoteDeliveryResultsEventArgs args);
    public delegate void ForwardProhibitedDelegate(string localDomain, string targetAddress);
    public delegate void OutgoingSpamCheckDelegate(string sender);
    public delegate void DeliverySessionStatDelegate(DeliverySessionStatArgs args);
    public delegate void SpamAlertDelegate(object sender, SpamAlertEventArgs args);
    public delegate void SpamCheckQueueWorkSessionCompletionDelegate(MessageQueueWorkItem workItem);
    public delegate void SpamCheckResultsDelegate(SpoolMessage spoolMessage, EvbeDex.ZallaLio.MailStore.Spam1.SpamCheckResult[] results);
    public delegate void SpoolExeCompletionDelegate(SpoolMessage spoolMessage);
    public delegate void SpoolExeErrorDelegate(SpoolMessage spoolMessage, Exception ex);
    public delegate void SpoolExeLogDelegate(SpoolMessage spoolMessage, string logText);
}
