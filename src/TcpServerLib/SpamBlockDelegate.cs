namespace TcpServerLib
{
	/// <summary>
	/// the delegate for tracking spam blocks
	/// </summary>
	public delegate void SpamBlockHandler(string sessionID);
	
}
