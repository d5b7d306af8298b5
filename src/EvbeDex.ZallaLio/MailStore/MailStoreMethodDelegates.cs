using EvbeDex.ZallaLio.IMAP.Extensions;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Signature for a method to invoke when messages are deleted from a
	/// mailbox during an IMAP IDLE.
	/// </summary>
	/// <param name="expungedIndices">
	/// An <c>ArrayList</c> containing the message indices of the messages
	/// that have been expunged, in ascending order.
	/// </param>
	/// <returns>Whether the expunge messages were delivered to the client successfully.</returns>
	/// <remarks>This delegate provides a method for a mailbox to notify
	/// all listeners when messages are deleted from the mailbox.
	/// </remarks>
	public delegate bool ImapIdleExpungeDelegate(System.Collections.ArrayList expungedIndices);
	
	/// <summary>
	/// Signature for a method to invoke when an IMAP IDLE session discovers new messages
	/// during a mailbox check.
	/// </summary>
    /// <returns>Whether the new message messages were delivered to the client successfully.</returns>
	public delegate bool ImapIdleNewMessageDelegate();
	
	/// <summary>
	/// Signature for a method to invoke during an IMAP IDLE to report the current number
	/// of messages to the client.
	/// </summary>
    /// <returns>Whether the messages were delivered to the client successfully.</returns>
	public delegate bool ImapIdleStatusDelegate(MessageID[] changedIndices);

    /// <summary>
    /// Represents a delegate to be notified of a new intrusion detection block.
    /// </summary>
    public delegate void IntrusionDetectionNewBlockDelegate(string ip, IntrusionDetectionType type);

    /// <summary>
    /// Represents a delegate to be notified of a mailbox manager size update.
    /// </summary>
    public delegate void MailboxManagerSizeUpdateDelegate(string address, long size);

    /// <summary>
    /// Represents a delegate to be notified of a mailbox size update.
    /// </summary>
    public delegate void MailboxSizeUpdateDelegate(string name, long size);

    /// <summary>
    /// Represents a new message event.
    /// </summary>
    public delegate void NewMessageDelegate(NewMessageEventArg message);

    /// <summary>
    /// Represents a session ping event.
    /// </summary>
    public delegate void SessionPingDelegate(object sender, SessionPingEventArgs e);



    #region dlgAddRecipient

    /// <summary>
    /// Represents a list store add recipient delegate.
    /// </summary>
    public delegate void dlgAddRecipient(object spoolMessage, string recipient);

    #endregion

}
