namespace EvbeDex.ZallaLio.RelayServer
{
    /// <summary>
    /// Where a spooled message is in its delivery; the P_ values mark the step being processed.
    /// </summary>
    public enum DeliveryStatus
    {
        // A new SpoolMessage starts at the first value: Creation.
        Creation,
        Unknown,
        Waiting,
        SpamCheck,
        SpamCheckProcessing,
        LocalDelivery,
        RemoteDelivery,
        RemoteDeliveryProcessing,
        Sending,
        Delay,
        Failing,
        P_LocalRecipients,
        P_LocalDelivery,
        P_RemoteRecipients,
        P_Gateway,
        P_NextMXFail,
        P_FallBackSMTP
    }
}
