namespace ZallaLio.Config.FileStorage
{
	/// <summary>
	/// What a public download link finds.
	/// </summary>
	public enum FileStatus
	{
		NotFound,
		AccessAllowed,
		PasswordRequired
	}
}
