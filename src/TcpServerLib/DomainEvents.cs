namespace TcpServerLib
{
    /// <summary>
    /// Domain size limit exceeded delegate
    /// </summary>
    /// <param name="domainName">name of domain that exceeded its size limit</param>
    public delegate void DomainSizeLimitExceededDelegate(string domainName);
	
}
