/*
 * Turns an HTTP Basic Authorization header into a user name and password. Any other scheme, or a
 * decoded value without a colon, leaves both empty.
 */
using System;
using System.Linq;
using System.Text;

namespace RenbeRix.HelperClasses.WebDAV.HelperClasses
{
	public class AuthenticationInfo
	{
		public string Password = string.Empty;
		public string UserName = string.Empty;

		public AuthenticationInfo(string header)
		{
			if (header.StartsWithInvariant("Basic"))
			{
				// Skips the six characters of "Basic " by position; a payload that is not valid
				// base64 makes FromBase64String throw.
				string base64 = header.Substring(6);
				string text = Encoding.UTF8.GetString(Convert.FromBase64String(base64));
				string[] userAndPassword = text.Split(new[] { ':' }, 2);
				if (userAndPassword.Length != 2)
				{
					return;
				}
				UserName = userAndPassword[0].Replace('*', '@');
				Password = userAndPassword[1];
				if (UserName.Contains("\\"))
				{
					string[] domainAndUser = UserName.Split('\\');
					if (domainAndUser[1].Contains("@"))
					{
						UserName = domainAndUser[1];
					}
					else
					{
						UserName = domainAndUser[1] + "@" + domainAndUser[0];
					}
				}
			}
		}
	}
}
