namespace TcpServerLib.POP
{
  /// <summary>
  /// Validate IP Event
  /// Event structure passed to handler to check
  /// if IP is still OK to connect
  /// </summary>
  public class ValidateIPEventArgs
  {
    #region Private member variables

    private string		connectedIP		= "";		// Connected IP
    /// <summary>
    /// Starts true, so the IP counts as validated unless a handler sets it to false.
    /// </summary>
    private bool		isValidated		= true;		// Is validated

    #endregion
    #region Constructors

    /// <summary>
    /// Create a new validate IP event argument structure
    /// </summary>
    /// <param name="connectedIP">Connected IP</param>
    public ValidateIPEventArgs(string connectedIP)
    {
      this.connectedIP  = connectedIP;
    }

    #endregion
    #region Properties

    /// <summary>
    /// Connected IP
    /// </summary>
    public string ConnectedIP
    {
      get { return connectedIP; }
    }

    /// <summary>
    /// Is validated
    /// </summary>
    public bool IsValidated
    {
      get { return isValidated; }
      set { isValidated = value; }
    }
    #endregion
  }

  /// <summary>
  /// AUTH user event
  /// Event structure passed to handler to authenticate 
  /// users
  /// </summary>
  public class AuthUserEventArgs
  {
    #region Private member variables

    private string		connectedIP		= "";		// Connected IP
    private string		userName		= "";		// Username
    private string		password		= "";		// Password
    private string    authData    = "";   // Authentication data (base64)
    /// <summary>
    /// Not initialised here. Only the constructor sets it.
    /// </summary>
    private AuthType  authType;		              // Authentication type (PLAIN, LOGIN, CRAM-MD5)

    /// <summary>
    /// True by default, so a handler must set false to reject the credentials.
    /// </summary>
    private bool		isValidated		= true;		// Is validated

    #endregion
    #region Constructors

    /// <summary>
    /// Create a new validate auth user event argument structure
    /// </summary>
    /// <param name="connectedIP">Connected IP</param>
    /// <param name="userName">Username</param>
    /// <param name="password">Password</param>
    public AuthUserEventArgs(string connectedIP, string userName, string password, string authData, AuthType authType)
    {
      // All values are stored as given, with no null or format checks. Only IsValidated can change
      // later.
      this.connectedIP		= connectedIP;
      this.userName			= userName;
      this.password			= password;
      this.authData			= authData;
      this.authType			= authType;
    }

    #endregion
    #region Properties

    /// <summary>
    /// Connected IP
    /// </summary>
    public string ConnectedIP
    {
      get { return connectedIP; }
    }

    /// <summary>
    /// Username
    /// </summary>
    public string UserName
    {
      get { return userName; }
    }

    /// <summary>
    /// Password
    /// </summary>
    public string Password
    {
      get { return password; }
    }
    
    /// <summary>
    /// Authentication data (b64)
    /// </summary>
    public string AuthData
    {
      get { return authData; }
    }

    /// <summary>
    /// Authentication type
    /// </summary>
    public AuthType AuthType
    {
      get { return authType; }
    }

    /// <summary>
    /// Is validated
    /// </summary>
    public bool IsValidated
    {
      get { return isValidated; }
      set { isValidated = value; }
    }
    #endregion
  }
}
