namespace EvbeDex.IMAPClient
{
    /// <summary>
    /// State of the handler. Some state is changed based on perfomed commands
    /// </summary>
    public enum IMAPState
    {
        /// <summary>
        /// Client is not connected
        /// </summary>
        Disconnected = 0,

        /// <summary>
        /// Client is connected, but not logged in
        /// </summary>
        Connected = 1,

        /// <summary>
        /// Client is connected and logged in
        /// </summary>
        Authenticated = 2,

        /// <summary>
        /// Client is connected, logged in and has selected a folder to operate on
        /// </summary>
        Selected = 3
    }
}
