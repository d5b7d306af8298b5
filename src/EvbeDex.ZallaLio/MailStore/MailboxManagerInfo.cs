using System;
using System.Security.AccessControl;

using EvbeDex.Common.Diagnosing;
using EvbeDex.Common.Security;
using EvbeDex.ZallaLio.GroupFileAccess;
using EvbeDex.ZallaLio.MailStore.Mime;
using EvbeDex.ZallaLio.Mime;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// This class is just a simple container to pass to the MailboxManagerList.
	/// </summary>
	public class MailboxManagerInfo
	{
		/// <summary>
		/// The name is stored trimmed and in lower case, so names that differ only in case or
		/// surrounding spaces compare equal.
		/// </summary>
		private string name = "";
		private long size;
		private bool hasAlerts;

		/// <summary>
		/// This constructor sets the name and size of the mailbox manager.
		/// </summary>
		/// <param name="name">The name of the mailbox manager (an email address).</param>
		public MailboxManagerInfo(string name,long size)
		{
			// A null name throws here.
			this.name = name.Trim().ToLowerInvariant();
			this.size = size;
		}

		/// <summary>
		/// This constructor sets the name and size of the mailbox manager.
		/// </summary>
		/// <param name="name">The name of the mailbox manager (an email address).</param>
		public MailboxManagerInfo(string name, long size, bool hasAlerts)
		{
		    this.hasAlerts = hasAlerts;
            this.name = name.Trim().ToLowerInvariant();
			this.size = size;
		}

        /// <summary>
        /// Gets the name of this mailbox manager.
        /// </summary>
        public string Name {
			get { return name; }
		}

        /// <summary>
        /// Gets or sets whether this mailbox has any alerts.
        /// </summary>
        public bool HasAlerts
        {
            get { return hasAlerts; }
            set { hasAlerts = value; }
        }

        /// <summary>
		/// Gets the size of this mailbox in KB.
		/// </summary>
		public long Size {
			get { return size; }
			set { size = value; }
		}

		/// <summary>
		/// This method returns the name of this user.
		/// An email address in the orientation of 'mailbox@domain.com'.
		/// </summary>
		/// <returns>A string containing the name of this user.</returns>
		public override string ToString()
		{
			return name; 
		}
	}
}
