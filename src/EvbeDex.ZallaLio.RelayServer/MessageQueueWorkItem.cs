/*
 * Wraps a spool message for the processing queue, tracking whether it is pending or being
 * processed and the thread running it. Priority and the hash key are read from the wrapped
 * message, so spoolMessage must be set before either is used.
 */
using System.Threading;
using EvbeDex.ZallaLio.MailStore;

namespace EvbeDex.ZallaLio.RelayServer
{
	public class MessageQueueWorkItem
	{
		private MessageQueueProcessState processState = MessageQueueProcessState.Pending;
		private string _hashKey = "";

		public SpoolMessage spoolMessage = null;
		
		public Thread runThread = null;

		public int Priority
		{
			get { return this.spoolMessage.Priority; }
		}

		public bool IsPending
		{
			get { return this.processState == MessageQueueProcessState.Pending; }
		}

		public bool IsProcessing
		{
			get { return this.processState == MessageQueueProcessState.Processing; }
		}

		public MessageQueueProcessState ProcessingState
		{
			get { return this.processState; }
			set { this.processState = value; }
		}

		public string HashKey
		{
			get
			{
				// An empty string means the key has not been fetched yet, so the first read
				// computes and caches it. If GetHashKey itself returns an empty string, it is
				// asked again on every read.
				if (_hashKey.Length == 0)
				{
					_hashKey = spoolMessage.GetHashKey();
				}
				return _hashKey;
			}
		}

		public MessageQueueWorkItem( SpoolMessage spoolMessage )
		{
			this.spoolMessage = spoolMessage;
		}

		public static string GetHashKey(SpoolMessage spoolMessage)
		{
			return spoolMessage.GetHashKey();
		}
	}
}
