namespace ZallaLio.RemoteInterface
{
	/// <summary>
	/// Able to be localized.
	/// </summary>
	public interface ILocalizable
	{
		/// <summary>
		/// Key used to look up the localized name that GetName returns.
		/// </summary>
		string LocalizationKey
		{
			get;
		}
		string GetName();
	}
}
