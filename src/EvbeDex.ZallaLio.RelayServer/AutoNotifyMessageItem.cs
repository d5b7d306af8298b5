namespace EvbeDex.ZallaLio.RelayServer
{
	/// <summary>
	/// General item for an automatically notified message.  Used to store info about a message in SpamMonitor's messageHash.
	/// </summary>
	public class AutoNotifyMessageItem
	{
		/// <summary>
		/// Messages are counted as the same when sender and size both match; the content is not
		/// compared.
		/// </summary>
		string fromAddress = "";
		int messageSize;
		int count;

		/// <summary>
		/// Creates an instance of AutoNotfifyMessageItem.
		/// </summary>
		public AutoNotifyMessageItem(string fromAddress, int messageSize)
		{
			this.fromAddress = fromAddress;
			this.messageSize = messageSize;
		}

		/// <summary>
		/// The from address of the tracked messages.
		/// </summary>
		public string FromAddress
		{
			get{ return this.fromAddress; }
		}

		public int MessageSize
		{
			get{ return this.messageSize; }
		}

		public int Count
		{
			get{ return this.count; }
		}

		/// <summary>
		/// Increments the <see cref="Count"/> property of this object.
		/// </summary>
		public void IncrementCounter()
		{
			this.count++;
		}

		/// <summary>
		/// Adds the supplied value to the <see cref="Count"/> property.
		/// </summary>
		public void AddToCounter(int addVal)
		{
			this.count+=addVal;
		}

		/// <summary>
		/// Gets the hashtable key for this item.
		/// </summary>
		public string GetHashKey()
		{
			return string.Format("{0}_{1}", fromAddress, messageSize);
		}

		/// <summary>
		/// Gets the hash key for the supplied values.  
		/// </summary>
		public static string GetHashKey(string fromAddress, int messageSize)
		{
			return string.Format("{0}_{1}", fromAddress, messageSize);
		}
	}
}
