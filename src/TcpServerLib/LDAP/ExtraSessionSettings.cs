namespace TcpServerLib.LDAP
{
	/// <summary>
	/// This class stores settings for the current session. If the settings need to be changed then the Config object should
	/// also be modified so that the settings are written to config.xml
	/// </summary>
	internal class ExtraSessionSettings
  {
		/// <summary>
		/// Both values start at 0. The setters store any value, including zero or negative ones,
		/// without checks.
		/// </summary>
		private int _commandTimeout;
		private int _sessionTimeout;

		public ExtraSessionSettings()
    {
    }


		public int msCommandTimeout
		{
			get
			{
				return _commandTimeout;
			}
			set
			{
				_commandTimeout = value;
			}
		}

		public int msSessionTimeout
		{
			get
			{
				return _sessionTimeout;
			}
			set
			{
				_sessionTimeout = value;
			}
		}
	}
}
