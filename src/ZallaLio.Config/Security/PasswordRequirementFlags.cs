using System;

namespace ZallaLio.Config.Security
{
	/// <summary>
	/// The password rules a password breaks (None: it meets them all).
	/// </summary>
	[Flags]
	public enum PasswordRequirementFlags
	{
		None = 0,
		CannotContainUsername = 1,
		MinEightCharacters = 2,
		NoCommonWords = 4,
		ContainsUpperCharacter = 8,
		ContainsLowerCharacter = 16,
		ContainsNumberCharacter = 32,
		ContainsOtherCharacters = 64,
		TooDangerousToUse = 128,
		CannotContainDomain = 256
	}
}
