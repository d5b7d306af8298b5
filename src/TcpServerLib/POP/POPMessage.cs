using System;

namespace TcpServerLib.POP
{
  /// <summary>
  /// POPMessage class
  /// POP Object representing a single message in
  /// a inbox
  /// </summary>
  public class POPMessage
  {
    #region Member variables
    
    POPMessages	  messages;               // Retrieved ZallaLio messages object being modified

    /// <summary>
    /// Empty until set. Callers pass it to the message events to identify this message.
    /// </summary>
    private string  messageID = "";       // To be used with GetMessageEventArgs
    private int	    messageSize;		      // Message size
    /// <summary>
    /// Only a flag. Nothing in this class removes the message.
    /// </summary>
    bool		        markedForDeletion;    // Whether the message is marked for deletion
    
    #endregion
    #region Constructors
    
    /// <summary>
    /// Create a new POPMessage for a given POPMessages
    /// </summary>
    /// <param name="messages">POP Messages class</param>
    public POPMessage(POPMessages messages)
    {
      this.messages = messages;
    }

    #endregion
    #region Message info properties
    
    /// <summary>
    /// Message ID associated with this message
    /// </summary>
    public string MessageID
    {
      get { return messageID; }
      set { messageID = value; }
    }

    /// <summary>
    /// Size of message
    /// </summary>
    public int MessageSize
    {
      get { return messageSize; }
      set { messageSize = value; }
    }

    /// <summary>
    /// Whether this is marked for deletion
    /// </summary>
    public bool MarkedForDeletion
    {
      get { return markedForDeletion; }
      set { markedForDeletion = value; }
    }

    /// <summary>
    /// The number of this message
    /// </summary>
    public int MessageNumber
    {
      // One-based: the first entry in messages.Messages is message 1. It is recomputed on every
      // read, so it follows the message's current position.
      get { return messages.Messages.IndexOf(this)+1; }
    }

    #endregion
  }
}
