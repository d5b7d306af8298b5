using System.Collections.Generic;
using EvbeDex.ZallaLio.Remoting;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// The service calls of the spell checker page (Common/Controls/Keyoti/Spellchecker).
	/// </summary>
	public static partial class RemoteWrapper
	{
		/// <summary>
		/// The words the user added to the spell check.
		/// </summary>
		public static List<string> GetUserDictionary(UserData usr)
		{
			return SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.GetUserDictionary(sessionStr, usr.EmailAddress));
		}

		/// <summary>
		/// Replaces the words the user added to the spell check.
		/// </summary>
		public static void SetUserDictionary(UserData usr, List<string> words)
		{
			SessionCallWithConnection(usr, sessionStr => RemoteMail.mail.SetUserDictionary(sessionStr, usr.EmailAddress, words));
		}
	}
}
