/*
 * Runs spam checks for queued messages, each on its own background thread through a
 * SpamCheckQueueWorkSession. The base MessageQueue decides which items start and counts threads.
 * ProcessWorkItem reports whether a thread was started. On completion the message is marked for
 * local delivery, removed from the queue, and ThreadCompleted frees the slot so waiting items can
 * start.
 */
using System;
using System.Threading;

using ZallaLio.Config.Logging;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.RelayServer
{
    /// <summary>
    /// Spam checking queue class
    /// </summary>
    public class SpamCheckQueue : MessageQueue
    {
        public SpamCheckQueue(int maxThreads, Log log)
            : base(maxThreads, log)
        {
            // With tracing off, the AddTrace calls in this class write nothing.
            trace = false;
        }

        public override bool ProcessWorkItem(MessageQueueWorkItem workItem)
        {
            bool returnVal = false;

            try
            {
                if (trace)
                    AddTrace(workItem.spoolMessage, "SpamCheck Processing Thread Started");

                // Spawn off a thread that will execute the tasks and monitor for completed tasks    
                SpamCheckQueueWorkSession workSession = new SpamCheckQueueWorkSession(workItem, Log);
                workSession.completionEvent += new SpamCheckQueueWorkSessionCompletionDelegate(workSession_completionEvent);

                // The thread is kept on the work item; DoChecks raises completionEvent when it
                // finishes.
                workItem.runThread = new Thread(new ThreadStart(workSession.DoChecks));
                workItem.runThread.IsBackground = true;
                workItem.runThread.Start();

                // Reached only if Start succeeded; on false the base class reverts the thread
                // count, resets SpamCheckProcessing to SpamCheck and drops the item from the
                // queue.
                returnVal = true;
            }
            catch (Exception ex)
            {
                if (Log != null)
                {
                    string message = string.Format("[{0}] Exception: {1}", workItem.spoolMessage.ID, ex.Message);
                    Log.Add(message, LogLevels.Detailed);
                }
            }

            return returnVal;
        }

        /// <summary>
        /// Called when a queue thread has completed its process
        /// </summary>
        /// <param name="workItem"></param>
        private void workSession_completionEvent(MessageQueueWorkItem workItem)
        {
            if (trace)
                AddTrace(workItem.spoolMessage, "SpamCheck Processing Thread Completed");

            // The message leaves the queue before ThreadCompleted runs, so the next
            // ProcessWorkItems pass no longer sees it.
            workItem.spoolMessage.DeliveryStatus = DeliveryStatus.LocalDelivery;
            RemoveMessageFromQueue(workItem.spoolMessage);
            ThreadCompleted();
        }
    }
}
