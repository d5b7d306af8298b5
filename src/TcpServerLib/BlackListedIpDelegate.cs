namespace TcpServerLib
{
	/// <summary>
	/// A delegate for checking a black list
	/// </summary>
    public delegate void BlackListedIpDelegate();
	
}
