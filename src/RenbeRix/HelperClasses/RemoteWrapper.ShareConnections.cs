using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using EvbeDex.ZallaLio.Remoting;
using EvbeDex.Common.IO.Logging;
using ZallaLio.Config.Exceptions;

namespace RenbeRix.HelperClasses
{
    public static partial class RemoteWrapper
    {
        /// <summary>
        /// The owner's share of the item that the user may connect to, or null when there is none; like
        /// GetSharesAvailableToUser, the call takes the user, not a session.
        /// </summary>
        public static ShareConnectorData GetAvailableShare(UserData user, string ownerUsername, SharingItem item, string itemID)
        {
            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    return RemoteMail.mail.GetAvailableShare(user, ownerUsername, item, itemID);
                }
            }
            catch (SessionTimeOutException)
            {
                RefreshSession(ref user);
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    return RemoteMail.mail.GetAvailableShare(user, ownerUsername, item, itemID);
                }
            }
        }

        /// <summary>
        /// Connects the user to the share under the connector's friendly name; false when the share is not
        /// available to the user.
        /// </summary>
        public static bool ConnectToShare(UserData user, ShareConnectorData connector)
        {
            try
            {
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    return RemoteMail.mail.ConnectToShare(user, connector);
                }
            }
            catch (SessionTimeOutException)
            {
                RefreshSession(ref user);
                RemoteMail.ThrowErrorIfNotConnected();
                using (RemotingTracker tracker = new RemotingTracker())
                {
                    return RemoteMail.mail.ConnectToShare(user, connector);
                }
            }
        }
    }
}
