using System;
using System.Collections;
using System.Collections.Generic;
using EvbeDex.ZallaLio.MailStore.Mime;
using EvbeDex.ZallaLio.RelayServer;
using ZallaLio.Config.Gateway;
using ZallaLio.Config.Messages;
using ZallaLio.RemoteInterface.DataClasses;

namespace EvbeDex.ZallaLio.Remoting
{
    public partial class RemoteSpool : MarshalByRefObject, ISpool
    {
        private DeliveryManager deliveryManager = null;

        public RemoteSpool()
        {
            deliveryManager = DeliveryManager.Get();
        }

        /// <summary>
        /// Gets a spool message.
        /// </summary>
        /// <param name="sessionStr">login session string</param>
        /// <param name="fileName">message file name</param>
        /// <param name="spoolName">message spool</param>
        /// <returns>message with only header and structure</returns>
        public MessageData GetSpoolMessage(string sessionStr, string fileName, string spoolName)
        {
            Mail.CheckSession(sessionStr);
            MessageData messageData = new MessageData();

            SpoolMessage sm = null;
            if (!deliveryManager.GetSpoolMessage(fileName, spoolName, out sm))
                throw new Exception("Spool message no longer exists.");

            try
            {
                messageData.internalDate = DateTime.Now;
                messageData.date = sm.Message.Header["date"];
                messageData.from = sm.Message.Header["from"];
                messageData.subject = sm.Message.Header["subject"];
                messageData.to = sm.Message.Header["to"];
                messageData.header = sm.Message.Header.ToString();
                messageData.priority = sm.HeaderFile.Priority;

                MimeHelper.CopyMessagePartStructure(sm.Message, sm.Message.MainPart, messageData.mainPart);
            }
            catch
            {
                throw new Exception("Spool message no longer exists.");
            }

            return messageData;
        }

        /// <summary>
        /// Gets a spool message listing.
        /// </summary>
        /// <param name="sessionStr">login session string</param>
        /// <returns>message information collection</returns>
        public SpoolListData GetSpoolMessages(string sessionStr)
        {
            return GetSpoolMessages(sessionStr, -1);
        }

        /// <summary>
        /// Gets the count of spooled messages.
        /// </summary>
        /// <param name="sessionStr">Login session string</param>
        /// <param name="reload">True to perform a reload of the spools, false to use the cached data.</param>
        /// <returns>Total number of spooled messages.</returns>
        public int GetSpoolMessageCount(string sessionStr, bool reload)
        {
            Mail.CheckSession(sessionStr);
            return deliveryManager.GetMessageCount(reload);
        }

        /// <summary>
        /// Gets the count of spooled decludes.
        /// </summary>
        /// <param name="sessionStr">Login session string</param>
        /// <param name="reload">True to perform a reload of the spools, false to use the cached data.</param>
        /// <returns>Total number of spooled decludes.</returns>
        public int GetDecludeMessageCount(string sessionStr, bool reload)
        {
            Mail.CheckSession(sessionStr);
            return deliveryManager.GetDecludeMessageCount(reload);
        }

        /// <summary>
        /// Gets a count of spooled messages for each gateway.
        /// </summary>
        /// <param name="sessionStr">Login session string</param>
        /// <returns>An array of gateway stats</returns>
        public GatewayStats[] GetGatewaySpoolCounts(string sessionStr)
        {
            Mail.CheckSession(sessionStr);
            List<GatewayStats> stats = new List<GatewayStats>();

            GatewayStats stat;
            foreach (GatewayWatchItem item in GatewayManager.gatewayWatcher.GatewayWatchItems)
            {
                stat = new GatewayStats();
                stat.guid = item.gateway.guid;
                stat.successfullyRetrievedStats = item.successfullyRetrievedSpoolCount;
                stat.spoolCount = item.spoolCount;
                stats.Add(stat);
            }

            return stats.ToArray();
        }

        /// <summary>
        /// Gets a spool message listing.
        /// </summary>
        /// <param name="sessionStr">login session string</param>
        /// <param name="count">restricts the count to specified</param>
        /// <returns>message information collection</returns>
        public SpoolListData GetSpoolMessages(string sessionStr, int count)
        {
            return GetSpoolMessages(sessionStr, count, "none", "", "");
        }

        /// <summary>
        /// Gets a spool message listing according to search and filter parameters.
        /// </summary>
        /// <param name="sessionStr">login session string</param>
        /// <param name="count">restricts the count to specified</param>
        /// <param name="sortStr">sort properties</param>
        /// <param name="search">search properties</param>
        /// <param name="filter">filter properties</param>
        /// <returns>message information collection</returns>
        public SpoolListData GetSpoolMessages(string sessionStr, int count, string sortStr, string search, string filter)
        {
            Mail.CheckSession(sessionStr);
            SpoolListData data = new SpoolListData();
            List<SpoolMessageData> list = new List<SpoolMessageData>();

            SpoolMessage[] sms = deliveryManager.SpoolMessages;
            SpoolMessageData smd = null;

            data.messageCount = deliveryManager.GetMessageCount(true);

            string searchStr = search.ToLowerInvariant().Trim();
            foreach (SpoolMessage sm in sms)
            {
                try
                {
                    if (sm.Kill)
                        continue;

                    if (!String.IsNullOrEmpty(searchStr) && !sm.HeaderFile.ReturnPath.ToLowerInvariant().Contains(searchStr))
                        continue;

                    switch (filter)
                    {
                        case "waiting":
                            // Only messages in the Waiting state that are not processing and have a remote recipient assigned are listed.
                            if ((sm.DeliveryStatus != DeliveryStatus.Waiting) || sm.IsProcessing || (sm.RemoteRecipients.Count <= 0))
                                continue;
                            break;
                    }

                    smd = new SpoolMessageData();
                    smd.status = this.GetSpoolMessageStatus(sm.DeliveryStatus);
                    smd.isThrottled = sm.IsThrottled;
                    smd.from = sm.HeaderFile.ReturnPath;
                    smd.fileName = sm.FileName;
                    smd.deliveryAttempts = sm.RelayAttempts;
                    smd.isProcessing = sm.IsProcessing;
                    smd.nextDeliveryAttempt = sm.NextRelayAttempt;
                    smd.size = (int)sm.Size;
                    smd.creationDate = sm.CreationDate;
                    smd.spoolName = sm.SpoolName;
                    smd.priority = sm.HeaderFile.Priority;

                    smd.completed = sm.CompletedRecipients.Count;
                    smd.pending = sm.LocalRecipients.Count + sm.RemoteRecipients.Count;

                    list.Add(smd);
                }
                catch { }
            }

            if (sortStr != "none")
                list.Sort(new SpoolMessageDataSorter(sortStr));

            if (count >= 0 && list.Count > count)
                list = list.GetRange(0, count);

            data.messages = list.ToArray();

            return data;
        }

        public void Reload(string sessionStr, int count)
        {
        }

        /// <summary>
        /// Converts a RelayServer.DeliveryStatus to SpoolMessageStatus.
        /// </summary>
        /// <param name="deliveryStatus">RelayServer.DeliveryStatus</param>
        /// <returns>SpoolMessageStatus</returns>
        private SpoolMessageStatus GetSpoolMessageStatus(DeliveryStatus deliveryStatus)
        {
            switch (deliveryStatus)
            {
                case DeliveryStatus.Unknown:
                    return SpoolMessageStatus.Spooled;
                case DeliveryStatus.P_FallBackSMTP:
                    return SpoolMessageStatus.Spooled;
                case DeliveryStatus.P_LocalRecipients:
                    return SpoolMessageStatus.Local;
                case DeliveryStatus.P_LocalDelivery:
                    return SpoolMessageStatus.Local;
                case DeliveryStatus.P_RemoteRecipients:
                    return SpoolMessageStatus.Remote;
                case DeliveryStatus.P_Gateway:
                    return SpoolMessageStatus.Gateway;
                case DeliveryStatus.P_NextMXFail:
                    return SpoolMessageStatus.Gateway;
                case DeliveryStatus.Failing:
                    return SpoolMessageStatus.Failing;
                case DeliveryStatus.Waiting:
                    return SpoolMessageStatus.Waiting;
                case DeliveryStatus.Sending:
                    return SpoolMessageStatus.Sending;
                default:
                    return SpoolMessageStatus.Spooled;
            }
        }

        /// <summary>
        /// Gets the recipients for a spooled message.
        /// </summary>
        /// <param name="sessionStr">login session string</param>
        /// <param name="fileName">message file name</param>
        /// <param name="spoolName">message spool</param>
        /// <returns>spooled message pending and completed recipients</returns>
        public SpoolMessageRecipient[] ListRecipients(string sessionStr, string fileName, string spoolName)
        {
            Mail.CheckSession(sessionStr);
            ArrayList recipients = new ArrayList();
            SpoolMessage sm = null;

            try
            {
                if (!deliveryManager.GetSpoolMessage(fileName, spoolName, out sm))
                    throw new Exception("Spool message no longer exists.");
            }
            catch
            {
                throw new Exception("Spool message no longer exists.");
            }

            try
            {
                ArrayList completedRecipients = sm.GetCompletedRecipientsCopy();
                ArrayList pendingRecipients = sm.GetPendingRecipientsCopy();

                foreach (Recipient recipient in completedRecipients)
                {
                    recipients.Add(new SpoolMessageRecipient(recipient.RecipientAddress, SpoolMessageRecipientStatus.Completed, recipient.lastError));
                }

                foreach (Recipient recipient in pendingRecipients)
                {
                    recipients.Add(new SpoolMessageRecipient(recipient.RecipientAddress, SpoolMessageRecipientStatus.Pending, recipient.lastError));
                }
            }
            catch
            {
                throw new Exception("Failed to get recipients.");
            }

            return (SpoolMessageRecipient[])recipients.ToArray(typeof(SpoolMessageRecipient));
        }

        /// <summary>
        /// Removes a message from the spool.
        /// </summary>
        /// <param name="sessionStr">login session string</param>
        /// <param name="fileName">message file name</param>
        /// <param name="spoolName">message spool</param>
        public void RemoveMessage(string sessionStr, string fileName, string spoolName)
        {
            Mail.CheckSession(sessionStr);
            foreach (SpoolMessage sm in deliveryManager.SpoolMessages)
                if (sm.FileName == fileName)
                    sm.Kill = true;
        }

        /// <summary>
        /// Removes all messages from the spool.
        /// </summary>
        /// <param name="sessionStr">login session string</param>
        public void RemoveAllMessages(string sessionStr)
        {
            Mail.CheckSession(sessionStr);
            SpoolMessage[] sms = deliveryManager.SpoolMessages;

            foreach (SpoolMessage sm in sms)
                deliveryManager.Kill(System.IO.Path.GetFileName(sm.FileName), sm.SpoolName);
        }

        /// <summary>
        /// Moves all messages from failing status to waiting status, effectively resetting retry times.
        /// </summary>
        /// <param name="sessionStr">login session string</param>
        public void ResetAllMessages(string sessionStr)
        {
            Mail.CheckSession(sessionStr);
            deliveryManager.ResetRetries();
        }

        /// <summary>
        /// Moves a message from failing status to waiting status, effectively resetting retry time to have the message ready for immediate delivery.
        /// </summary>
        /// <param name="sessionStr">Login session string</param>
        /// <param name="fileName">Message file name</param>
        /// <param name="spoolName">Message spool</param>
        public void PushMessageDelivery(string sessionStr, string fileName, string spoolName)
        {
            Mail.CheckSession(sessionStr);
            deliveryManager.PushDelivery(fileName, spoolName);
        }


        public void SetMessagePriority(string sessionStr, string fileName, string spoolName, int priority)
        {
            Mail.CheckSession(sessionStr);
            deliveryManager.SetMessagePriority(fileName, spoolName, priority);
        }

        /// <summary>
        /// Sends a mail list digest immediately.
        /// </summary>
        /// <param name="sessionStr">Login session string</param>
        public void SendMailListDigest(string sessionStr, string listAddress)
        {
            Mail.CheckSession(sessionStr);
            deliveryManager.SendMailListDigest(listAddress);
        }

        /// <summary>
        /// Gets whether the DeliveryManager is running or not.
        /// </summary>
        /// <param name="sessionStr">Login session string</param>
        /// <returns>True if the manager is running.</returns>
        public bool IsRunning(string sessionStr)
        {
            Mail.CheckSession(sessionStr);
            return deliveryManager.IsRunning;
        }
    }
}
