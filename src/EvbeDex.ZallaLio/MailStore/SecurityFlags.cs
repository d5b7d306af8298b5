namespace EvbeDex.ZallaLio.MailStore
{
	using global::ZallaLio.Config;

	/// <summary>
	/// The security flags.
	/// </summary>
	public class SecurityFlags
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="SecurityFlags"/> class.
		/// </summary>
		public SecurityFlags()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SecurityFlags"/> class.
		/// </summary>
		/// <param name="isSystemAdmin">
		/// The is system admin.
		/// </param>
		/// <param name="isDomainAdmin">
		/// The is domain admin.
		/// </param>
		public SecurityFlags(bool isSystemAdmin, bool isDomainAdmin)
		{
			// With both flags false the user has neither admin right, as in BasicUser.
			this.isDomainAdmin = isDomainAdmin;
			this.isSystemAdmin = isSystemAdmin;
		}

		/// <summary>
		/// The basic user.
		/// </summary>
		public static SecurityFlags BasicUser = new SecurityFlags(false, false);

		/// <summary>
		/// The basic domain admin.
		/// </summary>
		public static SecurityFlags BasicDomainAdmin = new SecurityFlags(false, true);

		/// <summary>
		/// The system admin.
		/// </summary>
		public static SecurityFlags SystemAdmin = new SecurityFlags(true, false);

		/// <summary>
		///     Is System Admin.
		/// </summary>
		public bool isSystemAdmin;

		/// <summary>
		///     Is Domain Admin.
		/// </summary>
		public bool isDomainAdmin;

		public AuthenticationType AuthType;

		/// <summary>
		/// Empty by default; only set when authentication goes through a Windows domain.
		/// </summary>
		public string AuthenticatingWindowsDomain = string.Empty;
	}
}
