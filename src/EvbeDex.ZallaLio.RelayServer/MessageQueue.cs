using System;
using System.Collections.Generic;

using ZallaLio.Config.Logging;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.RelayServer
{
    /// <summary>
    /// Abstract message queue class
    /// </summary>
    public abstract class MessageQueue
    {
        /// <summary>
        /// Gets/sets the maximum number of threads allowed in this queue.
        /// </summary>
        public int MaxThreads
        {
            get { return maxThreads; }
            set { maxThreads = value; }
        }

        /// <summary>
        /// Number of current threads being serviced (Not the same as the number of current messages)
        /// </summary>
        public int currentThreads;

        /// <summary>
        /// Maximum number of threads allowed in this queue.
        /// </summary>
        public int maxThreads = 30;

        /// <summary>
        /// A log file to write any trace to
        /// </summary>
        private Log _log;

        /// <summary>
        /// Log file to write trace info to.
        /// </summary>
        public Log Log
        {
            get { return _log; }
            set { _log = value; }
        }

        /// <summary>
        /// Whether or not to trace queue procedures.
        /// </summary>
        protected bool trace = false;

        /// <summary>
        /// Mailman
        /// </summary>
        private Mailman _mailman;

        /// <summary>
        /// Mailman
        /// </summary>
        protected Mailman mailman
        {
            get
            {
                if (_mailman == null)
                    _mailman = Mailman.Get();
                return _mailman;
            }
        }

        /// <summary>
        /// Stores the messages in the queue to service
        /// </summary>
        private List<MessageQueueWorkItem> messageList = new List<MessageQueueWorkItem>();

        /// <summary>
        /// Object containing messages in queue.
        /// </summary>
        private Dictionary<string, MessageQueueWorkItem> messageDict = new Dictionary<string, MessageQueueWorkItem>();

        /// <summary>
        /// Synchronizer object for the messages in the queue.
        /// </summary>
        private object messageListLockObj = new object();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="maxThreads"></param>
        public MessageQueue(int maxThreads, Log log)
        {
            // Sets the field directly, so a value of zero or less makes ProcessWorkItems start
            // nothing until it is raised.
            this.maxThreads = maxThreads;
            _log = log;
        }

        /// <summary>
        /// Adds a message to the queue
        /// </summary>
        /// <param name="spoolMessage"></param>
        public void AddMessage(SpoolMessage spoolMessage)
        {
            AddMessage(spoolMessage, true);
        }

        /// <summary>
        /// Adds messages to the queue
        /// </summary>
        /// <param name="messagesToAddList"></param>
        public void AddMessages(List<SpoolMessage> messagesToAddList)
        {
            lock (messageListLockObj)
            {
                foreach (SpoolMessage spoolMessage in messagesToAddList)
                    AddMessage(spoolMessage, false);

                // Sorts once after the whole batch instead of once per message, and the lock is
                // held throughout so no item can be started before the list is ordered.
                messageList.Sort(MessageSortComparer);
                ProcessWorkItems();
            }
        }

        /// <summary>
        /// Adds a message to the queue
        /// </summary>
        /// <param name="spoolMessage"></param>
        private void AddMessage(SpoolMessage spoolMessage, bool process)
        {
            lock (messageListLockObj)
            {
                // The work item is built before the duplicate check because the dictionary key
                // comes from it; a message whose key is already queued is dropped silently.
                MessageQueueWorkItem workItem = new MessageQueueWorkItem(spoolMessage);

                //Don't allow for duplicate message ids
                if (!messageDict.ContainsKey(workItem.HashKey))
                {
                    if (trace)
                        AddTrace(spoolMessage, "Added To Queue");

                    messageDict.Add(workItem.HashKey, workItem);
                    messageList.Add(workItem);

                    //Sort the list using our priority function
                    if (process)
                    {
                        messageList.Sort(MessageSortComparer);
                        ProcessWorkItems();
                    }
                }
            }
        }

        /// <summary>
        /// Removes a message from the queue
        /// </summary>
        /// <param name="spoolMessage"></param>
        /// <returns></returns>
        protected void RemoveMessageFromQueue(SpoolMessage spoolMessage)
        {
            lock (messageListLockObj)
            {
                try
                {
                    // The key is recomputed from the message, so it must give the same value as
                    // the key taken when the item was added, or the item stays queued.
                    string hashKey = MessageQueueWorkItem.GetHashKey(spoolMessage);

                    MessageQueueWorkItem messageQueueItem = null;
                    messageDict.TryGetValue(hashKey, out messageQueueItem);

                    // Removing a message that is not queued, or was already removed, does nothing.
                    if (messageQueueItem == null)
                        return;

                    messageDict.Remove(hashKey);
                    messageList.Remove(messageQueueItem);

                    if (trace)
                        AddTrace(spoolMessage, "Removed From Queue");
                }
                catch { }
            }
        }

        /// <summary>
        /// Called after a thread has been started.  This is used to update the message count.
        /// </summary>
        protected void ThreadStarted()
        {
            System.Threading.Interlocked.Increment(ref currentThreads);
        }

        /// <summary>
        /// Called after a thread has completed.  This is used to update the message count.
        /// </summary>
        protected void ThreadCompleted()
        {
            // Checks the counter before decrementing it so an extra completion cannot drive the
            // count below zero.
            if (currentThreads > 0)
                System.Threading.Interlocked.Decrement(ref currentThreads);

            //Some threads have become available, see if there are more messages to process
            ProcessWorkItems();
        }

        /// <summary>
        /// Method used to sort messages.
        /// </summary>
        /// <param name="message1"></param>
        /// <param name="message2"></param>
        /// <returns></returns>
        private int MessageSortComparer(MessageQueueWorkItem message1, MessageQueueWorkItem message2)
        {
            // The arguments are swapped so the highest priority sorts first.
            return message2.Priority.CompareTo(message1.Priority);
        }

        protected void AddTrace(SpoolMessage spoolMessage, string text)
        {
            if (Log != null)
                Log.Add(string.Format("[{0}] {1}", spoolMessage.ID, text), LogLevels.Detailed);
        }

        /// <summary>
        /// Signals the queue to review the items in the queue and determine if anything
        /// should be processed (abstract).  After management has been completed, it calls
        /// the abstract ProcessItem method to service implementation specific procedures.
        /// </summary>
        public void ProcessWorkItems()
        {
            lock (messageListLockObj)
            {
                // Free slots: with maxThreads 30 and 28 running, at most 2 items start in this
                // pass.
                int count = maxThreads - currentThreads;
                if (count <= 0)
                    return;

                List<MessageQueueWorkItem> itemsToBeRemoved = new List<MessageQueueWorkItem>();
                // Walks the list in priority order; items already marked Processing keep their
                // place in the list but are skipped.
                for(int i = 0; i < messageList.Count; i++)
                {
                    MessageQueueWorkItem item = messageList[i];
                    if (item.ProcessingState == MessageQueueProcessState.NotProcessing)
                    {
                        if (trace)
                            AddTrace(item.spoolMessage, "Begin Processing");

                        // The count is raised before the thread starts so the completion callback
                        // can never decrement ahead of it.
                        System.Threading.Interlocked.Increment(ref currentThreads);

                        // Marked before ProcessWorkItem so a re-entrant call cannot start the same
                        // item twice.
                        item.ProcessingState = MessageQueueProcessState.Processing;

                        count--; //indicating a thread has been started

                        //Process the item
                        bool started = ProcessWorkItem(item);
                        
                        //Thread was not started and needs to be removed
                        if (!started)
                        {
                            itemsToBeRemoved.Add(item); //put in list(don't modify list while being enumerated)
                            // A failed start gives its slot back, but count was already
                            // decremented, so this pass may start fewer items than there were free
                            // slots.
                            System.Threading.Interlocked.Decrement(ref currentThreads); //revert threads
                        }

                        
                        if (count <= 0)
                            break;
                    }
                }

                // Removal happens after the loop so the list is not changed while it is being
                // indexed.
                foreach (MessageQueueWorkItem workItem in itemsToBeRemoved)
                {
                    //Return the message to its waiting state so it can be picked up again
                    if (workItem.spoolMessage.DeliveryStatus == DeliveryStatus.RemoteDeliveryProcessing)
                        workItem.spoolMessage.DeliveryStatus = DeliveryStatus.RemoteDelivery;

                    // Items whose spam check could not start return to SpamCheck and leave the
                    // queue; adding them again later lets them be picked up.
                    if (workItem.spoolMessage.DeliveryStatus == DeliveryStatus.SpamCheckProcessing)
                        workItem.spoolMessage.DeliveryStatus = DeliveryStatus.SpamCheck;

                    RemoveMessageFromQueue(workItem.spoolMessage);
                }
            }
        }

        /// <summary>
        /// Called to process a queued item
        /// </summary>
        /// <param name="workItem"></param>
        /// <returns>True if thread started, false if not</returns>
        public abstract bool ProcessWorkItem(MessageQueueWorkItem workItem);
    }
}
