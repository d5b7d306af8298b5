/*
 * Reads the header at the front of a received LDAP message in a fixed order: one identifier byte,
 * a length field, the message ID, one application identifier byte and a second length field. A
 * cursor moves past each part by its encoded size.
 */
using TcpServerLib.LDAP.BER;

namespace TcpServerLib.LDAP
{
	internal class ClientMessage
	{
		private byte[] _data;
		private Identifier _identifier;
		private DataLength _messageLength;
		private Integer _messageID;
		private ApplicationIdentifier _application;
		private DataLength _ldapDataLength;
		private int _ldapDataIndex;

		public ClientMessage(byte[] data)
		{
			_data = data;
			int position = 0;

			_identifier = new Identifier(_data[position++]);
			_messageLength = new DataLength(_data, position);
			position += _messageLength.Bytes.Length;
			_messageID = new Integer(_data, position, true);
			position += _messageID.AllBytes.Length;
			_application = new ApplicationIdentifier(_data[position++]);
			_ldapDataLength = new DataLength(_data, position);
			position += _ldapDataLength.Bytes.Length;
			// The cursor now points at the first byte after the second length field. Callers read
			// the operation body from Content starting at this offset.
			_ldapDataIndex = position;
		}

		public byte[] Content { get{ return _data; } }
		public Identifier BerIdentifier { get{ return _identifier; } }
		public DataLength MessageLength { get{ return _messageLength; } }
		public Integer MessageID { get{ return _messageID; } }
		public ApplicationIdentifier AppID { get{ return _application; } }
		public DataLength LdapDataLength { get{ return _ldapDataLength; } }
		public int LdapDataIndex { get{ return _ldapDataIndex; } }

	}
}
