using ZallaLio.Config;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Defines the default values for new user settings
    /// </summary>
    public class DefaultUserSettings: MailSettings
    {
        /// <summary>
        /// Gets or sets the user authentication type (control authentication integrations from AD, LDAP, Windows accounts)
        /// </summary>
        public AuthenticationType AuthType;
        /// <summary>
        /// Gets or sets the maximum disk space allowed before receiving insufficient storage messages (quotas)
        /// </summary>
        public int MailboxSize = 100;
        /// <summary>
        /// Gets or sets a flag that determines if a user's specific setting override their default LDAP setting
        /// </summary>
        public bool HideFromLdap;
        /// <summary>
        /// Gets or sets the windows domain name used by the user in order to authenticate using the local network
        /// </summary>
        public string WindowsDomainName = "";
        /// <summary>
        /// Gets or sets the windows domain ou used by the user in order to authenticate using the local network
        /// </summary>
        public string WindowsDomainOU = "";
        /// <summary>
        /// Gets or sets a flag that will enable or disable POP retrieval capabilities
        /// </summary>
        public bool enablePopRetrieval = false;
        /// <summary>
        /// Gets or sets a flag that will enable or disable IMAP retrieval capabilities
        /// </summary>
        public bool enableImapRetrieval = false;
        /// <summary>
        /// Gets or sets a string indicating what to do on IMAP delete to determine how 'deleted' messages will
        /// be marked as deleted.  A value of MarkAsDeleted will keep the message as deleted but not visible in clients
        /// A value of MoveToDeletedFolder will move the message to the Deleted Items folder. A value of DeletePermanently will
        /// delete them permanently.
        /// </summary>
        public string DeletedMessageAction = "MoveToDeletedFolder";
        /// <summary>
        /// Gets or sets forwarding address.
        /// </summary>
        public string forwardingAddress = "";
    }
}
