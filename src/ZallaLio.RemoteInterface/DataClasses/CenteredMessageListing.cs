using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
	/// <summary>
	/// Container for holding an array of MessageInfo.
	/// Used for better performance than an array of MessageInfo for Serialization
	/// </summary>
	[Serializable()]
	public class CenteredMessageListing
	{
		/// <summary>
		/// Constructor for a CenteredMessageListing
		/// </summary>
		/// <param name="Messages">Array of MessageInfo objects to add to listing</param>
		/// <param name="SeedMessageIndex">Index in Messages that is the seed message</param>
		public CenteredMessageListing(MessageInfo[] Messages, int SeedMessageIndex)
		{
			// SeedMessageIndex is expected to be between 0 and Messages.Length-1. The methods
			// below do not check the upper bound on the previous side.
			this.Messages = Messages;
			this.SeedMessageIndex = SeedMessageIndex;
		}

		public CenteredMessageListing(){}

		/// <summary>
		/// Array containing MessageInfo objects
		/// </summary>
		public MessageInfo[] Messages = new MessageInfo[0];
		/// <summary>
		/// Index in Messages that is the seed message
		/// </summary>
		public int SeedMessageIndex = -1;

		/// <summary>
		/// Gets the messages that were before the seed message
		/// </summary>
		/// <returns>An array of MessageInfo objects in the same order as the messages in this container</returns>
		public MessageInfo[] GetPreviousMessages()
		{
			// A seed of 0 or -1 means there are no earlier messages. A seed past the end of
			// Messages throws IndexOutOfRangeException in the copy loop.
			if(SeedMessageIndex <= 0)
				return new MessageInfo[0];
			// With 5 messages and a seed of 2, this holds messages 0 and 1.
			MessageInfo[] msgs = new MessageInfo[SeedMessageIndex];
			for(int i=0;i<SeedMessageIndex;i++)
			{
				msgs[i] = Messages[i];
			}
			return msgs;
		}

		/// <summary>
		/// Gets the messages that were before the seed message in reverse order
		/// </summary>
		/// <returns>An array of MessageInfo objects in the reverse order as the messages in this container</returns>
		public MessageInfo[] GetPreviousMessagesReversed()
		{
			// With earlier messages [0,1], the result is [1,0], so the message nearest the seed
			// comes first.
			MessageInfo[] msgs = GetPreviousMessages();
			MessageInfo[] revMsgs = new MessageInfo[msgs.Length];
			for(int i=0;i<msgs.Length;i++)
			{
				revMsgs[i] = msgs[msgs.Length-1-i];
			}

			return revMsgs;
		}

		/// <summary>
		/// Gets the messages that were after to the seed message
		/// </summary>
		/// <returns>An array of MessageInfo objects in the same order as the messages in this container</returns>
		public MessageInfo[] GetNextMessages()
		{
			// Covers a seed at the last index and beyond it. A seed of -1 is not caught here and
			// returns all messages.
			if(SeedMessageIndex >= Messages.Length-1)
				return new MessageInfo[0];
			// With 5 messages and a seed of 2, the length is 5-2-1 = 2, holding messages 3 and 4.
			MessageInfo[] msgs = new MessageInfo[Messages.Length-SeedMessageIndex-1];
			for(int i=0;i<msgs.Length;i++)
			{
				msgs[i] = Messages[i+1+SeedMessageIndex];
			}

			return msgs;
		}
	}
}
