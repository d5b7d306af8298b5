namespace TcpServerLib
{
	/// <summary>
	/// Session stat types
	/// </summary>
	public enum TcpSessionStatType
	{
		/// <summary>
		/// Bandwidth Stat - total number of bytes read and written to the session socket.
		/// </summary>
		Bandwidth   = 0,

		/// <summary>
		/// Bad Command Stat - total number of bad commands.  Any commands recieved that the server doesn't recognize
		///                    or is improperly formatted would be an example of a bad command.
		/// </summary>
        BadCommands = 1,

		/// <summary>
		/// Termination stat - total number of terminations.
		/// </summary>
		Terminations = 2
		
	}
}
