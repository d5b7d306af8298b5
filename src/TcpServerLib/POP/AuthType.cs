using System;

namespace TcpServerLib.POP
{
	#region AuthType Enum

	/// <summary>
	/// AuthType Enum Description
	/// </summary>
	public enum AuthType
	{
		/// <summary>
		/// Enum Constant Description
		/// </summary>
		Plain		= 0,

		/// <summary>
		/// Enum Constant Description
		/// </summary>
		APOP		= 1,

		/// <summary>
		/// Enum Description
		/// </summary>
		Login		= 2
	}

	#endregion
}
