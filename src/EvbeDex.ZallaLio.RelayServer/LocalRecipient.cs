using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore;
using ContentFilterAction2 = ZallaLio.Config.ContentFilters.ContentFilterAction2;

namespace EvbeDex.ZallaLio.RelayServer
{
    /// <summary>
    /// A recipient with a mailbox on this server. User, domain and mailbox are looked up on
    /// first use and are null when they don't exist.
    /// </summary>
    public class LocalRecipient : Recipient
    {
        public string mailboxName = "";
        public string filterName = "";
        public bool deleted = false;
        public bool deletedOnForward = false;
        public bool forwarded = false;
        public bool delivered = false;
        public bool bounced = false;
        public List<DeliveryAction> deliveryActions = null;

        private User user = null;
        private Domain domain = null;
        private MailboxManager mailboxManager = null;

        public User User
        {
            get
            {
                if (user == null)
                    Mailman.Get().GetUser(RecipientAddress, out user);
                return user;
            }
        }

        public new Domain Domain
        {
            get
            {
                if (domain == null)
                    Mailman.Get().GetDomain(DomainName, out domain);
                return domain;
            }
        }

        public MailboxManager MailboxManager
        {
            get
            {
                if (mailboxManager == null)
                    Mailman.Get().GetMailboxManager(RecipientAddress, out mailboxManager);
                return mailboxManager;
            }
        }

        public LocalRecipient(string recipientAddress) : base(recipientAddress)
        {
        }

        public LocalRecipient(string recipientAddress, string rootRecipientAddress, InheritedRecipientSettings irs)
            : base(recipientAddress, rootRecipientAddress, irs)
        {
        }

        /// <summary>
        /// Adds the actions to the ones already loaded.
        /// </summary>
        public void LoadActions(ContentFilterAction2[] actions)
        {
            if (deliveryActions == null)
                deliveryActions = new List<DeliveryAction>();
            foreach (ContentFilterAction2 action in actions)
                deliveryActions.Add(new DeliveryAction(action));
        }
    }
}
