/*
 * Encodes and decodes BER length fields. Values below 0x80 use the short form, a single byte.
 * Larger values use the long form: a count byte with 0x80 set, followed by that many big-endian
 * length bytes. Bytes holds the encoded field and Value the decoded length, so a caller can step
 * past the field by Bytes.Length and then past the content by Value.
 */
using System;
using TcpServerLib.LDAP.Contract;

namespace TcpServerLib.LDAP.BER
{
	internal class DataLength
	{
		private byte[] _lengthBytes;
		private int _dataLength;

		public DataLength(byte[] bytes, int index)
		{
			Contract.Array.RequireIndex(bytes, index);
			// 0xFF is reserved as a length octet in BER, so it is rejected before the form is
			// chosen.
			Contract.Object.Require(bytes[index] != 0xFF, "Invalid data length.");

			if (bytes[index] < 0x80)
			{
				_dataLength = bytes[index];
				_lengthBytes = new byte[1];
				_lengthBytes[0] = bytes[index];
			}
			else
			{
				// Long form, e.g. 0x82 0x01 0x2C gives lengthOfLength 2 and a value of 0x012C =
				// 300.
				int lengthOfLength = bytes[index] & 0x7F;
				Contract.Object.Require(lengthOfLength <= 4, "Unsupported data length.");
				Contract.Object.Require(bytes.Length - index > lengthOfLength, "Invalid data length.");

				for(int i = index + 1; i < (index + lengthOfLength + 1); i++)
				{
					_dataLength = (_dataLength << 8) + bytes[i];
				}
				// A four-byte length with its top bit set shifts into a negative int, which is
				// rejected here.
				Contract.Object.Require(_dataLength >= 0, "Unsupported data length.");

				_lengthBytes = new byte[lengthOfLength + 1];
				System.Array.Copy(bytes, index, _lengthBytes, 0, _lengthBytes.Length);
			}
		}

		public DataLength(int length)
		{
			Contract.Object.Require(length >= 0, "Invalid data length.");

			_dataLength = length;
			if (length < 0x80)
			{
				_lengthBytes = new byte[1];
				_lengthBytes[0] = (byte)length;
			}
			else
			{
				// On little-endian hosts, reversing yields big-endian order with all four bytes
				// kept, so 300 becomes 84 00 00 01 2C.
				byte[] bytesOfLength = System.BitConverter.GetBytes(length);
				System.Array.Reverse(bytesOfLength);
				_lengthBytes = new byte[bytesOfLength.Length + 1];
				_lengthBytes[0] = Convert.ToByte(0x80 + bytesOfLength.Length);
				System.Array.Copy(bytesOfLength, 0, _lengthBytes, 1, bytesOfLength.Length);
			}
		}

		public byte[] Bytes
		{
			get
			{
				return _lengthBytes;
			}
		}

		public int Value
		{
			get
			{
				return _dataLength;
			}
		}
	}
}
