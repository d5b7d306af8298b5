using System;
using System.Collections.Generic;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Sums the values reported in the last hour, for the per hour throttling limits.
	/// </summary>
	public class ThrottleWatcher
	{
		private static readonly TimeSpan window = TimeSpan.FromHours(1);
		private readonly Queue<KeyValuePair<DateTime, long>> values = new Queue<KeyValuePair<DateTime, long>>();
		private long total = 0;

		/// <summary>
		/// Adds a value, such as a message count or a number of bytes.
		/// </summary>
		public void ReportValue(long value)
		{
			lock (values)
			{
				values.Enqueue(new KeyValuePair<DateTime, long>(DateTime.UtcNow, value));
				total += value;
			}
		}

		/// <summary>
		/// The sum of the values reported in the last hour.
		/// </summary>
		public long Total
		{
			get
			{
				lock (values)
				{
					DateTime start = DateTime.UtcNow - window;
					while (values.Count > 0 && values.Peek().Key < start)
						total -= values.Dequeue().Value;
					return total;
				}
			}
		}
	}
}
