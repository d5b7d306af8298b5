namespace TcpServerLib
{
	#region Delegates

	/// <summary>
	/// Represents a method to handle the log event.
	/// </summary>
	public delegate void LogEventHandler(object sender, string logStr);

	#endregion
}
