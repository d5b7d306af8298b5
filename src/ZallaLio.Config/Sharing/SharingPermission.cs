namespace ZallaLio.Config.Sharing
{
	/// <summary>
    /// What level of permission the user is sharing with
	/// </summary>
	public enum SharingPermission : int
	{
		/// <summary>
		/// No permissions
		/// </summary>
		None = 0,
		
		/// <summary>
		/// Event availability information
		/// </summary>
		Availability = 2,

		/// <summary>
		/// Read item data
		/// </summary>
		Read = 4,

		/// <summary>
        /// Full data permissions
		/// </summary>
		Full = 8
	}

}
