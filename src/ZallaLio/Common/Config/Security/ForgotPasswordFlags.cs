using System;

namespace ZallaLio.Common.Config.Security
{
	/// <summary>
	/// Why a forgotten password could not be sent (None: the reset link was sent).
	/// </summary>
	[Flags]
	public enum ForgotPasswordFlags
	{
		None = 0,
		RetrievalDisabled = 1,
		UserNotFound = 2,
		NoRecoveryAddress = 4
	}
}
