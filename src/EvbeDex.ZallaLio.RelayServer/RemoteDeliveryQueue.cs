using System;
using System.Threading;
using System.Collections;
using EvbeDex.ZallaLio.SmtpClient;
using EvbeDex.ZallaLio.MailStore;
using System.Runtime.CompilerServices;

namespace EvbeDex.ZallaLio.RelayServer
{
    /// <summary>
    /// The object that will be stored in the remote delivery queue's results delegate
    /// </summary>
    public class RemoteDeliveryResultsEventArgs
    {
        public SpoolMessage spoolMessage;
        public ArrayList resultList = new ArrayList();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="spoolMessage"></param>
        /// <param name="resultList"></param>
        public RemoteDeliveryResultsEventArgs(SpoolMessage spoolMessage, ArrayList resultList)
        {
            this.spoolMessage = spoolMessage;
            this.resultList = resultList;
        }
    }



    /// <summary>
    /// Stores the delivery result for a specific recipient
    /// </summary>
    public class RemoteDeliveryRecipientResult
    {
        public Recipient recipient;
        public SmtpRecipientResult result;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="recipient">recipient of the delivery (including, of course, the bounce addresses)</param>
        /// <param name="result">result of the delivery attempt</param>
        public RemoteDeliveryRecipientResult(Recipient recipient, SmtpRecipientResult result)
        {
            this.recipient = recipient;
            this.result = result;
        }
    }



    /// <summary>
    /// The queue manages work items and threaded processing.
    /// </summary>
    public class RemoteDeliveryQueue : MessageQueue
    {
        /// <summary>
        /// Will fire when a remote domain is done being processed
        /// </summary>
        public event RemoteDeliveryResultsDelegate remoteDeliveryResultsEvent;
        /// <summary>
        /// Will fire when delivery is blocked due to a forbidden forward
        /// </summary>
        public event ForwardProhibitedDelegate forwardProhibitedEvent;
        /// <summary>
        /// Will fire when delivery is blocked due to server spam settings
        /// </summary>
        public event OutgoingSpamCheckDelegate outGoingSpamEvent;
        /// <summary>
        /// Will fire when the delivery agent wants to update the tracked session bandwidth
        /// </summary>
        public event DeliverySessionStatDelegate reportBandwidthEvent;
        /// <summary>
        /// Will fire when the delivery agent wants to update the tracked failed connections
        /// </summary>
        public event DeliverySessionStatDelegate reportFailedConnectionsEvent;
        /// <summary>
        /// Will fire when the delivery agent wants to update the tracked new connections
        /// </summary>
        public event DeliverySessionStatDelegate reportNewConnectionsEvent;
        /// <summary>
        /// Will fire when the delivery agent wants to update the tracked terminated connections
        /// </summary>
        public event DeliverySessionStatDelegate reportTerminatedConnectionEvent;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="maxThreads">Maximum number of threads that should be processing from this queue at any given time</param>
        public RemoteDeliveryQueue(int maxThreads, Log log)
            : base(maxThreads, log)
        {
            trace = false;
        }

        /// <summary>
        /// Processes an item from the queue by sending the message to the remote mail server.  The actually
        /// sending of the message it done on a separate thread that waits for completion
        /// </summary>
        /// <param name="workItem">The item to process.</param>
        /// <returns>A value that shows whether the item could be processed.</returns>
        public override bool ProcessWorkItem(MessageQueueWorkItem workItem)
        {
            bool success = false;

            try
            {
                if (trace)
                {
                    AddTrace(workItem.spoolMessage, "RemoteDelivery Processing Thread Started");
                }

                // A throttled message is not started and false is returned, so the caller sees
                // that the item could not be processed this time.
                if (workItem.spoolMessage.IsThrottled)
                {
                    if (trace)
                    {
                        AddTrace(workItem.spoolMessage, "Can't process message.  Throttle limit exceeded.");
                    }

                    return false;
                }

                // Begin the delivery of the message
                RemoteDeliverySession deliverySession = new RemoteDeliverySession(workItem.spoolMessage);

                // Pass the logging down
                deliverySession.Log = this.Log;

                // Attach events to the delivery session
                deliverySession.remoteDeliveryResultsEvent += new RemoteDeliveryResultsDelegate(deliverySession_remoteDeliveryResultsEvent);
                // Each session event is relayed to the queue's own event of the same kind, so
                // listeners subscribe once on the queue instead of on every short-lived session.
                deliverySession.forwardProhibitedEvent += new ForwardProhibitedDelegate(deliverySession_forwardProhibitedEvent);
                deliverySession.outGoingSpamEvent += new OutgoingSpamCheckDelegate(deliverySession_outGoingSpamEvent);
                deliverySession.reportBandwidthEvent += new DeliverySessionStatDelegate(deliverySession_reportBandwidthEvent);
                deliverySession.reportFailedConnectionsEvent += new DeliverySessionStatDelegate(deliverySession_reportFailedConnectionsEvent);
                deliverySession.reportNewConnectionsEvent += new DeliverySessionStatDelegate(deliverySession_reportNewConnectionsEvent);
                deliverySession.reportTerminatedConnectionEvent += new DeliverySessionStatDelegate(deliverySession_reportTerminatedConnectionEvent);

                // Spin off a separate thread to actually do the sending and pass in the current started thread so we can check the status 
                // later.  Remote delivery is done on a separate thread so that the thread from the inbound queue can wait for the results
                // and record them in the transaction log.  This is essential due to the fact that remote connections many times take
                // 30-60 seconds or more before timing out and we don't want processing to be stalled on this queue for extended periods
                // of time because many different MX servers are being tried, etc.
                workItem.runThread = new Thread(new ThreadStart(deliverySession.Send));
                // The thread is named before Start, because a thread's name can be set only once.
                // At this point Name is still unset, so the result is just the prefix.
                workItem.runThread.Name = "deliverySend_" + workItem.runThread.Name;
                workItem.runThread.Priority = ThreadPriority.Normal;
                workItem.runThread.Start();

                // True here means only that the send thread was started, not that delivery
                // succeeded. The outcome arrives later through the results event.
                success = true;
            }
            catch (Exception ex)
            {
                // Any failure while setting up the session is logged with the message ID and
                // reported as false; the exception is not rethrown to the queue.
                string msg = string.Format("[{0}] Exception: {1}", workItem.spoolMessage.ID, ex.Message);

                if(Log != null)
                    Log.Add(msg, global::ZallaLio.Config.Logging.LogLevels.Exception);
            }

            return success;
        }

        /// <summary>
        /// Fires when remote delivery has concluded, notifies listeners
        /// </summary>
        /// <param name="args"></param>
        void deliverySession_remoteDeliveryResultsEvent(RemoteDeliveryResultsEventArgs args)
        {
            // Notify listeners
            try
            {
                // This runs on the delivery thread, not on the thread that queued the item, so
                // listeners must cope with being called from worker threads.
                if (remoteDeliveryResultsEvent != null)
                {
                    remoteDeliveryResultsEvent(args);
                }
            }
            catch { /* Don't let a listener crash other processing */ }

            if (this.trace)
            {
                this.AddTrace(args.spoolMessage, "RemoteDelivery Processing Thread Completed");
            }

            // Take the message out of the local queue
            args.spoolMessage.DeliveryStatus = DeliveryStatus.RemoteDelivery;
            // Removal and ThreadCompleted run even if a listener throws, because the try above
            // swallows listener exceptions; otherwise the message and the thread slot would never
            // be released.
            RemoveMessageFromQueue(args.spoolMessage);

            // Notify that we are done
            ThreadCompleted();
        }

        /// <summary>
        /// Fires to report terminated connection stat to any listeners attempting to track server statistics
        /// </summary>
        /// <param name="args"></param>
        void deliverySession_reportTerminatedConnectionEvent(DeliverySessionStatArgs args)
        {
            // Stat events are passed straight through. Unlike the results event, a listener
            // exception here propagates back into the delivery session.
            if (reportTerminatedConnectionEvent != null)
            {
                reportTerminatedConnectionEvent(args);
            }
        }

        /// <summary>
        /// Fires to report new connections stat to any listeners attempting to track server statistics
        /// </summary>
        /// <param name="args"></param>
        void deliverySession_reportNewConnectionsEvent(DeliverySessionStatArgs args)
        {
            if (reportNewConnectionsEvent != null)
            {
                reportNewConnectionsEvent(args);
            }
        }

        /// <summary>
        /// Fires to report failed connections stat to any listeners attempting to track server statistics
        /// </summary>
        /// <param name="args"></param>
        void deliverySession_reportFailedConnectionsEvent(DeliverySessionStatArgs args)
        {
            if (reportFailedConnectionsEvent != null)
            {
                reportFailedConnectionsEvent(args);
            }
        }

        /// <summary>
        /// Fires to report bandwidth stat to any listeners attempting to track server statistics
        /// </summary>
        /// <param name="args"></param>
        void deliverySession_reportBandwidthEvent(DeliverySessionStatArgs args)
        {
            if (reportBandwidthEvent != null)
            {
                reportBandwidthEvent(args);
            }
        }

        /// <summary>
        /// Fires when server settings prohibit outgoing messages for the given sender
        /// </summary>
        /// <param name="senderAddress"></param>
        void deliverySession_outGoingSpamEvent(string senderAddress)
        {
            if (outGoingSpamEvent != null)
            {
                outGoingSpamEvent(senderAddress);
            }
        }

        /// <summary>
        /// When a delivery attempt is blocked due to domainsettings.allow_forward == false
        /// </summary>
        /// <param name="localDomain"></param>
        /// <param name="targetAddress"></param>
        void deliverySession_forwardProhibitedEvent(string localDomain, string targetAddress)
        {
            //notify listeners if added            
            if (forwardProhibitedEvent != null)
            {
                // Only the local domain and target address are passed on; the queue takes no
                // action of its own on a prohibited forward.
                forwardProhibitedEvent(localDomain, targetAddress);
            }
        }
    }
}
