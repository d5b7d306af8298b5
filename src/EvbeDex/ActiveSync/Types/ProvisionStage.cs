namespace EvbeDex.ActiveSync.Types
{
    /// <summary>
    /// Where a device is in provisioning: nothing pending, the policy document sent (awaiting
    /// the device's acknowledgement), or a remote wipe announced.
    /// </summary>
    public enum ProvisionStage
    {
        None,
        Phase2,
        RemoteWipe
    }
}
