namespace TcpServerLib.SMTP
{
  /// <summary>
  /// Validate Sender Event
  /// Event structure passed to handler for each MAIL TO processed.
  /// Checks to see if the sender email address is OK.
  /// </summary>
  public class ValidateSenderEventArgs
  {
    #region Private member variables

    private string		connectedIP		= "";		// Connected IP
    private string		mailFrom		= "";		// Sender email address
    /// <summary>
    /// Starts true, so the sender counts as validated unless a handler sets false. Both strings are
    /// stored as given, and a handler cannot change them.
    /// </summary>
    private bool		isValidated		= true;		// Is validated

    #endregion
    #region Constructors

    /// <summary>
    /// Create a new validate sender event argument structure
    /// </summary>
    /// <param name="connectedIP">Connected IP</param>
    /// <param name="mailFrom">Sender email address</param>
    public ValidateSenderEventArgs(string connectedIP, string mailFrom)
    {
      this.connectedIP  = connectedIP;
      this.mailFrom	    = mailFrom;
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
    /// Sender Email Address
    /// </summary>
    public string MailFrom
    {
      get { return mailFrom; }
    }

    /// <summary>
    /// is validated
    /// </summary>
    public bool IsValidated
    {
      get { return isValidated; }
      set { isValidated = value; }
    }

    #endregion
  }
}
