/*
 * Splits an LDAP filter tag byte into its BER class (top two bits), encoding bit (bit 5) and
 * filter type (low five bits). It can also pack those three fields back into one byte.
 */
using System;
using TcpServerLib.LDAP.BER;

namespace TcpServerLib.LDAP.ClientApplications.SearchUtils
{
	internal class FilterIdentifier
	{
		private byte _byte;
		private Class _class;
		private TcpServerLib.LDAP.BER.Encoding _encoding;
		private FilterType _type;

		public FilterIdentifier(byte @byte)
		{
			_byte = @byte;
			_class = (Class)((@byte >> 6) & 3);
			_encoding = (TcpServerLib.LDAP.BER.Encoding)((@byte >> 5) & 1);
			_type = (FilterType)(@byte & 31);
		}

		public FilterIdentifier(Class @class, TcpServerLib.LDAP.BER.Encoding encoding, FilterType type)
		{
			// For example, class 2, encoding 1 and type 3 give 0x80 + 0x20 + 3 = 0xA3.
			_byte = (byte)(((int)@class << 6) + ((int)encoding << 5) + (byte)type);
			_class = @class;
			_encoding = encoding;
			_type = type;
		}

		public byte Byte
		{
			get { return _byte; }
		}

		public Class BerClass
		{
			get { return _class; }
		}

		public TcpServerLib.LDAP.BER.Encoding BerEncoding
		{
			get { return _encoding; }
		}

		public FilterType Type
		{
			get { return _type; }
		}
	}
}
