using System.Collections.Generic;
using ZallaLio.Config.Security;
using ZallaLio.RemoteInterface.DataClasses;

namespace RenbeRix.HelperClasses.Security
{
	/// <summary>
	/// Checks passwords against the password requirements the service enforces.
	/// </summary>
	public static class PasswordStrength
	{
		/// <summary>
		/// False when the logged in user's password no longer meets the requirements (the pages then
		/// send the user to the change password wizard). True when nobody is logged in, and for the
		/// system administrator, whom the requirements (like the service's compliance list) leave out.
		/// </summary>
		public static bool IsPasswordSecure()
		{
			UserData user = Global.CurrentUser;
			if (user == null || user == UserData.Empty || user.SecurityFlags.IsSystemAdmin)
				return true;
			return RemoteWrapper.CheckForPasswordRequirements(user, user.UserName, user.Domain, user.Password, true) == 0;
		}

		/// <summary>
		/// Whether <paramref name="password"/> meets the requirements for <paramref name="userName"/>
		/// (the SOAP services). <paramref name="reason"/> lists the requirements it fails, or is empty.
		/// </summary>
		public static bool MeetsPasswordRequirementsWebService(string userName, string password, UserData authUser, out string reason)
		{
			string domain = authUser.Domain;
			int at = userName.IndexOf('@');
			if (at >= 0)
			{
				domain = userName.Substring(at + 1);
				userName = userName.Substring(0, at);
			}

			PasswordRequirementFlags flags = RemoteWrapper.CheckForPasswordRequirements(authUser, userName, domain, password, false);
			reason = GetReasonText(flags);
			return flags == 0;
		}

		/// <summary>
		/// The requirements <paramref name="password"/> fails for <paramref name="userName"/> at
		/// <paramref name="domain"/>, as text (empty when it meets them); <paramref name="reason"/> gets the same.
		/// </summary>
		public static string GetRequirementsText(UserData authUser, string userName, string domain, string password, out string reason, bool fromLogin)
		{
			reason = GetReasonText(RemoteWrapper.CheckForPasswordRequirements(authUser, userName, domain, password, fromLogin));
			return reason;
		}

		private static string GetReasonText(PasswordRequirementFlags flags)
		{
			List<string> reasons = new List<string>();
			if ((flags & PasswordRequirementFlags.MinEightCharacters) == PasswordRequirementFlags.MinEightCharacters)
				reasons.Add(GlobalStrings.PasswordLength);
			if ((flags & PasswordRequirementFlags.CannotContainUsername) == PasswordRequirementFlags.CannotContainUsername)
				reasons.Add(GlobalStrings.PasswordNotUsername);
			if ((flags & PasswordRequirementFlags.NoCommonWords) == PasswordRequirementFlags.NoCommonWords)
				reasons.Add(GlobalStrings.PasswordCommon);
			if ((flags & PasswordRequirementFlags.ContainsUpperCharacter) == PasswordRequirementFlags.ContainsUpperCharacter)
				reasons.Add(GlobalStrings.PasswordCapital);
			if ((flags & PasswordRequirementFlags.ContainsLowerCharacter) == PasswordRequirementFlags.ContainsLowerCharacter)
				reasons.Add(GlobalStrings.PasswordLowerCase);
			if ((flags & PasswordRequirementFlags.ContainsNumberCharacter) == PasswordRequirementFlags.ContainsNumberCharacter)
				reasons.Add(GlobalStrings.PasswordNumber);
			if ((flags & PasswordRequirementFlags.ContainsOtherCharacters) == PasswordRequirementFlags.ContainsOtherCharacters)
				reasons.Add(GlobalStrings.PasswordSymbol);
			if ((flags & PasswordRequirementFlags.TooDangerousToUse) == PasswordRequirementFlags.TooDangerousToUse)
				reasons.Add(GlobalStrings.PasswordCommon);
			if ((flags & PasswordRequirementFlags.CannotContainDomain) == PasswordRequirementFlags.CannotContainDomain)
				reasons.Add(GlobalStrings.PasswordNotUsername);
			return string.Join(" ", reasons.ToArray());
		}
	}
}
