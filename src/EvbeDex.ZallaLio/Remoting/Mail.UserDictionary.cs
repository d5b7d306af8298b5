using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// The IMail members of the spell checker page: the words a user added to the spell check,
	/// kept one a line in userDictionary.txt of the user's directory.
	/// </summary>
	public partial class Mail
	{
		private const string UserDictionaryFile = "userDictionary.txt";

		/// <summary>
		/// The user's own spell check words; none when the user has added none.
		/// </summary>
		public List<string> GetUserDictionary(string sessionStr, string email)
		{
			CheckSession(sessionStr);
			string path = Path.Combine(GetUser(email).MailboxPath, UserDictionaryFile);
			if (!File.Exists(path))
				return new List<string>();
			return File.ReadAllLines(path, Encoding.UTF8)
				.Select(w => w.Trim())
				.Where(w => w.Length > 0)
				.Distinct(StringComparer.Ordinal)
				.ToList();
		}

		/// <summary>
		/// Replaces the user's spell check words (blank entries and duplicates left out).
		/// </summary>
		public void SetUserDictionary(string sessionStr, string email, List<string> words)
		{
			CheckSession(sessionStr);
			string directory = GetUser(email).MailboxPath;
			Directory.CreateDirectory(directory);
			IEnumerable<string> lines = (words ?? new List<string>())
				.Where(w => w != null)
				.Select(w => w.Trim())
				.Where(w => w.Length > 0)
				.Distinct(StringComparer.Ordinal);
			File.WriteAllLines(Path.Combine(directory, UserDictionaryFile), lines, Encoding.UTF8);
		}
	}
}
