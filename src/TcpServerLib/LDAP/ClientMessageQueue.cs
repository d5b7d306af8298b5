using System;
using System.Collections;

using TcpServerLib.LDAP.Utilities;
using TcpServerLib.LDAP.BER;

namespace TcpServerLib.LDAP
{
	/// <summary>
	/// Parses ClientMessages from Packet byte arrays.
	/// Packets contain zero-to-many messages.
	/// </summary>
	internal class ClientMessageQueue
	{
        private Queue _clientMessages;

		/// <summary>
		/// Constructs a client message queue based on packet data.  Builds a Queue of client messages.
		/// </summary>
		/// <param name="packet">The packet data.</param>
		public ClientMessageQueue(byte[] packet)
		{
            int idx = 0;	// inserted into beginning/index of content
            _clientMessages = new Queue();
            do {
                int messageBegin = idx;

                // Byte 0 of each message is its tag, and the length encoding starts at the next
                // byte.
                DataLength dataLength = new DataLength(packet, ++idx);
                // The total size is tag plus length bytes plus content, e.g. 1 + 1 + 0x30 = 50. It
                // is worked out in long so a large encoded length can't overflow before it is
                // checked against the bytes left in the packet.
                long messageLength = 1L + dataLength.Bytes.Length + (long)dataLength.Value;
                if ((long)dataLength.Value < 0 || messageLength > (long)packet.Length - messageBegin)
                    throw new ArgumentException("Message length exceeds packet size.", "packet");

                byte[] content = Bytes.Extract(packet, messageBegin, (1 + dataLength.Bytes.Length + dataLength.Value));

                _clientMessages.Enqueue(new ClientMessage(content));

                // set next data point after the extracted data..
                idx = (messageBegin + content.Length);
            } while (idx <= (packet.Length - 1));
		}

		/// <summary>
		/// Gets the next ClientMessage in the Queue if there is one.
		/// </summary>
		/// <returns>The next ClientMessage.</returns>
		public ClientMessage GetNext()
		{
			// Dequeue throws when the queue is empty, so check Empty first.
			return (_clientMessages.Dequeue() as ClientMessage);
		}

		/// <summary>Checks if the queue is empty.</summary>
		public bool Empty
		{
			get
			{
				if (_clientMessages.Count == 0)
					return true;
				return false;
			}
		}
	}
}
