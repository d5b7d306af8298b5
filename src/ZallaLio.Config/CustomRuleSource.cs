namespace ZallaLio.Config
{
	/// <summary>
	/// What source to evaluate the custom rule
	/// </summary>
	public enum CustomRuleSource : int
	{
		/// <summary>
		/// Rule is evaluated against the generated-reveived headers along the message path
		/// </summary>
		Header = 0,

		/// <summary>
		/// Rule is evaluated against the message body 
		/// </summary>
		Body = 1,

		/// <summary>
		/// Rule is evaluated the raw message 
		/// </summary>
		Raw = 2,

		/// <summary>
		/// Rule is evaluated against headers and body (legacy custom header rules)
		/// </summary>
		Both = 3
	}
}
