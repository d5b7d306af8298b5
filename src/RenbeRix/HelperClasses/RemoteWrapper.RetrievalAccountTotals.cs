using ZallaLio.RemoteInterface.DataClasses;
using EvbeDex.ZallaLio.Remoting;

namespace RenbeRix.HelperClasses
{
    public static partial class RemoteWrapper
    {
        /// <summary>
        /// How many POP retrieval accounts the users of the domain have, against the domain's
        /// maximum.
        /// </summary>
        public static int GetTotalDomainPopRetrievalAccounts(UserData usr, string domain)
        {
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.GetPopRetrievalCountForDomain(sessionStr, domain);
            });
        }

        public static int GetTotalDomainImapRetrievalAccounts(UserData usr, string domain)
        {
            return SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                return RemoteMail.mail.GetImapRetrievalCountForDomain(sessionStr, domain);
            });
        }

        /// <summary>
        /// Takes the share of owner's item out of the user emailAddress's connected shares (an
        /// administrator removing a user from a shared resource).
        /// </summary>
        public static void DisconnectFromShare(UserData usr, string emailAddress, string owner, ZallaLio.RemoteInterface.Sharing.SharingItem type, string itemID)
        {
            SessionCallWithConnection(usr, delegate(string sessionStr)
            {
                UserData user = RemoteMail.mail.GetUser(sessionStr, emailAddress);
                user.sessionStr = sessionStr;
                RemoteMail.mail.DisconnectFromShare(user, owner, type, itemID);
            });
        }
    }
}
