namespace ZallaLio.Config.Delivery
{
	/// <summary>
	/// A per-domain switch that can also follow the server's setting. The names are the values the
	/// settings pages list (and read back with ToString).
	/// </summary>
	public enum SettingsOptionType
	{
		ServerDefault,
		Disabled,
		Enabled
	}
}
