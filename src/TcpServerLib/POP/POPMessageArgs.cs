namespace TcpServerLib.POP
{
  /// <summary>
  /// Get Message Top Lines Event
  /// Event structure passed to handler to find the top
  /// n lines of a users mailbox
  /// </summary>
  public class GetTopLinesEventArgs
  {
    #region Private member variables

    private string		mailbox		= "";			// Email address (user name) of mailbox
    private string		messageID		= "";			// Message ID 
    /// <summary>
    /// Stored as given, with no range check. Zero or negative counts reach the handler unchanged.
    /// </summary>
    private int			lines			= 0;			// Number of lines needed from top of message
    /// <summary>
    /// Null until the handler sets it, and still null if the handler does nothing.
    /// </summary>
    private byte[]		linesData		= null;			// Lines of data (set by handler)
    
    #endregion
    #region Constructors
    
    /// <summary>
    /// Create a new get top lines event argument structure
    /// </summary>
    /// <param name="mailbox">Email address (username)</param>
    /// <param name="messageID">Message ID</param>
    /// <param name="lines">Number of lines</param>
    public GetTopLinesEventArgs(string mailbox, string messageID, int lines)
    {
      this.mailbox	  = mailbox;
      this.messageID	= messageID;
      this.lines	  = lines;
    }

    #endregion
    #region Properties

    /// <summary>
    /// Email address (username)
    /// </summary>
    public string Mailbox
    {
      get { return mailbox; }
    }

    /// <summary>
    /// Message ID
    /// </summary>
    public string MessageID
    {
      get { return messageID; }
    }

    /// <summary>
    /// Number of lines of data
    /// </summary>
    public int Lines
    {
      get { return lines; }
    }

    /// <summary>
    /// Lines of data
    /// </summary>
    public byte[] LinesData
    {
      get { return linesData; }
      set { linesData = value; }
    }
    #endregion
  }

  /// <summary>
  /// Delete Message Event
  /// Event structure passed to handler to delete a message
  /// from a user's mailbox
  /// </summary>
  public class DeleteMessageEventArgs
  {
    #region Private member variables

    private string		messageID		= "";			// Message ID
    private string		userName		= "";			// User Name
    
    #endregion
    #region Constructors
    /// <summary>
    /// Create a new delete message event argument structure
    /// </summary>
    /// <param name="messageID">Message ID</param>
    /// <param name="userName">User Name</param>
    public DeleteMessageEventArgs(string messageID, string userName)
    {
      // Both values are stored as given and are read-only, so the handler cannot change which
      // message is deleted.
      this.messageID	= messageID;
      this.userName	= userName;
    }

    #endregion
    #region Properties

    /// <summary>
    /// Message ID
    /// </summary>
    public string MessageID
    {
      get { return messageID; }
    }

    /// <summary>
    /// User name
    /// </summary>
    public string UserName
    {
      get { return userName; }
    }
    #endregion
  }

  /// <summary>
  /// Get Message Event
  /// Event structure passed to handler to retrieve a message
  /// </summary>
  public class GetMessageEventArgs
  {
    #region Private member variables

    private string		messageID		= "";			// Message ID
    private string		userName		= "";			// User Name
    /// <summary>
    /// Null until the handler fills it. Only Message is writable, so the handler cannot change
    /// which message is fetched.
    /// </summary>
    private byte []		message			= null;			// Message data
    
    #endregion
    #region Constructors
    /// <summary>
    /// Create a new get message event argument structure
    /// </summary>
    /// <param name="messageID">Message ID</param>
    /// <param name="userName">User Name</param>
    public GetMessageEventArgs(string messageID, string userName)
    {
      this.messageID	= messageID;
      this.userName	= userName;
    }

    #endregion
    #region Properties

    /// <summary>
    /// Message ID
    /// </summary>
    public string MessageID
    {
      get { return messageID; }
    }

    /// <summary>
    /// Message data
    /// </summary>
    public byte[] Message
    {
      get { return message; }
      set { message = value; }
    }

    /// <summary>
    /// User name
    /// </summary>
    public string UserName
    {
      get { return userName; }
    }
    #endregion
  }

  /// <summary>
  /// Get Messages Event
  /// Event structure passed to handler to retrieve information
  /// about messages in a user's mailbox
  /// </summary>
  public class GetMessageInfoEventArgs
  {
    #region Private member variables

    /// <summary>
    /// The handler fills this collection. The reference is fixed at construction and has no setter.
    /// </summary>
    private POPMessages		messages		        = null;			  // Displaying POP stat, list, and uidl messages
    private string        userName            = "";
    
    #endregion
    #region Constructors
    /// <summary>
    /// Create a new get messages event argument structure
    /// </summary>
    /// <param name="messages">POP messages collection</param>
    /// <param name="userName">User Name</param>
    public GetMessageInfoEventArgs(POPMessages messages, string userName)
    {
      this.messages	= messages;
      this.userName	= userName;
    }

    #endregion
    #region Properties

    /// <summary>
    /// POP message collection
    /// </summary>
    public POPMessages Messages
    {
      get { return messages; }
    }

    /// <summary>
    /// User Name
    /// </summary>
    public string UserName
    {
      get { return userName; }
    }

    /// <summary>
    /// Mailbox
    /// </summary>
    public string Mailbox
    {
      // The same value as UserName, under another name.
      get { return UserName; }
    }
    #endregion
  }
}
