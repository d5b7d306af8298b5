/*
 * Static byte helpers. The array operations delegate to Arrays and convert the object[] result
 * back to byte[]. There are also big-endian int packing and unpacking and a byte-to-bool test.
 */
using System;
using TcpServerLib.LDAP.Contract;

namespace TcpServerLib.LDAP.Utilities
{
	internal class Bytes
	{
		private Bytes() {}

		#region Array Wrappers

		#region Extract

		public static byte[] Extract(byte[] bytes, int index, int length)
		{
			return ObjectsToBytes(Arrays.Extract(bytes, index, length));
		}

		public static byte[] Extract(int indexFirst, int indexLast, byte[] bytes)
		{
			return ObjectsToBytes(Arrays.Extract(indexFirst, indexLast, bytes));
		}

		#endregion


		#region Join

		public static byte[] Join(params byte[][] byteArrays)
		{
			return ObjectsToBytes(Arrays.Join(byteArrays));
		}

		#endregion


		#region Insert

		public static byte[] Insert(byte[] container, int index, byte[] bytes)
		{
			return ObjectsToBytes(Arrays.Insert(container, index, bytes));
		}

		#endregion

		#endregion


		#region Conversion

		public static byte[] ObjectsToBytes(object[] objects)
		{
			byte[] bytes = new byte[objects.Length];
			for (int i=0; i<objects.Length; i++)
			{
				// This is an unboxing cast, so any element that is not a boxed byte throws
				// InvalidCastException.
				bytes[i] = (byte)objects[i];
			}
			return bytes;
		}

		#endregion


		#region Int

		/// <summary>
		/// The bytes are read big-endian, b1 first. A b1 of 0x80 or more sets the sign bit, so the
		/// result is negative.
		/// </summary>
		public static int BuildInt(byte b1, byte b2, byte b3, byte b4)
		{
			int value = 0;
			value = b1 << 24;
			value += b2 << 16;
			value += b3 << 8;
			value += b4;
			return value;
		}

		public static int BuildInt(byte[] upToFourBytes)
		{
			Contract.Object.RequireNotNull(upToFourBytes);
			// Fewer than four bytes are left-padded with zeros, so { 0x01, 0x02 } becomes 00 00 01
			// 02, which is 258. With more than four bytes, only the first four are used.
			if (upToFourBytes.Length < 4) upToFourBytes = SizeInt(upToFourBytes);
			return BuildInt(upToFourBytes[0], upToFourBytes[1], upToFourBytes[2], upToFourBytes[3]);
		}

		public static int BuildInt(byte[] container, int index, int length)
		{
			return BuildInt(Extract(container, index, length));
		}

		/// <summary>
		/// Lengths 0–4 are padded to exactly four bytes, with the input right-aligned. The Contract
		/// checks reject null and arrays longer than four.
		/// </summary>
		public static byte[] SizeInt(byte[] upToFourBytes)
		{
			Contract.Object.RequireNotNull(upToFourBytes, "Invalid integer length.");
			Contract.Object.Require(upToFourBytes.Length <= 4, "Invalid integer length.");

			byte[] fourBytes = new byte[4];
			switch (upToFourBytes.Length)
			{
				case 0:
					fourBytes[0] = 0;
					fourBytes[1] = 0;
					fourBytes[2] = 0;
					fourBytes[3] = 0;
					break;
				case 1:
					fourBytes[0] = 0;
					fourBytes[1] = 0;
					fourBytes[2] = 0;
					fourBytes[3] = upToFourBytes[0];
					break;
				case 2:
					fourBytes[0] = 0;
					fourBytes[1] = 0;
					fourBytes[2] = upToFourBytes[0];
					fourBytes[3] = upToFourBytes[1];
					break;
				case 3:
					fourBytes[0] = 0;
					fourBytes[1] = upToFourBytes[0];
					fourBytes[2] = upToFourBytes[1];
					fourBytes[3] = upToFourBytes[2];
					break;
				case 4:
					fourBytes[0] = upToFourBytes[0];
					fourBytes[1] = upToFourBytes[1];
					fourBytes[2] = upToFourBytes[2];
					fourBytes[3] = upToFourBytes[3];
					break;
			}
			return fourBytes;
		}

		public static byte[] GetBytes(int value)
		{
			// BitConverter returns host byte order, so the Reverse gives big-endian output on
			// little-endian hosts: 258 becomes 00 00 01 02. The result is always four bytes and
			// leading zeros are not trimmed.
			byte[] bytes = BitConverter.GetBytes(value);
			System.Array.Reverse(bytes);
			return bytes;
		}

		#endregion


		#region bool

		/// <summary>
		/// Transforms bytes into a bool.
		/// </summary>
		/// <param name="bytes"></param>
		/// <returns>False only if all bytes are 0, true otherwise.</returns>
		public static bool GetBoolValue(byte[] bytes) // LDAP Implementation
		{
			// An empty array returns false.
			bool result = false;
			foreach (byte b in bytes)
			{
				result |= (b > 0);
			}
			return result;
		}
		
		#endregion
	}
}
