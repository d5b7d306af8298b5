using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EvbeDex.Common.TNEF
{
    /// <summary>
    /// Reads the attachments out of a winmail.dat (Transport Neutral Encapsulation Format)
    /// part: each attachment starts at an attAttachRendData attribute; its title, data and MAPI
    /// properties (for the long file name) follow.
    /// </summary>
    public class TnefFile
    {
        private const uint Signature = 0x223E9F78;
        private const byte LevelAttachment = 2;
        private const ushort AttAttachData = 0x800F;
        private const ushort AttAttachTitle = 0x8010;
        private const ushort AttAttachRendData = 0x9002;
        private const ushort AttAttachment = 0x9005;
        private const ushort PrAttachLongFilename = 0x3707;

        public List<TnefAttachment> Attachments = new List<TnefAttachment>();

        /// <summary>
        /// Parses the bytes of a winmail.dat; throws FormatException when they are not TNEF.
        /// A stream cut short keeps the attachments read up to there.
        /// </summary>
        public static TnefFile ParseFromWinmailData(byte[] data)
        {
            if (data == null || data.Length < 6 || BitConverter.ToUInt32(data, 0) != Signature)
                throw new FormatException("Not a TNEF stream.");
            var file = new TnefFile();
            TnefAttachment current = null;
            int pos = 6;
            while (pos + 9 <= data.Length)
            {
                byte level = data[pos];
                ushort id = BitConverter.ToUInt16(data, pos + 1);
                int length = BitConverter.ToInt32(data, pos + 5);
                pos += 9;
                if (length < 0 || pos + length > data.Length)
                    break;
                if (level == LevelAttachment)
                {
                    if (id == AttAttachRendData || current == null)
                    {
                        current = new TnefAttachment();
                        file.Attachments.Add(current);
                    }
                    if (id == AttAttachTitle && current.FileName.Length == 0)
                        current.FileName = ReadString(data, pos, length, Encoding.Default);
                    else if (id == AttAttachData)
                    {
                        current.Data = new byte[length];
                        Buffer.BlockCopy(data, pos, current.Data, 0, length);
                    }
                    else if (id == AttAttachment)
                    {
                        string longName = FindLongFileName(data, pos, length);
                        if (!string.IsNullOrEmpty(longName))
                            current.FileName = longName;
                    }
                }
                pos += length + 2; // the value and its checksum
            }
            return file;
        }

        private static string ReadString(byte[] data, int offset, int length, Encoding encoding)
        {
            string text = encoding.GetString(data, offset, length);
            int end = text.IndexOf('\0');
            return (end < 0 ? text : text.Substring(0, end)).Trim();
        }

        /// <summary>
        /// PR_ATTACH_LONG_FILENAME out of an attAttachment MAPI property list, or null.
        /// </summary>
        private static string FindLongFileName(byte[] data, int offset, int length)
        {
            try
            {
                var reader = new BinaryReader(new MemoryStream(data, offset, length));
                uint count = reader.ReadUInt32();
                for (uint i = 0; i < count; i++)
                {
                    ushort type = reader.ReadUInt16();
                    ushort id = reader.ReadUInt16();
                    if (id >= 0x8000)
                    {
                        // A named property: its GUID, then a number or a name.
                        reader.ReadBytes(16);
                        if (reader.ReadUInt32() == 0)
                            reader.ReadUInt32();
                        else
                            reader.ReadBytes(Pad(reader.ReadInt32()));
                    }
                    bool multi = (type & 0x1000) != 0;
                    type = (ushort)(type & 0x0FFF);
                    int values = multi || IsVariable(type) ? reader.ReadInt32() : 1;
                    for (int v = 0; v < values; v++)
                    {
                        if (IsVariable(type))
                        {
                            int size = reader.ReadInt32();
                            byte[] value = reader.ReadBytes(Pad(size));
                            if (id == PrAttachLongFilename && v == 0)
                                return ReadString(value, 0, Math.Min(size, value.Length), type == 0x001F ? Encoding.Unicode : Encoding.Default);
                        }
                        else
                            reader.ReadBytes(FixedSize(type));
                    }
                }
            }
            catch (EndOfStreamException)
            {
            }
            catch (ArgumentException)
            {
            }
            return null;
        }

        private static bool IsVariable(ushort type)
        {
            return type == 0x001E || type == 0x001F || type == 0x0102 || type == 0x000D;
        }

        private static int FixedSize(ushort type)
        {
            switch (type)
            {
                case 0x0005: // double
                case 0x0006: // currency
                case 0x0007: // application time
                case 0x0014: // 64-bit integer
                case 0x0040: // system time
                    return 8;
                case 0x0048: // CLSID
                    return 16;
                default: // short (padded), long, float, error, boolean
                    return 4;
            }
        }

        private static int Pad(int size)
        {
            return (size + 3) & ~3;
        }
    }
}
