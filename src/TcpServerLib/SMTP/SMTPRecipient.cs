namespace TcpServerLib.SMTP
{
  /// <summary>
  /// Validate Recipient Event
  /// Event structure passed to handler for each recipient
  /// (RCPT TO) so one can see if it's validated for sending or not
  /// </summary>
  public class ValidateRecipientEventArgs
  {
    #region Private member variables

    private string		connectedIP		    = "";		// Connected IP
    private string		mailTo			      = "";		// Recipient email address
    /// <summary>
    /// Starts true, so a handler must set false to refuse this recipient.
    /// </summary>
    private bool		isValidated		      = true;		// Is validated
    /// <summary>
    /// Fixed at construction and read-only, so handlers can read it but not change it.
    /// </summary>
    private bool      isAuthenticated     = false;  // User successfully authenticated
    /// <summary>
    /// Defaults to local. A handler sets false when the address is not a local mailbox.
    /// </summary>
    private bool      isLocalRecipient    = true;   // If recipient mailbox is local (not external recipient)

    #endregion
    #region Constructors

    /// <summary>
    /// Create a new validate recipient event argument structure
    /// </summary>
    /// <param name="connectedIP">Connected IP</param>
    /// <param name="mailTo">Recipient address</param>
    /// <param name="isAuthenticated">Whether user is authenticated</param>
    public ValidateRecipientEventArgs(string connectedIP, string mailTo, bool isAuthenticated)
    {
      this.connectedIP    = connectedIP;
      this.mailTo		      = mailTo;
      this.isAuthenticated = isAuthenticated;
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
    /// Recipient address
    /// </summary>
    public string MailTo
    {
      get { return mailTo; }
    }

    /// <summary>
    /// Is validated
    /// </summary>
    public bool IsValidated
    {
      get { return isValidated; }
      set { isValidated = value; }
    }

    /// <summary>
    /// Whether user is authenticated
    /// </summary>
    public bool IsAuthenticated
    {
      get { return isAuthenticated; }
    }

    /// <summary>
    /// Whether to recipient is a local mailbox
    /// </summary>
    public bool IsLocalRecipient
    {
      get { return isLocalRecipient; }
      set { isLocalRecipient = value; }
    }

    #endregion
  }

  /// <summary>
  /// Event structure for when there is no space in a local mailbox
  /// </summary>
  public class ValidateMailboxSizeEventArgs
  {
    #region Private member variables

    private string		emailAddress		= "";		// Email address
    /// <summary>
    /// Starts true, so the mailbox counts as having room unless a handler sets false.
    /// </summary>
    private bool		isValid			= true;		// Is valid
    /// <summary>
    /// A long, so a size above int.MaxValue bytes is held without overflow. It is read-only after
    /// construction.
    /// </summary>
    private long      messageSize       = 0;

    #endregion
    #region Constructors

    /// <summary>
    /// Create a new validate mailbox size event argument structure
    /// </summary>
    /// <param name="emailAddress">Email Address</param>
    /// <param name="messageSize">Message Size</param>
    public ValidateMailboxSizeEventArgs(string emailAddress, long messageSize)
    {
      this.emailAddress = emailAddress;
      this.messageSize = messageSize;
    }

    #endregion
    #region Properties

    /// <summary>
    /// The email address
    /// </summary>
    public string EmailAddress
    {
      get { return emailAddress; }
    }

    /// <summary>
    /// The message size
    /// </summary>
    public long MessageSize
    {
      get { return messageSize; }
    }

    /// <summary>
    /// Is valid
    /// </summary>
    public bool IsValid
    {
      get { return isValid; }
      set { isValid = value; }
    }

    #endregion
  }
}
