using System;
using System.Collections.Generic;
using System.IO;

namespace EvbeDex.MailSigning
{
    /// <summary>
    /// The little of ASN.1 DER that RSA keys need: sequences, integers, bit and octet strings.
    /// </summary>
    internal static class Der
    {
        public const byte Integer = 0x02, BitString = 0x03, OctetString = 0x04, Null = 0x05, ObjectId = 0x06, Sequence = 0x30;

        /// <summary>
        /// Reads the element at pos (which must carry the given tag), returns its contents and
        /// moves pos past it.
        /// </summary>
        public static byte[] Read(byte[] data, ref int pos, byte tag)
        {
            if (pos >= data.Length || data[pos] != tag)
                throw new FormatException("Unexpected DER element");
            pos++;
            int length = data[pos++];
            if (length > 0x80)
            {
                int count = length & 0x7f;
                length = 0;
                for (int i = 0; i < count; i++)
                    length = (length << 8) | data[pos++];
            }
            if (length < 0 || pos + length > data.Length)
                throw new FormatException("Bad DER length");
            byte[] contents = new byte[length];
            Array.Copy(data, pos, contents, 0, length);
            pos += length;
            return contents;
        }

        /// <summary>
        /// An unsigned big-endian integer without leading zero bytes.
        /// </summary>
        public static byte[] ReadUnsigned(byte[] data, ref int pos)
        {
            byte[] value = Read(data, ref pos, Integer);
            int skip = 0;
            while (skip < value.Length - 1 && value[skip] == 0)
                skip++;
            byte[] trimmed = new byte[value.Length - skip];
            Array.Copy(value, skip, trimmed, 0, trimmed.Length);
            return trimmed;
        }

        public static byte[] Write(byte tag, params byte[][] contents)
        {
            MemoryStream body = new MemoryStream();
            foreach (byte[] part in contents)
                body.Write(part, 0, part.Length);
            int length = (int)body.Length;

            List<byte> output = new List<byte> { tag };
            if (length < 0x80)
                output.Add((byte)length);
            else
            {
                List<byte> lengthBytes = new List<byte>();
                for (int l = length; l > 0; l >>= 8)
                    lengthBytes.Insert(0, (byte)(l & 0xff));
                output.Add((byte)(0x80 | lengthBytes.Count));
                output.AddRange(lengthBytes);
            }
            output.AddRange(body.ToArray());
            return output.ToArray();
        }

        public static byte[] WriteUnsigned(byte[] value)
        {
            int skip = 0;
            while (skip < value.Length - 1 && value[skip] == 0)
                skip++;
            bool pad = (value[skip] & 0x80) != 0;
            byte[] contents = new byte[value.Length - skip + (pad ? 1 : 0)];
            Array.Copy(value, skip, contents, pad ? 1 : 0, value.Length - skip);
            return Write(Integer, contents);
        }

        /// <summary>
        /// Left-pads (or trims leading zeros of) a big-endian number to the given length.
        /// </summary>
        public static byte[] Fit(byte[] value, int length)
        {
            byte[] result = new byte[length];
            if (value.Length >= length)
                Array.Copy(value, value.Length - length, result, 0, length);
            else
                Array.Copy(value, 0, result, length - value.Length, value.Length);
            return result;
        }
    }
}
