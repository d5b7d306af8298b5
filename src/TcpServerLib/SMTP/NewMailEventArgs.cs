using System.IO;

namespace TcpServerLib.SMTP
{
  /// <summary>
  /// New Mail Event argument structure.
  /// Event structure passed to handler to process
  /// the new incoming mail.
  /// </summary>
  public class NewMailEventArgs
  {
    #region Private member variables

    private string		  connectedIP       = "";		// Connected IP
    private string		  connectedHostName = "";		// Connected host name
    private string		  mailFrom	        = "";		// Sender email address
    /// <summary>
    /// The array reference is stored as passed, so changes made through either reference are seen
    /// by both.
    /// </summary>
    private string[]	  mailToArr         = null;	// Recipient email addresses
    /// <summary>
    /// The stream is shared, not copied. Handlers see the same object, including its current
    /// position.
    /// </summary>
    private MemoryStream	messageStream   = null;		// Message stream (data)

    #endregion
    #region Constructors

    /// <summary>
    /// Create a new New mail event argument structure
    /// </summary>
    /// <param name="connectedIP">Connected IP</param>
    /// <param name="connectedHostName">Connected host name</param>
    /// <param name="mailFrom">Sender email address</param>
    /// <param name="mailToArr">Recipient email addresses</param>
    /// <param name="messageStream">Message stream (data)</param>
    public NewMailEventArgs(string connectedIP, string connectedHostName, string mailFrom, 
      string[] mailToArr, MemoryStream messageStream)
    {
      this.connectedIP        = connectedIP;
      this.connectedHostName  = connectedHostName;
      this.mailFrom	          = mailFrom;
      this.mailToArr          = mailToArr;
      this.messageStream	    = messageStream;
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
    /// Connected host name
    /// </summary>
    public string ConnectedHostName
    {
      get { return connectedHostName; }
    }

    /// <summary>
    /// Sender email address
    /// </summary>
    public string MailFrom
    {
      get { return mailFrom; }
    }

    /// <summary>
    /// Recipient addresses array
    /// </summary>
    public string[] MailToArr
    {
      get { return mailToArr; }
    }

    /// <summary>
    /// Message stream
    /// </summary>
    public MemoryStream MessageStream
    {
      get { return messageStream; }
    }
    
    /// <summary>
    /// Size of message in bytes
    /// </summary>
    public long MessageSize
    {
      get 
      { 
        // A null stream reports size 0 instead of throwing. Length counts all bytes, whatever the
        // stream position.
        if(messageStream!=null)
          return messageStream.Length;
        else
          return 0;
      }
    }

    #endregion
  }
}
