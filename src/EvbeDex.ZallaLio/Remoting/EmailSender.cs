/*
 * Sends one email to a single address, a domain's users, every user, or every domain admin, on its
 * own low-priority background thread started by the constructor. The constructor stores the
 * message fields first and then starts the thread, whose send method reads those fields. Group
 * sends build semicolon-separated "name@domain;" lists and pass each batch to
 * EventHelper.SendEmailBCC. Any exception ends the sending without being reported, and batches
 * sent before it stay sent.
 */
using System;
using System.Text;
using System.Threading;

using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Stats;

namespace EvbeDex.ZallaLio.Remoting
{
    /// <summary>
    /// Helper class to send emails to groups of recipients on a background thread
    /// </summary>
    public class EmailSender
    {
        /// <summary>
        /// Stays null when the recipient type is not recognized.
        /// </summary>
        public Thread thread;

        public string recipientType;

        public string recipient;

        public string subject;

        public string message;
        public string toHeader;

        public string from;

        public bool html;

        /// <summary>
        /// Constructor - Sets up the email's recipient information and starts sending on a background thread
        /// </summary>
        /// <param name="recipientType">The type of recipient this should send to</param>
        public EmailSender(bool html, string recipientType, string from, string recipient, string toHeader, string subject, string message)
        {
            this.recipientType = recipientType;
            this.recipient = recipient;
            this.subject = subject;
            this.message = message;
            this.toHeader = toHeader;
            this.from = from;
            this.html = html;

            ThreadStart ts;
            // The type is matched case-insensitively. An unknown type returns before a thread is
            // created, so nothing is sent.
            switch (recipientType.ToLowerInvariant())
            {
                case "email":
                    ts = new ThreadStart(SendToUser);
                    break;
                case "domain":
                    ts = new ThreadStart(SendToDomain);
                    break;
                case "allusers":
                    ts = new ThreadStart(SendToAllUsers);
                    break;
                case "alldomainadmins":
                    ts = new ThreadStart(SendToAllDomainAdmins);
                    break;
                default:
                    return;
            }

            this.thread = new Thread(ts);
            this.thread.Priority = ThreadPriority.Lowest;
            // As a background thread, it does not keep the process alive, so sends still running
            // at shutdown are cut off.
            this.thread.IsBackground = true;

            this.thread.Start();
        }

        public void SendToAllUsers()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                int i = 0;
                // Takes addresses from each domain's AccountList.UserList, not from UsersArr as
                // the admin send does.
                foreach (Domain dEn in Mailman.Get().DomainsArr)
                {
                    foreach (AccountItem user in dEn.AccountList.UserList)
                    {
                        sb.AppendFormat("{0}@{1};", user.name, dEn.name);

                        i++;
                        // The counter is checked after the increment, so a batch is sent when it
                        // reaches 501 addresses. The builder and counter are then reset for the
                        // next batch.
                        if (i > 500)
                        {
                            EventHelper.SendEmailBCC(html, from, sb.ToString(), toHeader, subject, message);
                            i = 0;
                            sb = new StringBuilder();
                        }

                    }
                }

                EventHelper.SendEmailBCC(html, from, sb.ToString(), toHeader, subject, message);
            }
            catch { }
        }

        public void SendToAllDomainAdmins()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                int i = 0;
                foreach (Domain domain in Mailman.Get().DomainsArr)
                {
                    foreach (User user in domain.UsersArr)
                    {
                        // Only users whose security marks them as domain admin are collected. The
                        // same 501-address batching applies.
                        if (!user.Security.isDomainAdmin) 
                            continue;

                        sb.AppendFormat("{0}@{1};", user.UserName, domain.name);

                        i++;
                        if (i > 500)
                        {
                            EventHelper.SendEmailBCC(html, from, sb.ToString(), toHeader, subject, message);
                            i = 0;
                            sb = new StringBuilder();
                        }

                    }
                }

                EventHelper.SendEmailBCC(html, from, sb.ToString(), toHeader, subject, message);
            }
            catch { }

        }

        public void SendToDomain()
        {
            try
            {
                Domain domain;
                // If the recipient does not name a known domain, nothing is sent.
                if (Mailman.Get().GetDomain(recipient, out domain))
                {
                    StringBuilder sb = new StringBuilder();

                    int i = 0;
                    foreach (AccountItem user in domain.AccountList.UserList)
                    {
                        sb.AppendFormat("{0}@{1};", user.name, domain.name);

                        i++;
                        if (i > 500)
                        {
                            EventHelper.SendEmailBCC(html, from, sb.ToString(), toHeader, subject, message);
                            i = 0;
                            sb = new StringBuilder();
                        }
                    }

                    EventHelper.SendEmailBCC(html, from, sb.ToString(), toHeader, subject, message);
                }
            }
            catch { }
        }

        public void SendToUser()
        {
            try
            {
                // The recipient string is passed unchanged as the BCC list, so it may already hold
                // several semicolon-separated addresses.
                EventHelper.SendEmailBCC(html, from, recipient, toHeader, subject, message);
            }
            catch { }
        }
    }
}
