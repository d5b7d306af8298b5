using System;
using System.Collections;

namespace EvbeDex.ZallaLio.RelayServer
{
	/// <summary>
	/// EventArgs for the spam alert event.
	/// </summary>
	public class SpamAlertEventArgs
	{
		/// <summary>
		/// The number of repeated messages that triggered the notification
		/// </summary>
		public int repeatThreshold = 0;
		/// <summary>
		/// The from address of the alerted messages
		/// </summary>
		public string offendingAddress = "";

		/// <summary>
		/// The time span that this alert covers
		/// </summary>
		public TimeSpan monitorTimeSpan = new TimeSpan(0, 5, 0);
	}

	/// <summary>
	/// Monitors messages that pass through ZallaLio for abuses.
	/// </summary>
	public class SpamMonitor
	{
		/// <summary>
		/// Called while Add runs, on the thread that called Add.
		/// </summary>
		public event SpamAlertDelegate spamAlertEvent;
		/// <summary>
		/// How many identical messages in <see cref="monitorTickLength"/> time will cause this event to fire
		/// </summary>
		public int repeatThreshold = 5;
		/// <summary>
		/// AutoNotify email address
		/// </summary>
		public string NotifyEmailAddress;
		/// <summary>
		/// The hashtable that is monitored.  Keys are addresses that have been involved in monitored messages
		/// </summary>
		public Hashtable messageHash = new Hashtable();

		/// <summary>
		/// The amount of milliseconds allowed between <see cref="repeatThreshold"/> messages
		/// </summary>
		public long monitorTickLength = 5*60*1000;

		/// <summary>
		/// The last start time of the spam monitor.  When the monitorTickLength is exceeded,
		/// this value will be reset, and the hash cleared.
		/// </summary>
		private DateTime lastStart = DateTime.UtcNow;
		/// <summary>
		/// The last time we sent a notification
		/// </summary>
		private DateTime lastNotif = DateTime.UtcNow.AddHours(-1);

		/// <summary>
		/// Constructor for a SpamMonitor
		/// </summary>
		public SpamMonitor(int repeatThreshold, int monitorTimeLengthInMinutes)
		{
			this.repeatThreshold = repeatThreshold;
			// The L suffix makes the multiply a long, so large minute counts do not overflow int.
			this.monitorTickLength = monitorTimeLengthInMinutes * 60000L;
		}

		/// <summary>
		/// COnstructor for a SpamMonitor
		/// </summary>
		public SpamMonitor(int repeatThreshold, TimeSpan monitorTimeSpan)
		{
			this.repeatThreshold = repeatThreshold;
			this.monitorTickLength = (long)monitorTimeSpan.TotalMilliseconds;
		}

		/// <summary>
		/// Adds an item to the hash, and compares the creation times (if we're in the same monitor time span, else clears hash) 
		/// to find repeated messages.
		/// </summary>
		/// <param name="fromAddress">From address</param>
		/// <param name="messageSize">Size of the message</param>
		public void Add(string fromAddress, int messageSize)
		{
			this.Add(fromAddress, messageSize, 1);
		}

		public void Add(string fromAddress, int messageSize, int count)
		{
			try
			{
				// After an alert, nothing is counted for an hour; the table is left as it was.
				if (lastNotif.AddHours(1) > DateTime.UtcNow)
					return;

				AutoNotifyMessageItem item;
				string key = AutoNotifyMessageItem.GetHashKey(fromAddress, messageSize);

				// A fixed window: every count is dropped when the window ends, not just old
				// messages.
				if (lastStart.AddMilliseconds(this.monitorTickLength) < DateTime.UtcNow)
				{
					lock (this.messageHash.SyncRoot)
					{
						this.messageHash.Clear();
					}
					this.lastStart = DateTime.UtcNow;
				}


				lock (this.messageHash.SyncRoot)
				{


					if (this.messageHash.Contains(key))
					{
						item = (AutoNotifyMessageItem)this.messageHash[key];
					}
					else
					{
						item = new AutoNotifyMessageItem(fromAddress, messageSize);
						this.messageHash.Add(item.GetHashKey(), item);
					}
				}


				item.AddToCounter(count);

				// Fires only when the count exceeds the threshold, so with a threshold of 5 the
				// sixth identical message raises the alert.
				if (item.Count > this.repeatThreshold && spamAlertEvent != null)
				{
					SpamAlertEventArgs saea = new SpamAlertEventArgs();
					// The cast to int limits this to windows below about 24.8 days; longer ones
					// overflow.
					saea.monitorTimeSpan = new TimeSpan(0, 0, 0, 0,(int)this.monitorTickLength);
					saea.repeatThreshold = this.repeatThreshold;
					saea.offendingAddress = item.FromAddress;

					this.spamAlertEvent(this, saea);

					lastNotif = DateTime.UtcNow;
				}
			}
			catch { }
		}
	}
}
