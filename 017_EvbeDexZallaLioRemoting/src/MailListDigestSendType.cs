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
		PlainText
	}
}
