namespace TcpServerLib.SMTP
{
  /// <summary>
  /// Class to keep track of what state the SMTP session is in
  /// (Has the necessary commands been sent so one can progress)
  /// </summary>
  class SMTPCommandValidator
  {
    #region Member variables

    private bool		heloOK			= false;	// Whether HELO has been received from client
    private bool		isAuthenticated		= false;	// Whether AUTH has been received from client
    private bool		mailFromOK		= false;	// Whether MAIL FROM has been received from client
    private bool		rcptToOK		= false;	// Whether RCPT has been received from client

    #endregion
    #region Methods

    /// <summary>
    /// Resets the commands to current status before any SMTP commands sent
    /// </summary>
    public void Reset()
    {
      // Authentication is cleared too, so after a reset AUTH is needed again.
      heloOK			= false;
      isAuthenticated = false;
      mailFromOK		= false;
      rcptToOK		= false;
    }

    #endregion
    #region Command valid properties

    /// <summary>
    /// The setters are public, and callers drive every transition. Nothing here enforces the order.
    /// </summary>
    public bool  HeloOK
    {
      get { return heloOK; }
      set { heloOK = value; }
    }

    public bool  IsAuthenticated
    {
      get { return isAuthenticated; }
      set { isAuthenticated = value; }
    }

    public bool  MailFromOK
    {
      get { return mailFromOK; }
      set { mailFromOK = value; }
    }

    public bool  RcptToOK
    {
      get { return rcptToOK; }
      set { rcptToOK = value; }
    }

    #endregion
    #region Handle command booleans

    /// <summary>
    /// True if MAIL command can be handled
    /// </summary>
    public bool  MayHandleMAIL
    {
      // MAIL needs HELO and is refused while a sender is already set. This lasts until MailFromOK
      // is cleared or Reset is called.
      get { return heloOK && !mailFromOK; }
    }

    /// <summary>
    /// True if RCPT command can be handled
    /// </summary>
    public bool  MayHandleRCPT
    {
      // RCPT is allowed only after MAIL. DATA needs at least one accepted RCPT.
      get { return mailFromOK; }
    }

    /// <summary>
    /// True if DATA command can be handled
    /// </summary>
    public bool  MayHandleDATA
    {
      get { return rcptToOK; }
    }

    /// <summary>
    /// True if AUTH command can be handled
    /// </summary>
    public bool  MayHandleAUTH
    {
      // AUTH does not depend on HELO and is allowed once, until Reset.
      get { return !isAuthenticated; }
    }
    #endregion
  }
}
