/*
 * A serializable forwarding setup for a mailbox: the addresses to forward to, whether the mailbox
 * copy is deleted on forward, and a spam forward option string.
 */
using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    [Serializable()]
    public class MailboxForwardList
    {
        #region Constructors

        public MailboxForwardList(string[] forwardList, bool DeleteOnForward, string spamForwardOption)
        {
            this._ForwardList = forwardList;
            this.DeleteOnForward = DeleteOnForward;
            this.spamForwardOption = spamForwardOption;
        }

        /// <summary>
        /// Leaves DeleteOnForward at true and spamForwardOption at "medium".
        /// </summary>
        public MailboxForwardList(string[] forwardList)
        {
            this._ForwardList = forwardList;
        }
        #endregion

        #region Members
        public string spamForwardOption = "medium";

        /// <summary>
        /// Starts empty; either constructor replaces it with the passed array as given, null
        /// included.
        /// </summary>
        private string[] _ForwardList = new string[0];

        protected bool _DeleteOnForward = true;

        public string[] ForwardList
        {
            get { return _ForwardList; }
            set { _ForwardList = value; }
        }

        public bool DeleteOnForward
        {
            get { return _DeleteOnForward; }
            set { _DeleteOnForward = value; }
        }

        #endregion

    	public string SpamForwardOption { get { return spamForwardOption; } set { spamForwardOption = value; } }
    }
}
