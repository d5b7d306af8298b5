using System.Text.RegularExpressions;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// A wildcard pattern: '*' stands for any run of characters and '?' for one character. The
	/// pattern must match the whole text, ignoring case.
	/// </summary>
	public class WildCard
	{
		private readonly Regex regex;

		public WildCard(string pattern)
		{
			string expression = Regex.Escape(pattern ?? "").Replace(@"\*", ".*").Replace(@"\?", ".");
			regex = new Regex("^" + expression + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant);
		}

		/// <summary>
		/// True if the pattern matches the whole text.
		/// </summary>
		public bool Match(ref string text)
		{
			return text != null && regex.IsMatch(text);
		}
	}
}
