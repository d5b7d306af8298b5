namespace TcpServerLib
{
	/// <summary>
	/// User Size Limit Exceeded delegate
	/// </summary>
	/// <param name="userName">name of user that exceeded the storage limit</param>
    public delegate void UserSizeLimitExceededDelegate(string userName);
	
}
