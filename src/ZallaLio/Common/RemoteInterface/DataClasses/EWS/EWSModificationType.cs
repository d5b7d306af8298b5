namespace ZallaLio.Common.RemoteInterface.DataClasses.EWS
{
	/// <summary>
	/// What happened to an item or folder that Exchange Web Services report.
	/// </summary>
	public enum EWSModificationType
	{
		Added,
		Created,
		Modified,
		Deleted,
		Moved,
		NewMail
	}
}
