namespace ZallaLio.Config.UserSettings
{
	/// <summary>
	/// A users set preferences for deleting mail
	/// </summary>
	public enum MailDeleteOptions : int
	{
		/// <summary>
		/// Move deleted messages to the deleted items folder
		/// </summary>
		MoveToDeletedFolder = 0,

		/// <summary>
		/// Automatically remove deleted messages
		/// </summary>
		AutoPurge = 1,
		
		/// <summary>
		/// Make deleted messages promarily invisible to the client
		/// </summary>
		MarkDeleted = 2,

        /// <summary>
        /// Make deleted messages invisible to the client.  If they're the primary domain, hide them in the UI.
        /// </summary>
        MarkDeletedAndHide = 3
	}

}
