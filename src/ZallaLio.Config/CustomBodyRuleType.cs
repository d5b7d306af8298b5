namespace ZallaLio.Config
{
	/// <summary>
	/// Specifies how the body should be matched on a custom rule
	/// </summary>
	public enum CustomBodyRuleType : int
	{
		/// <summary>
		/// Match the body using a regular expression
		/// </summary>
		RegEx = 0,
		
		/// <summary>
		/// Match the body using a wildcard, '*' = any occurance of any character (or no character), '?' = any single character
		/// </summary>
		Wildcard = 1,

		/// <summary>
		/// Match the body using a contains match
		/// </summary>
		Contains = 2,

		/// <summary>
		/// Match a header using a contains match (legacy custom header rules)
		/// </summary>
		HeaderContains = 3,

		/// <summary>
		/// Other names the callers use for RegEx and Wildcard
		/// </summary>
		Regular = RegEx,
		RegularExpression = RegEx,
		WildCard = Wildcard
	}
}
