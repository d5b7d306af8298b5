namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// What an internal-spammer or bounce rule does to the sender it catches. The service keeps
    /// the action with the rule; its internal-spammer monitor notifies in every case.
    /// </summary>
    public enum IntrusionDetectionActionType
    {
        Notify,
        Tarpit,
        Quarantine
    }
}
