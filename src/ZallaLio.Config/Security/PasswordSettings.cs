using System;

namespace ZallaLio.Config.Security
{
	/// <summary>
	/// The length rule applies only when passLengthEnabled is true; passLength defaults to 5.
	/// </summary>
	[Serializable]
	public class PasswordSettings
	{
		// Determines whether passwords are required to have numbers
		public bool passNumber = false;

		// Determines whether passwords are required to have capital letters
		public bool passCapital = false;

		// Determines whether passwords are required to have lowercase letters
		public bool passLower = false;

		// Determines whether passwords are required to have symbols
		public bool passSymbol = false;

		// Determines whether passwords are disabled from measuring strength
		public bool disablePassStrength = false;

		// Determines the password length requirements
		public int passLength = 5;

		// Determines whether the length is required or not
		public bool passLengthEnabled = true;

		// Determines whether passwords are required to not match the username
		public bool passNotUsername = true;

		// Carried for the newer web pages; the mail store does not read it yet.
		public bool EnablePasswordRetrieval = false;
		public bool PreventCommonPasswords = false;
		public bool preventPreviousPasswords = false;
		public bool passExpirationEnabled = false;
		public int passExpirationInMonths = 6;
		public bool enableAutoblockOutgoingSmtp = false;
		public int autoblockGracePeriod = 7;
		public int[] autoBlockNotificationTimings = new int[] { 7, 3, 1 };
	}	
}
