using System;
using ZallaLio.Config.Security;

namespace ZallaLio.Common.Config.Security
{
	/// <summary>
	/// A user whose password breaks the password rules, and which ones.
	/// </summary>
	[Serializable]
	public class UsersOutOfPasswordCompliance
	{
		public string Username { get; set; }
		public string Domain { get; set; }
		public PasswordRequirementFlags RequirementFlags { get; set; }
	}
}
