namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// Which body parts a digest is sent with.
	/// </summary>
	public enum MailListDigestSendType
	{
		/// <summary>
		/// Both parts
		/// </summary>
		Both,
		
		/// <summary>
		/// HTML type only
		/// </summary>
		HTML,
		
		/// <summary>
		/// Plain text only
		/// </summary>
		PlainText,

		/// <summary>
		/// HTML type only, as the older list pages name it
		/// </summary>
		Html = HTML
	}
}
