namespace TcpServerLib
{
	/// <summary>
	/// a delegate for checking whiteListed status
	/// </summary>
	public delegate void WhiteListedIpDelegate();
	
}
