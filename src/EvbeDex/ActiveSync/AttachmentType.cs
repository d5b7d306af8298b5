namespace EvbeDex.ActiveSync
{
    /// <summary>
    /// How an attachment is attached (AirSyncBase Method; the protocol's values).
    /// </summary>
    public enum AttachmentType
    {
        NormalAttachment = 1
    }
}
