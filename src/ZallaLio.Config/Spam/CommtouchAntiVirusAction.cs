namespace ZallaLio.Config.Spam
{
    /// <summary>
    /// Enumerated list of AntiVirus actions that can be taken by the CommtouchAntiVirusProvider
    /// </summary>
    public enum CommtouchAntiVirusAction
    {
        /// <summary>
        /// Specifies that no action should be taken.
        /// </summary>
        None,
        
        /// <summary>
        /// Specifies that messages that contain a virus should be 
        /// deleted entirely from the queue.
        /// </summary>
        Delete,
        
        /// <summary>
        /// Specifies that the message should be routed to
        /// the user's Junk Mail folder.
        /// </summary>
        MoveToJunk,
        
        /// <summary>
        /// Specifies that the message subject should be 
        /// prepended with "[INFECTED]".
        /// </summary>
        PrependSubject
    }
}
