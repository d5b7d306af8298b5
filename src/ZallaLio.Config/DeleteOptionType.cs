namespace ZallaLio.Config
{
	/// <summary>
	/// Options for deletion behavior for deleted messages
	/// </summary>
	public enum DeleteOptionType
	{
		/// <summary>
		/// Default option: messages that are user-deleted are moved to that user's deleted folder - auto removed after N days
		/// </summary>
		MoveToDeletedFolder = 0,

		/// <summary>
		/// Messages that are user-deleted are removed from the server automatically on next mail check for that user
		/// </summary>
		AutoPurge = 1,

		/// <summary>
		/// Messages that are user-deleted are marked for deletion and removed from the server based on clean up inteval and auto delete after N days
		/// </summary>
		MarkDeleted = 2,

        /// <summary>
        /// Messages that are user-deleted are marked for deletion and removed from the server based on clean up inteval and auto delete after N days
        /// Messages will also be hidden from client based on these same rules
        /// </summary>
        MarkDeletedAndHide = 3,

		/// <summary>
		/// No option chosen: saving settings with it keeps the stored option
		/// </summary>
		None = 4
	}
}
