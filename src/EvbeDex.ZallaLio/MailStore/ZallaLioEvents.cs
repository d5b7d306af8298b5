using System;
using System.Linq;
using System.IO.Compression;
using System.Security.Cryptography.X509Certificates;
using EvbeDex.Common;
using EvbeDex.Compression;
using EvbeDex.Standards;
using EvbeDex.SmarterSpam;
using EvbeDex.ActiveSync;
using EvbeDex.ActiveSync.Namespaces;
using EvbeDex.LicensingEx;
using EvbeDex.MailSigning;
using EvbeDex.MailAgents;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Branding;
using EvbeDex.ZallaLio.Orders;
using EvbeDex.ZallaLio.SystemCore;
using ZallaLio.Config;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// Event arguments from the SessionPing event
    /// </summary>
    public class SessionPingEventArgs
    {
        public SessionPingEventArgs()
        {
        }
    }

    /// <summary>
    /// Event arguments for the MessageAdded event
    /// </summary>
    public class MessageEventArgs
    {
        /// <summary>
        /// Distinguishes received from sent messages; size is an int, so it is limited to about 2
        /// GB.
        /// </summary>
        public bool incoming = true;
        public int size = 0;

        public MessageEventArgs(bool incoming, int size)
        {
            this.incoming = incoming;
            this.size = size;
        }
    }

    /// <summary>
    /// Defines information about a mailbox, contains a name of the mailbox and disk space used by the mailbox
    /// </summary>
    [Serializable()]
    public class MailboxInfo : IComparable
    {
        /// <summary>
        /// Name of the mailbox
        /// </summary>
        public string name = "";

        /// <summary>
        /// Size of the mailbox, in bytes
        /// </summary>
        public long size;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Name of the mailbox</param>
        /// <param name="size">Size of the mailbox in bytes</param>
        public MailboxInfo(string name, long size)
        {
            this.name = name;
            this.size = size;
        }

        /// <summary>
        /// Mailboxinfo string representation, name of the mailbox
        /// </summary>
        /// <returns>Name of the mail box</returns>
        public override string ToString()
        {
            return this.name;
        }

        /// <summary>
        /// Default compare to, compares based off of the mailbox name
        /// </summary>
        /// <param name="a">Object to compare this object to, must be a MailboxInfo object instance</param>
        /// <returns>0 if the objects match, less than 0 if this instance should be before the other object, and greater than 0 if this instance should be after the other object</returns>
        public int CompareTo(object a)
        {
            MailboxInfo a1 = (MailboxInfo)this;
            MailboxInfo a2 = (MailboxInfo)a;

            // Culture-sensitive and case-sensitive comparison. It throws if the argument is not a
            // MailboxInfo.
            return string.Compare(a1.name, a2.name);
        }
    }
}
